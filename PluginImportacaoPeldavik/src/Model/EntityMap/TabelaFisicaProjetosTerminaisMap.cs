/*
 * Maps TabelaFisicaProjetosTerminais onto projetos_terminais, with an assigned key and three plain
 * columns.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    class TabelaFisicaProjetosTerminaisMap : ClassMap<TabelaFisicaProjetosTerminais>
    {
        public TabelaFisicaProjetosTerminaisMap()
            : base()
        {
            Table("projetos_terminais");

            Id(x => x.codigo, "codigo")
                .GeneratedBy.Assigned();

            // Both codes are raw values, so no project or group row is loaded or checked through
            // them.
            Map(x => x.codigo_projeto, "codigo_projeto");
            Map(x => x.codigo_grupo_entidade, "codigo_grupo_entidade");
            Map(x => x.apagado, "apagado");
        }
    }
}
