/*
 * Holds one coordinate point of an itinerario; every value, including sequencia, is nullable.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasItinerariosCoordenadas
    {
        public virtual int codigo { get; set; }
        public virtual int? codigoitinerario { get; set; }
        public virtual int? latitude { get; set; }
        public virtual int? longitude { get; set; }
        public virtual int? sequencia { get; set; }
    }
}
