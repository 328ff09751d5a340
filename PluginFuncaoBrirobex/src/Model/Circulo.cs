/*
 * Search circle with a center in degrees and a radius in meters, tested against points and
 * segments by great-circle distance.
 */
namespace PluginFuncaoBrirobex.Model
{
    class Circulo
    {   
        /// <param name="latitude">Latitude .</param>
        /// <param name="longitude">Longitude.</param>
        /// <param name="raio">Raio em metros.</param>
        public Circulo(double latitude, double longitude, double raio)
        {
            Centro = new Ponto(latitude, longitude);
            Raio = raio;
        }

        public Ponto Centro;
        public double Raio;

        public bool Dentro(Ponto ponto)
        {
            // A null point never counts as inside.
            return (ponto != null) && (Geo.Distancia(this.Centro, ponto) <= this.Raio);
        }

        public bool Dentro(SegmentoReta segmento)
        {
            // Tests the segment point nearest the center.
            return (segmento != null) && this.Dentro(Geo.Projetar(segmento, this.Centro));
        }
    }
}
