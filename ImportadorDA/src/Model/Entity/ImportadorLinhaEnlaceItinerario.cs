/*
 * One point of an enlace in LINHAS_ENLACES_ITINERARIOS: integer latitude and longitude, an integer
 * Sequencia, and two string markers.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorLinhaEnlaceItinerario
    {
        public virtual int Codigo { get; set; }
        public virtual int CodigoEnlace { get; set; }
        public virtual int Latitude { get; set; }
        public virtual int Longitude { get; set; }
        public virtual int Sequencia { get; set; }
        public virtual string CalculaTempo { get; set; }
        public virtual string ProximoTerminalVisivel { get; set; }
    }
}
