/*
 * Carries nullable start, end and expected GMT arrival times for a line.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaHorariosLinha
    {
        public virtual DateTime? inicio { get; set; }
        public virtual DateTime? termino { get; set; }
        public virtual DateTime? hora_prevista_chegada_gmt { get; set; }
    }
}
