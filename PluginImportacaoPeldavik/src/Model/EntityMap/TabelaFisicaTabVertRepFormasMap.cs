/*
 * Maps TabVertRepFormas onto tab_vert_rep_formas; these rows are the children of the repformas
 * collection mapped on TabVertRepositorio.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using FluentNHibernate.Mapping;
    using NHibernate.Dialect;
    using PluginImportacaoPeldavik.Model.Entity;

    class TabelaFisicaTabVertRepFormasMap : ClassMap<TabVertRepFormas>
    {
        public TabelaFisicaTabVertRepFormasMap()
            : base()
        {
            Table("tab_vert_rep_formas");

            // No generator is named, so FluentNHibernate picks one from the type of codigo.
            Id(x => x.codigo, "codigo");

            Map(x => x.codigo_forma, "codigo_forma");
            // This column is also the key column of that collection, so it holds the owning
            // repository's codigo.
            Map(x => x.codigo_grupo, "codigo_grupo");
            Map(x => x.apagado, "apagado");
        }
    }
}
