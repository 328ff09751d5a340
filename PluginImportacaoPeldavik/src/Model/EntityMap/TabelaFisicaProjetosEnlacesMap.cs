/*
 * Maps TabelaFisicaProjetosEnlaces onto projetos_enlaces with an assigned key. Each project-line,
 * start, end and group reference is a plain column.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    public class TabelaFisicaProjetosEnlacesMap : ClassMap<TabelaFisicaProjetosEnlaces>
    {
        public TabelaFisicaProjetosEnlacesMap()
            : base()
        {
            Table("projetos_enlaces");

            // The caller must set codigo before Save; NHibernate will not generate it.
            Id(x => x.codigo, "codigo")
                .GeneratedBy.Assigned();

            Map(x => x.codigo_projeto_linha, "codigo_projeto_linha");
            Map(x => x.codigo_grupo_inicial, "codigo_grupo_inicial");
            Map(x => x.codigo_grupo_final, "codigo_grupo_final");
            Map(x => x.identificador_inicial, "identificador_inicial");
            Map(x => x.identificador_final, "identificador_final");
            Map(x => x.identificador_enlace, "identificador_enlace");
            // apagado is only stored here; no filter hides rows where it is set.
            Map(x => x.apagado, "apagado");
        }
    }
}
