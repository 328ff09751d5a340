/*
 * Pairs a code with a non-nullable batch number.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLotes
    {
        public virtual int codigo { get; set; }
        public virtual int lote { get; set; }
    }
}
