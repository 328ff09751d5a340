/*
 * Maps itinerary points onto LINHAS_ENLACES_ITINERARIOS, splitting the property names into
 * underscored upper-case columns where they differ.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorLinhaEnlaceItinerarioMap : ClassMap<ImportadorLinhaEnlaceItinerario>
    {
        public ImportadorLinhaEnlaceItinerarioMap()
        {
            Table(@"LINHAS_ENLACES_ITINERARIOS");
            // The key comes from the sequence named by
            // Sql_Fb_Pg_Import.ImportadorLinhaEnlaceItinerario.Increment, so callers leave Codigo
            // unset when saving.
            Id(x => x.Codigo).Column("CODIGO").GeneratedBy.Sequence(Sql_Fb_Pg_Import.ImportadorLinhaEnlaceItinerario.Increment);
            Map(x => x.CodigoEnlace).Column("CODIGOENLACE");
            Map(x => x.Latitude).Column("LATITUDE");
            Map(x => x.Longitude).Column("LONGITUDE");
            Map(x => x.Sequencia).Column("SEQUENCIA");
            Map(x => x.CalculaTempo).Column("CALCULA_TEMPO");
            Map(x => x.ProximoTerminalVisivel).Column("PROXIMO_TERMINAL_VISIVEL");
        }
    }
}
