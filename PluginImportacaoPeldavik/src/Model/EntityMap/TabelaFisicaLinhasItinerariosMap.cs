/*
 * Maps TabelaFisicaLinhasItinerarios to linhas_itinerarios, with the codigolinha, apagado and
 * vigencia_de columns.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasItinerariosMap : ClassMap<TabelaFisicaLinhasItinerarios>
    {
        public TabelaFisicaLinhasItinerariosMap()
        {

            Table("linhas_itinerarios");

            // This key is assigned, so the caller must set codigo before saving.
            Id(x => x.codigo, "codigo").GeneratedBy.Assigned();
            Map(x => x.codigolinha, "codigolinha");
            Map(x => x.apagado, "apagado");
            Map(x => x.vigencia_de, "vigencia_de");
        }
    }
}
