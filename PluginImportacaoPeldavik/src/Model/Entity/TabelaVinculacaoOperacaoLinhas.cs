/*
 * Links an operation to a line group and a line code, with the operation's description.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVinculacaoOperacaoLinhas
    {
        public virtual int codigo_operacao { get; set; }
        public virtual int? codigo_grupo_linha { get; set; }
        public virtual string codigo_linha { get; set; }
        public virtual string descricao_operacao { get; set; }
    }
}
