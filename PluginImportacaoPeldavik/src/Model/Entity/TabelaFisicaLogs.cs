/*
 * Holds one log entry with its control code, message, batch number, level, timestamp and type and
 * origin codes.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLogs
    {

        public virtual int codigo { get; set; }
        /// <summary>
        /// Non-nullable, while lote, codigo_tipo and codigo_origem are nullable.
        /// </summary>
        public virtual int codigo_controle { get; set; }
        public virtual string mensagem { get; set; }
        public virtual int? lote { get; set; }
        /// <summary>
        /// The level is a free string, not an enum.
        /// </summary>
        public virtual string nivel { get; set; }
        public virtual DateTime? datahora { get; set; }
        public virtual int? codigo_tipo { get; set; }
        public virtual int? codigo_origem { get; set; }

    }
}
