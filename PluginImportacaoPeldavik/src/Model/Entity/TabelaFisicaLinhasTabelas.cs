/*
 * Holds one executed or scheduled line table: identifiers of line, table and jornada, an execution
 * date, local and GMT start and planned end times, and the actual end. It also carries string
 * status flags, integration and operation codes, and a grupo and routes code.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasTabelas
    {

        public virtual int codigo { get; set; }
        /// <summary>
        /// Nearly every field is nullable, so unfilled columns read null rather than a default.
        /// </summary>
        public virtual int? codigo_empresa { get; set; }
        public virtual string identificador_linha { get; set; }
        public virtual string identificador_tabela { get; set; }
        public virtual string identificador_jornada { get; set; }
        public virtual string descricao_linha { get; set; }
        public virtual DateTime? data_execucao { get; set; }
        public virtual DateTime? data_hora_ativacao { get; set; }
        /// <summary>
        /// Nullable float, so fractional trip counts and a missing count are both representable.
        /// </summary>
        public virtual float? viagens { get; set; }
        public virtual string tipo_veiculo { get; set; }
        public virtual DateTime? data_hora_inicio { get; set; }
        /// <summary>
        /// Start and planned end come in local and _gmt pairs; the two are stored independently and
        /// are not derived from each other here.
        /// </summary>
        public virtual DateTime? data_hora_inicio_gmt { get; set; }
        public virtual int? codigo_linha { get; set; }
        /// <summary>
        /// Status markers are strings rather than bool or enum values.
        /// </summary>
        public virtual string carregado { get; set; }
        public virtual string status_remocao { get; set; }
        public virtual DateTime? data_hora_fim_previsto { get; set; }
        public virtual DateTime? data_hora_fim_previsto_gmt { get; set; }
        public virtual DateTime? data_hora_fim_realizado { get; set; }
        public virtual string atualizado { get; set; }
        public virtual int? tipo_fim_realizado { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue, not null.
        /// </summary>
        public virtual DateTime data_hora_insercao { get; set; }
        public virtual string cancelado { get; set; }
        public virtual string troca { get; set; }
        /// <summary>
        /// Integration, operation and group codes are all nullable and optional.
        /// </summary>
        public virtual int? codigo_linha_integracao { get; set; }
        public virtual int? codigo_operacao { get; set; }
        public virtual int? status_integracao { get; set; }
        public virtual int? codigo_grupo_linha { get; set; }
        public virtual string identificador_integra_cliente { get; set; }
        public virtual int? codigo_routes { get; set; }
    }
}
