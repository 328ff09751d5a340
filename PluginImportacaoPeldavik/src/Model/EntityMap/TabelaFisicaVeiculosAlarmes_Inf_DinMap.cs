/*
 * Maps TabelaFisicaVeiculosAlarmes_Inf_Din onto veiculos_alarmes_inf_din, linking each informacao
 * text to a parent row through codigo_veiculos_alarmes.
 */
using FluentNHibernate.Mapping;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaVeiculosAlarmes_Inf_DinMap : ClassMap<TabelaFisicaVeiculosAlarmes_Inf_Din>
    {
        public TabelaFisicaVeiculosAlarmes_Inf_DinMap()
        {
            this.Table("veiculos_alarmes_inf_din");
            // New ids come from the database sequence named by the Increment constant, not from
            // the caller.
            this.Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculosAlarmes_Inf_Din.Increment);
            this.Map(x => x.codigo_veiculos_alarmes, "codigo_veiculos_alarmes");
            this.Map(x => x.informacao, "informacao");
        }
    }
}
