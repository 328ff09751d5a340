/*
 * Maps TabelaFisicaOperacoesRealizadasReprocessar onto veiculos_op_real_reproc, with an assigned
 * key and two plain columns.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    class TabelaFisicaOperacoesRealizadasReprocessarMap : ClassMap<TabelaFisicaOperacoesRealizadasReprocessar>
    {
        public TabelaFisicaOperacoesRealizadasReprocessarMap()
            : base()
        {
            Table("veiculos_op_real_reproc");

            Id(x => x.codigo, "codigo")
                .GeneratedBy.Assigned();

            // This is a raw value with no association, so NHibernate neither loads nor checks the
            // row it names.
            Map(x => x.codigo_veiculos_op_real, "codigo_veiculos_op_real");
            Map(x => x.processado, "processado");
        }
    }
}
