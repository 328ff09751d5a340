/*
 * Maps TabelaFisicaVeiculosAlarmes onto veiculos_alarmes, with a sequence key and plain columns
 * for alarm time, source rule, line, status and two terminal-record codes.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    public class TabelaFisicaVeiculosAlarmesMap : ClassMap<TabelaFisicaVeiculosAlarmes>
    {
        public TabelaFisicaVeiculosAlarmesMap()
            : base()
        {
            Table("veiculos_alarmes");

            Id(x => x.codigo, "codigo")
                .GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculosAlarmes.Increment);

            // Each column string must match the table exactly, so renaming a property requires
            // leaving its column string unchanged.
            Map(x => x.datahora_alarme, "datahora_alarme");
            Map(x => x.regra_origem, "regra_origem");
            Map(x => x.codigolinha, "codigolinha");
            Map(x => x.codigoregistroterminal, "codigoregistroterminal");
            Map(x => x.status, "status");
            Map(x => x.codigoregistroterminal_ocorrenc, "codigoregistroterminal_ocorrenc");
        }
    }
}
