/*
 * Carries a Forma center and one coordinate point, all as nullable integers, for results that
 * combine both.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaCoordenadaForma
    {

        public virtual int? centro_latitude { get; set; }
        public virtual int? centro_longitude { get; set; }
        public virtual int? latitude { get; set; }
        public virtual int? longitude { get; set; }

        /// <summary>
        /// Sets nothing; all four values start as null.
        /// </summary>
        public TabelaFisicaCoordenadaForma()
        {

        }
    }
}
