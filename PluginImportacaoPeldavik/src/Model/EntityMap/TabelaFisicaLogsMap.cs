/*
 * Maps TabelaFisicaLogs onto integracao_logs, one property per same-named column, with codigo
 * drawn from a sequence.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using FluentNHibernate.Mapping;
    using PluginImportacaoPeldavik.Model.Entity;

    public class TabelaFisicaLogsMap : ClassMap<TabelaFisicaLogs>
    {
        public TabelaFisicaLogsMap()
            : base()
        {
            Table("integracao_logs");

            // A sequence key lets NHibernate assign codigo at Save time without inserting at once,
            // so log rows can wait for the flush.
            Id(x => x.codigo, "codigo")
                .GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLogs.Increment);

            Map(x => x.codigo_controle, "codigo_controle");
            Map(x => x.mensagem, "mensagem");
            Map(x => x.lote, "lote");
            Map(x => x.nivel, "nivel");
            // datahora is written exactly as set on the entity; the map does not stamp it.
            Map(x => x.datahora, "datahora");
            Map(x => x.codigo_tipo, "codigo_tipo");
            Map(x => x.codigo_origem, "codigo_origem");
        }
    }
}
