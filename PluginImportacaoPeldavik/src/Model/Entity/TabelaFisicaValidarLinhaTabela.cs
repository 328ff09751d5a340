/*
 * Carries only a code.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaValidarLinhaTabela
    {
        public virtual int codigo { get; set; }
    }
}
