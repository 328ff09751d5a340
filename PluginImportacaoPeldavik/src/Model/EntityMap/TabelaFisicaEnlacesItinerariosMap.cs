/*
 * Maps the TabelaFisicaEnlacesItinerarios entity onto table linhas_enlaces_itinerarios with
 * FluentNHibernate, taking codigo from a database sequence named by
 * Sql_Fb_Pg_PluginPeldavik.TabelaFisicaEnlacesItinerarios.Increment.
 */
using FluentNHibernate.Mapping;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    class TabelaFisicaEnlacesItinerariosMap : ClassMap<TabelaFisicaEnlacesItinerarios>
    {
        public TabelaFisicaEnlacesItinerariosMap() : base()
        {
            this.Table("linhas_enlaces_itinerarios");
            this.Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaEnlacesItinerarios.Increment);
            this.Map(x => x.codigoenlace, "codigoenlace");
            this.Map(x => x.latitude, "latitude");
            this.Map(x => x.longitude, "longitude");
            this.Map(x => x.distancia, "distancia");
            // The property name keeps its underscore, but the column is distanciapercentual.
            this.Map(x => x.distancia_percentual, "distanciapercentual");
            this.Map(x => x.sequencia, "sequencia");
            this.Map(x => x.calcula_tempo, "calcula_tempo");
            this.Map(x => x.proximo_terminal_visivel, "proximo_terminal_visivel");
        }
    }
}
