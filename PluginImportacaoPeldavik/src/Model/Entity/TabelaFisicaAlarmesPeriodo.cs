/*
 * Holds only a numeric code and a status string.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaAlarmesPeriodo
    {
        public virtual int codigo { get; set; }
        public virtual string status { get; set; }

        /// <summary>
        /// Parameterless constructor that sets nothing, so codigo is 0 and status is null.
        /// </summary>
        public TabelaFisicaAlarmesPeriodo()
        {

        }
    }
}
