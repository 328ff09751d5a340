/*
 * Row of integracao_tabelas that links a controle to a tabela. Its map draws codigo from a
 * sequence when the row is saved.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorTabelasControle
    {       
        public virtual int codigo { get; set; }
        public virtual Nullable<int> codigo_controle { get; set; }
        public virtual Nullable<int> codigo_tabela { get; set; }

        #region Constructors

        public ImportadorTabelasControle ()
        {
        }

        #endregion
    }
}
