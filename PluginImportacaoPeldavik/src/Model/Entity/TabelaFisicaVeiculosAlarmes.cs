/*
 * Holds one vehicle alarm with its time, rule origin, line, terminal records, status and two
 * free-text info fields.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{

    public class TabelaFisicaVeiculosAlarmes
    {
        public virtual int codigo { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public virtual DateTime datahora_alarme { get; set; }
        public virtual int regra_origem { get; set; }
        public virtual int codigolinha { get; set; }
        public virtual int codigoregistroterminal { get; set; }
        public virtual string status { get; set; }
        public virtual int codigoregistroterminal_ocorrenc { get; set; }
        public virtual string info1 { get; set; }
        public virtual string info2 { get; set; }
    }
}
