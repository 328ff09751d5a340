/*
 * Ties an itinerario to its line with a deletion flag and a validity start.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasItinerarios
    {
        public virtual int codigo { get; set; }
        public virtual int codigolinha { get; set; }
        public virtual string apagado { get; set; }
        public virtual DateTime? vigencia_de { get; set; }
    }
}
