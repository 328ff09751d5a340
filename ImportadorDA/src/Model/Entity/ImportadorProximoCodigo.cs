/*
 * Holds a single 64-bit CODIGO, wider than the int keys the entities use.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorProximoCodigo
    {
        public virtual long CODIGO { get; set; }
        #region Constructors
        public ImportadorProximoCodigo()
        {    
        }
        #endregion
    }
}
