/*
 * Holds the values for one line row, including company, identifiers, a tipocomboio string, an
 * origin line and several nullable timing limits.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasInsert
    {
        public virtual int codigo { get; set; }
        public virtual int codigoempresa { get; set; }
        public virtual string descricao { get; set; }
        public virtual string identificador { get; set; }
        public virtual string apagado { get; set; }
        public virtual string tipocomboio { get; set; }
        /// <summary>
        /// The limit and start times are DateTime? values, so any of them may be left null.
        /// </summary>
        public virtual DateTime? maximo_adiantado_inicia_fcv { get; set; }
        /// <summary>
        /// Nullable reference to another line; null when there is no origin.
        /// </summary>
        public virtual int? codigo_linha_origem { get; set; }
        public virtual DateTime? vigencia_de { get; set; }
        /// <summary>
        /// A string flag kept separately from apagado.
        /// </summary>
        public virtual string ativo { get; set; }
        public virtual DateTime? tempo_inicia_fcv_segundo_rt { get; set; }
        public virtual DateTime? tempo_limite_ad { get; set; }
        public virtual DateTime? tempo_limite_at { get; set; }
        public virtual DateTime? maximo_atrasado_ativa_fcv { get; set; }
        public virtual DateTime? tempo_set_rg_seguinte_hist { get; set; }
        public virtual string alarme_adiant_primeiro_rt { get; set; }
    }
}
