/*
 * Declares the same six operations as IServicoImportadorHorizontal. The XmlSerializerFormat
 * attribute makes WCF serialize them as SOAP RPC-style, encoded messages rather than in its
 * default document/literal form.
 */
using System;
using System.ServiceModel;

namespace ImportadorDA.Contract
{
    [ServiceContract]
    [XmlSerializerFormat(Style = OperationFormatStyle.Rpc, Use = OperationFormatUse.Encoded)]
    public interface IServicoImportadorRPC
    {
        [OperationContract]
        LoteResult EnviarLote(LoteExportacao lote);
        [OperationContract]
        LoteResult EnviarLoteH(LoteExportacaoH lote);
        [OperationContract]
        FuncaoResult ExecutarFuncao(string funcao, string[] nomesParametros, string[] valoresParametros);
        [OperationContract]
        LoteResult ExportarLote(string tabela, string[] campos, string[] registros);
        [OperationContract]
        void ReprocessarLote(int codigoLote, bool codigoDalnolia);
        [OperationContract]
        void ReprocessarLotes(DateTime data);
    }
}
