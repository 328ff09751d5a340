/*
 * Carries a single nullable control code.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLotesTroca
    {
        public virtual int? codigo_controle { get; set; }
    }
}
