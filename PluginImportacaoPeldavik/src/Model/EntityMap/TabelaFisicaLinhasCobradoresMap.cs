/*
 * Maps TabelaFisicaLinhasCobradores to linhas_cobradores. Each row ties a cobrador's identificador
 * and descricao to a codigo_linhas_tabelas, with entrada_prevista and saida_prevista values.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasCobradoresMap : ClassMap<TabelaFisicaLinhasCobradores>
    {
        public TabelaFisicaLinhasCobradoresMap()
        {

            Table("linhas_cobradores");

            // When the entity is saved, NHibernate fills codigo from the database sequence named
            // by the Increment constant, so callers do not choose this key.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasCobradores.Increment);
            Map(x => x.codigo_linhas_tabelas, "codigo_linhas_tabelas");
            Map(x => x.identificador_cobrador, "identificador_cobrador");
            Map(x => x.entrada_prevista, "entrada_prevista");
            Map(x => x.descricao_cobrador, "descricao_cobrador");
            Map(x => x.saida_prevista, "saida_prevista");
        }
    }
}
