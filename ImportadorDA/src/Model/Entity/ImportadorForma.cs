/*
 * Data class for a FORMAS row, with the centre coordinates held as nullable integers next to the
 * descriptive and identifying strings.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorForma
    {        
        public virtual int Codigo { get; set; }
        public virtual Nullable<int> CodigoEmpresa { get; set; }
        public virtual String Descricao { get; set; }
        public virtual String Identificador { get; set; }
        public virtual Nullable<int> CentroLatitude { get; set; }
        public virtual Nullable<int> CentroLongitude { get; set; }
        public virtual String Apagado { get; set; }
        /// <summary>
        /// StatusForma and Raio are not nullable, so an instance left unset writes 0 for both.
        /// </summary>
        public virtual int StatusForma { get; set; }
        public virtual Nullable<int> Tipo { get; set; }
        public virtual int Raio { get; set; }

        #region Constructors

        public ImportadorForma ()
        {
        }

        #endregion
    }
}
