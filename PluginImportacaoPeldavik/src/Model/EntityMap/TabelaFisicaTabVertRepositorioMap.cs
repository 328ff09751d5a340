/*
 * Maps TabVertRepositorio onto tab_vert_repositorio and gives it a one-to-many collection of
 * TabVertRepFormas rows.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using FluentNHibernate.Mapping;
    using NHibernate.Dialect;
    using PluginImportacaoPeldavik.Model.Entity;

    public class TabelaFisicaTabVertRepositorioMap : ClassMap<TabVertRepositorio>
    {
        public TabelaFisicaTabVertRepositorioMap()
            : base()
        {
            Table("tab_vert_repositorio");

            Id(x => x.codigo, "codigo");

            Map(x => x.codigo_grupo, "codigo_grupo");
            Map(x => x.codigo_tabela, "codigo_tabela");
            Map(x => x.apagado, "apagado");
            // Children are matched by their codigo_grupo column against this row's codigo, not
            // against its codigo_grupo property. The collection is not inverse, so NHibernate
            // writes that column from this side.
            HasMany(x => x.repformas).KeyColumn("codigo_grupo");
        }
    }
}
