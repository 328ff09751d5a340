/*
 * Holds one terminal stop of a line table: its description, identifiers of this and the next
 * terminal, planned times in local and GMT form, and actual times. It also has annulment flags,
 * origin and integration codes, line data, direction, garage, drivers and link distance.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasTerminais
    {
        public virtual int codigo { get; set; }
        /// <summary>
        /// Non-nullable link to TabelaFisicaLinhasTabelas.codigo; 0 when never set.
        /// </summary>
        public virtual int codigo_linhas_tabelas { get; set; }
        public virtual string descricao_terminal { get; set; }
        public virtual string terminal_vigente { get; set; }
        public virtual string identificador_terminal { get; set; }
        public virtual string identificador_proximo_terminal { get; set; }
        /// <summary>
        /// Non-nullable, unlike the other codes here, so a missing group reads 0.
        /// </summary>
        public virtual int codigo_grupo_entidade { get; set; }
        /// <summary>
        /// Planned arrival and departure each have a local and a _gmt field stored separately.
        /// </summary>
        public virtual DateTime? hora_prevista_chegada { get; set; }
        public virtual DateTime? hora_prevista_saida { get; set; }
        public virtual DateTime? hora_prevista_chegada_gmt { get; set; }
        public virtual DateTime? hora_prevista_saida_gmt { get; set; }
        /// <summary>
        /// Actual times are nullable and stay null until filled in.
        /// </summary>
        public virtual DateTime? hora_realizada_chegada { get; set; }
        public virtual DateTime? hora_realizada_saida { get; set; }
        public virtual string identificador_itinerario { get; set; }
        /// <summary>
        /// Annulment markers for arrival and departure are separate strings.
        /// </summary>
        public virtual string chegada_anulada { get; set; }
        public virtual string saida_anulada { get; set; }
        /// <summary>
        /// Nullable reference to an origin line table.
        /// </summary>
        public virtual int? linha_tabela_origem { get; set; }
        public virtual int? codigo_linha { get; set; }
        public virtual int? codigo_linha_integracao { get; set; }
        public virtual int? codigo_operacao { get; set; }
        public virtual string identificador_linha { get; set; }
        public virtual string terminal_avulso { get; set; }
        public virtual string descricao_linha { get; set; }
        public virtual int? codigo_grupo_linha { get; set; }
        public virtual string sentido { get; set; }
        public virtual string garagem { get; set; }
        /// <summary>
        /// Three driver identifiers are kept: a general one and separate ones for entry and exit.
        /// </summary>
        public virtual string identificador_motorista { get; set; }
        public virtual string identificador_motorista_entrada { get; set; }
        public virtual string identificador_motorista_saida { get; set; }
        /// <summary>
        /// Nullable, so a stop with no known link distance reads null.
        /// </summary>
        public virtual int? distancia_enlace { get; set; }
    }
}
