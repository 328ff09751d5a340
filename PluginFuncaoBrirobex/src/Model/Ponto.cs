/*
 * Latitude and longitude pair in decimal degrees, shared by the geometry helpers.
 */
namespace PluginFuncaoBrirobex.Model
{
    class Ponto
    {
        public Ponto(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude;
        public double Longitude;
    }
}
