/*
 * One tab_vert_repositorio row: a value tied to a controle, grupo, parent key, campo and tabela.
 * Every link is nullable, so an absent column reads back as null rather than 0.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorEntidade
    {        
        public virtual int Codigo { get; set; }
        public virtual Nullable<int> Codigo_Controle { get; set; }
        public virtual Nullable<int> Codigo_Grupo { get; set; }
        public virtual Nullable<int> Codigo_Pk_Pai { get; set; }
        public virtual Nullable<int> Codigo_Campo { get; set; }
        public virtual Nullable<int> Codigo_Tabela { get; set; }
        /// <summary>
        /// There are four typed value slots (string, int, float, DateTime), each with its own
        /// column. This class leaves to its callers which of the slots get filled.
        /// </summary>
        public virtual String Valor_String { get; set; }
        public virtual Nullable<int> Valor_Inteiro { get; set; }
        public virtual Nullable<float> Valor_Float { get; set; }
        public virtual Nullable<DateTime> Valor_DateTime { get; set; }
        public virtual String Apagado { get; set; }

        #region Constructors

        public ImportadorEntidade ()
        {
        }

        #endregion
    }
}
