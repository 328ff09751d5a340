/*
 * Script row keyed by codigo and tied to a table and a type. The script body is kept as raw bytes,
 * and its text encoding is left to callers.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorScripts
    {
        public virtual int codigo { get; set; }
        public virtual Nullable<int> codigo_tabela { get; set; }
        public virtual Nullable<int> codigo_tipo { get; set; }
        public virtual String descricao { get; set; }
        public virtual byte[] script { get; set; }
        public virtual String apagado { get; set; }
    }
}
