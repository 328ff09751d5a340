/*
 * Plain data holder for a coded point with integer latitude and longitude, extending ObjetoLinha.
 */
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    class ItinerarioPendenteEntity : ObjetoLinha
    {
        public int Codigo { get; set; }
        public int Latitude { get; set; }
        public int Longitude { get; set; }
    }
}
