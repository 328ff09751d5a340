/*
 * Holds one value of a table record, addressed by control, group, parent key, field and table
 * codes. The value sits in one of four typed slots (string, int, float or DateTime), next to a
 * deletion flag.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVerticalRegistrosLote
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_controle { get; set; }
        public virtual int? codigo_grupo { get; set; }
        public virtual int? codigo_pk_pai { get; set; }
        public virtual int? codigo_campo { get; set; }
        public virtual int? codigo_tabela { get; set; }
        /// <summary>
        /// All four value slots are nullable, so the unused ones read null and the reader must
        /// choose the slot by field type.
        /// </summary>
        public virtual string valor_string { get; set; }
        public virtual int? valor_inteiro { get; set; }
        public virtual float? valor_float { get; set; }
        public virtual DateTime? valor_datetime { get; set; }
        public virtual string apagado { get; set; }
    }
}
