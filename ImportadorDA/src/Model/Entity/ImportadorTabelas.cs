/*
 * Flat record that joins table columns (codigo through fisica) with field columns (codigo_campo
 * onward). A table with several fields therefore yields one instance per field, with the table
 * values repeated in each.
 */
using System;

namespace ImportadorDA.Model.Entity
{
    public class ImportadorTabelas
    {
        public virtual int codigo { get; set; }
        public virtual String descricao { get; set; }
        public virtual int codigo_tipo { get; set; }
        public virtual String fisica { get; set; }
        public virtual int codigo_campo { get; set; }
        public virtual String descricao_campo { get; set; }
        public virtual int codigo_campo_tipo { get; set; }
        public virtual String mascara { get; set; }
        public virtual Nullable<int> tamanho { get; set; }
        public virtual String nome_amigavel { get; set; }
        public virtual byte[] script { get; set; }
        /// <summary>
        /// exclusivo, visivel and obrigatorio are strings rather than bools, so their values follow
        /// whatever the source query returns.
        /// </summary>
        public virtual String exclusivo { get; set; }
        public virtual String visivel { get; set; }
        public virtual String obrigatorio { get; set; }
        public virtual String label { get; set; }
    }
}
