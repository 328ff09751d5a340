/*
 * Binds the fusos_horarios entity to the table of the same name. It maps the key, descricao,
 * valor, a datahora_ini to datahora_fim range, the codigoempresa and codigoforma references and
 * the apagado flag, each to a column with the same name.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaFusosHorariosMap : ClassMap<fusos_horarios>
    {
        public TabelaFisicaFusosHorariosMap()
        {

            Table("fusos_horarios");

            // No generator is named for this key, so inserts depend on Fluent NHibernate's default
            // for the key's type.
            Id(x => x.codigo, "codigo");
            Map(x => x.descricao, "descricao");
            Map(x => x.valor, "valor");
            Map(x => x.datahora_ini, "datahora_ini");
            Map(x => x.datahora_fim, "datahora_fim");
            Map(x => x.codigoempresa, "codigoempresa");
            Map(x => x.codigoforma, "codigoforma");
            Map(x => x.apagado, "apagado");            
        }
    }
}
