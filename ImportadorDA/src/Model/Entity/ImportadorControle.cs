/*
 * Data class for one integracao_controle row, as bound in its map: a validity range, a lote
 * number, a status, an Apagado marker and two company codes. Every field except Codigo is
 * nullable.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorControle
    {        
        public virtual int Codigo { get; set; }
        public virtual Nullable<DateTime> Vigencia_De { get; set; }
        public virtual Nullable<DateTime> Vigencia_Ate { get; set; }
        public virtual Nullable<int> Lote { get; set; }
        public virtual String Status { get; set; }
        public virtual String Apagado { get; set; }
        public virtual Nullable<int> Codigo_Empresa { get; set; }
        public virtual Nullable<int> Codigo_Empresa_Planejamento { get; set; }

        #region Constructors

        /// <summary>
        /// NHibernate builds instances through this parameterless constructor and then sets the
        /// properties from the row.
        /// </summary>
        public ImportadorControle ()
        {
        }

        #endregion
    }
}
