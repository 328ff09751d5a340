/*
 * Defines the WCF service contract for the batch importer. Through it, callers send batches in two
 * shapes, run a named function with arrays of parameter names and values, export rows of a table,
 * and ask for one batch, or the batches of a date, to be processed again.
 */
using System;
using System.ServiceModel;

namespace ImportadorDA.Contract
{
    [ServiceContract(Namespace = "http://grupoinlog.com")]
    public interface IServicoImportadorHorizontal
    {
        [OperationContract]
        LoteResult EnviarLote(LoteExportacao lote);
        [OperationContract]
        LoteResult EnviarLoteH(LoteExportacaoH lote);
        [OperationContract]
        FuncaoResult ExecutarFuncao(string funcao, string[] nomesParametros, string[] valoresParametros);
        [OperationContract]
        LoteResult ExportarLote(string tabela, string[] campos, string[] registros);
        /// <summary>
        /// codigoDalnolia picks whether codigoLote is an internal code or a batch number.
        /// </summary>
        [OperationContract]
        void ReprocessarLote(int codigoLote, bool codigoDalnolia);
        [OperationContract]
        void ReprocessarLotes(DateTime data);
    }
}
