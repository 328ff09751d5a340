/*
 * Maps TabelaFisicaProjetosLinhas onto projetos_linhas with an assigned key.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    public class TabelaFisicaProjetosLinhasMap : ClassMap<TabelaFisicaProjetosLinhas>
    {
        public TabelaFisicaProjetosLinhasMap()
            : base()
        {
            Table("projetos_linhas");

            Id(x => x.codigo, "codigo")
                .GeneratedBy.Assigned();

            // codigo_projeto is stored as a value rather than mapped to TabelaFisicaProjetos. No
            // parent is loaded with it, and nothing here cascades.
            Map(x => x.codigo_projeto, "codigo_projeto");
            Map(x => x.identificador, "identificador");
            Map(x => x.descricao, "descricao");
            Map(x => x.apagado, "apagado");
        }
    }
}
