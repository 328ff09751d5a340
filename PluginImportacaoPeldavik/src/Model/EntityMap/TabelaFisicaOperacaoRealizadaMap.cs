/*
 * Maps TabelaFisicaOperacaoRealizada onto veiculos_operacao_realizada, with a sequence key and
 * plain columns for the vehicle, operation, line-table and origin codes and for start, end and
 * last-update times.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using FluentNHibernate.Mapping;
    using PluginImportacaoPeldavik.Model.Entity;

    public class TabelaFisicaOperacaoRealizadaMap : ClassMap<TabelaFisicaOperacaoRealizada>
    {
        public TabelaFisicaOperacaoRealizadaMap()
            : base()
        {
            Table("veiculos_operacao_realizada");

            Id(x => x.codigo, "codigo")
                .GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaOperacaoRealizada.Increment);

            Map(x => x.codigo_veiculo, "codigo_veiculo");
            Map(x => x.codigo_operacao, "codigo_operacao");
            Map(x => x.data_hora_ini, "data_hora_ini");
            Map(x => x.data_hora_fim, "data_hora_fim");
            Map(x => x.data_hora_ultima_atualizacao, "data_hora_ultima_atualizacao");
            Map(x => x.codigo_linha_tabela, "codigo_linha_tabela");
            Map(x => x.codigo_origem, "codigo_origem");
            // apagado is an ordinary column, not a filter or where clause. Queries on this entity
            // return rows whatever its value unless they test it themselves.
            Map(x => x.apagado, "apagado");
        }
    }
}
