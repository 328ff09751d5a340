/*
 * Maps TabelaFisicaLinhasItinerariosCoordenadas to linhas_it_coordenadas. Each row stores one
 * latitude and longitude pair for a codigoitinerario, together with a sequencia value.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasItinerariosCoordenadasMap : ClassMap<TabelaFisicaLinhasItinerariosCoordenadas>
    {
        public TabelaFisicaLinhasItinerariosCoordenadasMap()
        {

            Table("linhas_it_coordenadas");

            // The key is drawn from the database sequence named by the Increment constant when the
            // row is inserted.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasItinerariosCoordenadas.Increment);
            Map(x => x.codigoitinerario, "codigoitinerario");
            Map(x => x.latitude, "latitude");
            Map(x => x.longitude, "longitude");
            Map(x => x.sequencia, "sequencia");
        }
    }
}
