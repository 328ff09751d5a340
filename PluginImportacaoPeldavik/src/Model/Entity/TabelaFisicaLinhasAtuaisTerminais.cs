/*
 * Holds the current terminal record of a running line table, with planned and actual arrival and
 * departure times and the vehicle assigned.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasAtuaisTerminais
    {

        public virtual int codigo { get; set; }
        public virtual DateTime? data_execucao { get; set; }
        public virtual DateTime? data_hora_inicio { get; set; }
        public virtual DateTime? data_hora_fim_previsto { get; set; }
        /// <summary>
        /// The codes are non-nullable ints, so a missing value shows as 0.
        /// </summary>
        public virtual int codigo_registro_terminal { get; set; }
        /// <summary>
        /// Planned and actual times are separate nullable pairs; an actual time stays null until it
        /// is recorded.
        /// </summary>
        public virtual DateTime? hora_prevista_chegada { get; set; }
        public virtual DateTime? hora_prevista_saida { get; set; }
        public virtual DateTime? hora_realizada_chegada { get; set; }
        public virtual DateTime? hora_realizada_saida { get; set; }
        public virtual int codigo_veiculo { get; set; }
        public virtual string identificador_veiculo { get; set; }
    }
}
