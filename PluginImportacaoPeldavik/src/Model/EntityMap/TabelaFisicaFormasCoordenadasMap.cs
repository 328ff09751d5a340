/*
 * Maps FormaCoordenadas to the formas_coordenadas table, with one row per codigoforma, latitude,
 * longitude and sequencia.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    class TabelaFisicaFormasCoordenadasMap : ClassMap<FormaCoordenadas>
    {
        public TabelaFisicaFormasCoordenadasMap()
        {

            Table("formas_coordenadas");

            // No generator is named for this key, so Fluent NHibernate's default for the
            // property's type decides how it gets a value.
            Id(x => x.codigo, "codigo");
            Map(x => x.codigoforma, "codigoforma");
            Map(x => x.latitude, "latitude");
            Map(x => x.longitude, "longitude");
            Map(x => x.sequencia, "sequencia");
        }
    }
}
