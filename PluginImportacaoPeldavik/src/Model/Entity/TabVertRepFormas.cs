/*
 * Links a group to a Forma through nullable codigo_forma and codigo_grupo, and holds an object
 * reference to the Forma itself.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabVertRepFormas
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_forma { get; set; }
        public virtual int? codigo_grupo { get; set; }
        public virtual string apagado { get; set; }
        /// <summary>
        /// Kept separately from codigo_forma, so the two can disagree unless the code that fills
        /// them keeps them in step.
        /// </summary>
        public virtual Forma forma { get; set; }
    }
}
