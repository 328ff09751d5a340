/*
 * Same fields as TabelaVinculacaoOperacaoLinhas, except that codigo_operacao is nullable here.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVinculacaoOperacaoLinhas_PorLinhas
    {
        public virtual int? codigo_operacao { get; set; }
        public virtual int? codigo_grupo_linha { get; set; }
        public virtual string codigo_linha { get; set; }
        public virtual string descricao_operacao { get; set; }
    }
}
