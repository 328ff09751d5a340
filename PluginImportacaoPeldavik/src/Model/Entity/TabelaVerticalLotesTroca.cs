/*
 * Carries only a code.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVerticalLotesTroca
    {
        public virtual int codigo { get; set; }
    }
}
