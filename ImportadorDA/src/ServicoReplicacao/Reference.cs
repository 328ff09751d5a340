using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ImportadorDA.ServicoReplicacao
{
    // The proxy's data types, on the wire as the service's own contract types (plain classes in
    // ImportadorDA.Contract), with arrays for lists.

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LoteExportacao", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class LoteExportacao
    {
        [DataMemberAttribute]
        public int CodigoLote { get; set; }
        [DataMemberAttribute]
        public TabelaExportacao[] Tabelas { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="TabelaExportacao", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class TabelaExportacao
    {
        [DataMemberAttribute]
        public string[] Campos { get; set; }
        [DataMemberAttribute]
        public string Descricao { get; set; }
        [DataMemberAttribute]
        public RegistroTabela[] Registros { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="RegistroTabela", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class RegistroTabela
    {
        [DataMemberAttribute]
        public ValorCampo[] Valores { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ValorCampo", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class ValorCampo
    {
        [DataMemberAttribute]
        public int Sequencia { get; set; }
        [DataMemberAttribute]
        public string Valor { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LoteExportacaoH", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class LoteExportacaoH
    {
        [DataMemberAttribute]
        public int CodigoLote { get; set; }
        [DataMemberAttribute]
        public TabelaExportacaoH[] Tabelas { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="TabelaExportacaoH", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class TabelaExportacaoH
    {
        [DataMemberAttribute]
        public string[] Campos { get; set; }
        [DataMemberAttribute]
        public string Descricao { get; set; }
        [DataMemberAttribute]
        public string[] Registros { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LoteResult", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class LoteResult
    {
        [DataMemberAttribute]
        public int IdentificadorLote { get; set; }
        [DataMemberAttribute]
        public string MensagemErro { get; set; }
        [DataMemberAttribute]
        public bool Sucesso { get; set; }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="FuncaoResult", Namespace="http://schemas.datacontract.org/2004/07/ImportadorDA.Contract")]
    public partial class FuncaoResult
    {
        [DataMemberAttribute]
        public string[] CamposResultado { get; set; }
        [DataMemberAttribute]
        public string MensagemErro { get; set; }
        [DataMemberAttribute]
        public int Status { get; set; }
        [DataMemberAttribute]
        public string[] ValoresResultado { get; set; }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IServicoImportadorHorizontalChannel : IServicoImportadorHorizontal, IClientChannel
    {
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ServicoImportadorHorizontalClient : ClientBase<IServicoImportadorHorizontal>, IServicoImportadorHorizontal
    {
        public ServicoImportadorHorizontalClient()
        {
        }

        public ServicoImportadorHorizontalClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
        }

        public LoteResult EnviarLote(LoteExportacao lote)
        {
            return Channel.EnviarLote(lote);
        }

        public LoteResult EnviarLoteH(LoteExportacaoH lote)
        {
            return Channel.EnviarLoteH(lote);
        }

        public FuncaoResult ExecutarFuncao(string funcao, string[] nomesParametros, string[] valoresParametros)
        {
            return Channel.ExecutarFuncao(funcao, nomesParametros, valoresParametros);
        }

        public LoteResult ExportarLote(string tabela, string[] campos, string[] registros)
        {
            return Channel.ExportarLote(tabela, campos, registros);
        }

        public void ReprocessarLote(int codigoLote, bool codigoDalnolia)
        {
            Channel.ReprocessarLote(codigoLote, codigoDalnolia);
        }

        public void ReprocessarLotes(DateTime data)
        {
            Channel.ReprocessarLotes(data);
        }
    }
}
