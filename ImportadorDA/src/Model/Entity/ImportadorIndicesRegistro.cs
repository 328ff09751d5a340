/*
 * Row of tab_vert_rep_indices that holds the indice string for a codigo_indice, tabela, grupo and
 * controle. Its map fills codigo from a database sequence.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorIndicesRegistro
    {
        public virtual int codigo { get; set; }
        public virtual Nullable<int> codigo_indice { get; set; }
        public virtual Nullable<int> codigo_tabela { get; set; }
        public virtual Nullable<int> codigo_grupo { get; set; }
        public virtual Nullable<int> codigo_controle { get; set; }
        public virtual String indice { get; set; }
        public virtual String apagado { get; set; }
    }
}
