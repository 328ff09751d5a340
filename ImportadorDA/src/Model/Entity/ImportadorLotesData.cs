/*
 * The same codigo, lote and status shape as ImportadorLote, with upper-case property names.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorLotesData
    {
        public virtual int CODIGO { get; set; }
        public virtual int? LOTE { get; set; }
        public virtual string STATUS { get; set; }
    }
}
