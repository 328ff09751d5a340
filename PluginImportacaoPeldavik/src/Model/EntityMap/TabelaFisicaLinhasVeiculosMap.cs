/*
 * Maps TabelaFisicaLinhasVeiculos onto linhas_tabelas_veiculos, with three plain value columns and
 * a sequence-generated codigo.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    class TabelaFisicaLinhasVeiculosMap : ClassMap<TabelaFisicaLinhasVeiculos>
    {
        public TabelaFisicaLinhasVeiculosMap()
            : base()
        {
            Table("linhas_tabelas_veiculos");

            // NHibernate fetches the next value of the named sequence on Save, so codigo is known
            // before the row is flushed.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasVeiculos.Increment);

            Map(x => x.codigo_veiculo, "codigo_veiculo");
            Map(x => x.identificador_veiculo, "identificador_veiculo");
            Map(x => x.codigo_linha_tabela, "codigo_linha_tabela");
        }
    }
}
