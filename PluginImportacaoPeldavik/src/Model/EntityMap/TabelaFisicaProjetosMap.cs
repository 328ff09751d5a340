/*
 * Maps TabelaFisicaProjetos onto projetos with an assigned codigo and plain columns. No collection
 * of its lines or terminals is mapped, so those are read through their own maps.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    public class TabelaFisicaProjetosMap : ClassMap<TabelaFisicaProjetos>
    {
        public TabelaFisicaProjetosMap()
            : base()
        {
            Table("projetos");

            Id(x => x.codigo, "codigo")
                .GeneratedBy.Assigned();

            Map(x => x.identificador_linha, "identificador_linha");
            Map(x => x.identificador_tabela, "identificador_tabela");
            Map(x => x.identificador_jornada, "identificador_jornada");
            // data_hora_criacao is written as set on the entity; the map gives it no default or
            // generated value.
            Map(x => x.data_hora_criacao, "data_hora_criacao");
            Map(x => x.atualizado, "atualizado");
            Map(x => x.codigo_empresa, "codigo_empresa");
            Map(x => x.apagado, "apagado");
        }
    }
}
