/*
 * Holds one point of a Forma as integer latitude and longitude, tied to its parent through
 * codigoforma and carrying a sequencia number.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class FormaCoordenadas
    {

        public virtual int codigo { get; set; }
        public virtual int codigoforma { get; set; }
        public virtual int latitude { get; set; }
        public virtual int longitude { get; set; }
        public virtual int sequencia { get; set; }

    }
}
