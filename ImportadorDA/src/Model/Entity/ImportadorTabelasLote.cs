/*
 * Carries only a nullable codigo_tabela and has no key.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorTabelasLote
    {
        public virtual Nullable<int> codigo_tabela { get; set; }
    }
}
