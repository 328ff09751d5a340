/*
 * Same shape as TabelaVerticalRegistrosLote: addressing codes, four typed value slots and a
 * deletion flag.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVerticalRegistrosTabela
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_controle { get; set; }
        public virtual int? codigo_grupo { get; set; }
        public virtual int? codigo_pk_pai { get; set; }
        public virtual int? codigo_campo { get; set; }
        public virtual int? codigo_tabela { get; set; }
        /// <summary>
        /// The typed slots are independent nullable values, so only the one that matches the
        /// field's type is expected to be filled.
        /// </summary>
        public virtual string valor_string { get; set; }
        public virtual int? valor_inteiro { get; set; }
        public virtual float? valor_float { get; set; }
        public virtual DateTime? valor_datetime { get; set; }
        public virtual string apagado { get; set; }
    }
}
