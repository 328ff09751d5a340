using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace ImportadorDA.ServicoReplicacao
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://grupoinlog.com", ConfigurationName="ServicoReplicacao.IServicoImportadorHorizontal")]
    public interface IServicoImportadorHorizontal
    {
        [OperationContractAttribute(Action="http://grupoinlog.com/IServicoImportadorHorizontal/EnviarLote", ReplyAction="http://grupoinlog.com/IServicoImportadorHorizontal/EnviarLoteResponse")]
        LoteResult EnviarLote(LoteExportacao lote);
        
        [OperationContractAttribute(Action="http://grupoinlog.com/IServicoImportadorHorizontal/EnviarLoteH", ReplyAction="http://grupoinlog.com/IServicoImportadorHorizontal/EnviarLoteHResponse")]
        LoteResult EnviarLoteH(LoteExportacaoH lote);
        
        [OperationContractAttribute(Action="http://grupoinlog.com/IServicoImportadorHorizontal/ExecutarFuncao", ReplyAction="http://grupoinlog.com/IServicoImportadorHorizontal/ExecutarFuncaoResponse")]
        FuncaoResult ExecutarFuncao(string funcao, string[] nomesParametros, string[] valoresParametros);
        
        [OperationContractAttribute(Action="http://grupoinlog.com/IServicoImportadorHorizontal/ExportarLote", ReplyAction="http://grupoinlog.com/IServicoImportadorHorizontal/ExportarLoteResponse")]
        LoteResult ExportarLote(string tabela, string[] campos, string[] registros);
        
        [OperationContractAttribute(Action="http://grupoinlog.com/IServicoImportadorHorizontal/ReprocessarLote", ReplyAction="http://grupoinlog.com/IServicoImportadorHorizontal/ReprocessarLoteResponse")]
        void ReprocessarLote(int codigoLote, bool codigoDalnolia);
        
        [OperationContractAttribute(Action="http://grupoinlog.com/IServicoImportadorHorizontal/ReprocessarLotes", ReplyAction="http://grupoinlog.com/IServicoImportadorHorizontal/ReprocessarLotesResponse")]
        void ReprocessarLotes(DateTime data);
    }
}
