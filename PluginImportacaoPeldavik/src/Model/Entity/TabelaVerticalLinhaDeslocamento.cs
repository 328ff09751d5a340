/*
 * Holds a line code and description, both as strings.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVerticalLinhaDeslocamento
    {
        public virtual string codigo_linha { get; set; }
        public virtual string descricao_linha { get; set; }
    }
}
