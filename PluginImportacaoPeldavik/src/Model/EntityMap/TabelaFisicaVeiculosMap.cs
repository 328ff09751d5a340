/*
 * Maps TabelaFisicaVeiculos onto the veiculos table with FluentNHibernate; IndiceEntity caches
 * these records under string keys.
 */
using FluentNHibernate.Mapping;

using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    class TabelaFisicaVeiculosMap : ClassMap<TabelaFisicaVeiculos>
    {
        public TabelaFisicaVeiculosMap()
        {
            this.Table("veiculos");
            // Ids for new rows are drawn from the sequence named by the Increment constant on
            // insert, so callers leave codigo unset.
            this.Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculos.Increment);
            this.Map(x => x.identificador, "identificador");
            this.Map(x => x.descricao, "descricao");
            this.Map(x => x.placa, "placa");
            this.Map(x => x.veiculo_usa_temporeal, "veiculo_usa_temporeal");
            this.Map(x => x.empresa_usa_temporeal, "empresa_usa_temporeal");
            this.Map(x => x.codigo_operacao, "codigo_operacao");
        }
    }
}
