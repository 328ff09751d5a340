/*
 * Holds one time-zone entry with an integer offset value, a start and end time window, a company,
 * a Forma code and reference, and a deletion flag.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{

    public class fusos_horarios
    {
        public virtual int codigo { get; set; }
        public virtual string descricao { get; set; }
        public virtual int valor { get; set; }
        /// <summary>
        /// Both window bounds are non-nullable, so an unset bound is DateTime.MinValue.
        /// </summary>
        public virtual DateTime datahora_ini { get; set; }
        public virtual DateTime datahora_fim { get; set; }
        public virtual int codigoempresa { get; set; }
        public virtual int codigoforma { get; set; }
        /// <summary>
        /// Stored separately from codigoforma, so the two can disagree unless they are filled
        /// together.
        /// </summary>
        public virtual Forma forma { get; set; }
        public virtual string apagado { get; set; }
    }
}
