/*
 * Maps TabelaFisicaLinhasMotorista to linhas_motorista. Each row ties a motorista's identificador
 * and descricao to a codigo_linhas_tabelas, with entrada_prevista and saida_prevista values.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasMotoristaMap : ClassMap<TabelaFisicaLinhasMotorista>
    {
        public TabelaFisicaLinhasMotoristaMap()
        {

            Table("linhas_motorista");

            // When the entity is saved, NHibernate fills codigo from the database sequence named
            // by the Increment constant.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasMotorista.Increment);
            Map(x => x.codigo_linhas_tabelas, "codigo_linhas_tabelas");
            Map(x => x.identificador_motorista, "identificador_motorista");
            Map(x => x.entrada_prevista, "entrada_prevista");
            Map(x => x.descricao_motorista, "descricao_motorista");
            Map(x => x.saida_prevista, "saida_prevista");
        }
    }
}
