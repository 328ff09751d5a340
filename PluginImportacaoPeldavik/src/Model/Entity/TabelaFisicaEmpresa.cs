/*
 * Holds company-level settings: terminal, compression and distance values as nullable ints,
 * tolerance and limit values as nullable DateTime, one string flag and a default GMT value. The
 * names after the bus_ prefix match per-link fields in TabelaFisicaEnlaces.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaEmpresa
    {
        /// <summary>
        /// Every nullable property reads null when the source has no value, so callers must handle
        /// the missing case.
        /// </summary>
        public virtual int? codigo_operacao_deslocamento { get; set; }
        public virtual int? bus_terminal_saida { get; set; }
        public virtual int? bus_compressao_entlinha_ativa { get; set; }
        public virtual int? bus_compressao_entlinha_inativa { get; set; }
        public virtual int? bus_compressao_saida { get; set; }
        public virtual int? bus_distancia_afastamento { get; set; }
        /// <summary>
        /// Tolerances and limits are DateTime? rather than TimeSpan, so any use as a duration needs
        /// a conversion.
        /// </summary>
        public virtual DateTime? bus_tolerancia_cheg_adiantada { get; set; }
        public virtual DateTime? bus_tolerancia_cheg_atrasada { get; set; }
        public virtual DateTime? bus_tolerancia_saida_adiantada { get; set; }
        public virtual DateTime? bus_tolerancia_saida_atrasada { get; set; }
        public virtual DateTime? bus_tempo_inicia_fcv_segundo_rt { get; set; }
        public virtual DateTime? bus_maximo_atrasado_ativa_fcv { get; set; }
        public virtual DateTime? bus_tempo_limite_ad { get; set; }
        public virtual DateTime? bus_tempo_limite_at { get; set; }
        public virtual DateTime? bus_maximo_adiantado_inicia_fcv { get; set; }
        public virtual DateTime? bus_tempo_set_rg_seguinte_hist { get; set; }
        public virtual string bus_alarme_adiant_primeiro_rt { get; set; }
        /// <summary>
        /// The only non-nullable member here; a fresh instance holds 0, not null.
        /// </summary>
        public virtual int gmt_default { get; set; }
    }
}
