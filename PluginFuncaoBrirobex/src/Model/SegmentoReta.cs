/*
 * Segment between two Ponto values; Geo.Projetar clamps projections to its ends.
 */
namespace PluginFuncaoBrirobex.Model
{
    class SegmentoReta
    {
        public SegmentoReta(Ponto inicial, Ponto final)
        {
            Inicial = inicial;
            Final = final;
        }

        public Ponto Inicial;
        public Ponto Final;
    }
}
