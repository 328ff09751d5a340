/*
 * Holds one operation done by a vehicle, with start, end and last-update times, an optional line
 * table and origin, and a deletion flag.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaOperacaoRealizada
    {
        public virtual int codigo { get; set; }
        public virtual int codigo_veiculo { get; set; }
        public virtual int codigo_operacao { get; set; }
        /// <summary>
        /// Start, end and last-update times are nullable, so an ongoing operation can have no end.
        /// </summary>
        public virtual DateTime? data_hora_ini { get; set; }
        public virtual DateTime? data_hora_fim { get; set; }
        public virtual DateTime? data_hora_ultima_atualizacao { get; set; }
        public virtual int? codigo_linha_tabela { get; set; }
        public virtual int? codigo_origem { get; set; }

        /// <summary>
        /// The deletion marker is a string.
        /// </summary>
        public virtual string apagado { get; set; }
    }
}
