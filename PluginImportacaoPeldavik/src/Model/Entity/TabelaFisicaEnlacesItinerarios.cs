/*
 * Holds one point of a link route with integer coordinates, a distance, a percentage distance and
 * a sequencia number.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaEnlacesItinerarios
    {

        public virtual int codigo { get; set; }
        public virtual int codigoenlace { get; set; }
        public virtual int latitude { get; set; }
        public virtual int longitude { get; set; }
        public virtual int distancia { get; set; }
        /// <summary>
        /// Float, while distancia is an int, so the percentage keeps fractional values that the
        /// plain distance cannot.
        /// </summary>
        public virtual float distancia_percentual { get; set; }
        public virtual int sequencia { get; set; }
        /// <summary>
        /// Both flags are strings rather than bool.
        /// </summary>
        public virtual string calcula_tempo { get; set; }
        public virtual string proximo_terminal_visivel { get; set; }
    }
}
