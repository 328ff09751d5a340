/*
 * Describes one link of a line, from a starting group entity to an ending one. It holds a validity
 * window, total distance, tolerances, compression values, a GUID-style identifier and separate
 * apagado and ativo string flags.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{

    public class TabelaFisicaEnlaces
    {
        public virtual int codigo { get; set; }
        public virtual int? codigolinha { get; set; }
        /// <summary>
        /// Start and end group codes are both nullable, so a link may lack either endpoint.
        /// </summary>
        public virtual int? codigogrupoentidadeini { get; set; }
        public virtual int? codigogrupoentidadefim { get; set; }
        public virtual string identificador { get; set; }
        public virtual string descricao { get; set; }
        public virtual int? distanciatotal { get; set; }
        public virtual string apagado { get; set; }
        public virtual int? terminal_saida { get; set; }
        /// <summary>
        /// Both bounds of the validity window are nullable, so an open-ended window is represented
        /// by null.
        /// </summary>
        public virtual DateTime? vigencia_de { get; set; }
        public virtual DateTime? vigencia_ate { get; set; }
        public virtual string identificador_guid { get; set; }
        /// <summary>
        /// These tolerance fields match the bus_-named fields in TabelaFisicaEmpresa by name, but
        /// they are stored independently.
        /// </summary>
        public virtual DateTime? tolerancia_cheg_adiantada { get; set; }
        public virtual DateTime? tolerancia_cheg_atrasada { get; set; }
        public virtual DateTime? tolerancia_saida_adiantada { get; set; }
        public virtual DateTime? tolerancia_saida_atrasada { get; set; }
        public virtual int? distancia_afastamento { get; set; }
        public virtual int? compressao_entrada_ativa { get; set; }
        public virtual int? compressao_entrada_inativa { get; set; }
        public virtual int? compressao_saida { get; set; }
        /// <summary>
        /// Kept apart from apagado, so the two flags are separate values and one does not set the
        /// other.
        /// </summary>
        public virtual string ativo { get; set; }
    }
}
