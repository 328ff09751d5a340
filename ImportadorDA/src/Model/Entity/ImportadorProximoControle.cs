/*
 * Holds one 64-bit CODIGO, the same shape as ImportadorProximoCodigo.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorProximoControle
    {
        public virtual long CODIGO { get; set; }
        #region Constructors
        public ImportadorProximoControle()
        {    
        }
        #endregion
    }
}
