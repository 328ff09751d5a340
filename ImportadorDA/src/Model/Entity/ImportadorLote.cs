/*
 * Lightweight projection of codigo, lote and status, with lote nullable.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorLote
    {
        public virtual int codigo { get; set; }
        public virtual Nullable<int> lote { get; set; }
        public virtual String status { get; set; }
    }
}
