/*
 * Maps LinhasJornadasEnlaces to linhas_jornadas_enlace. Each row links a Codigo_Jornada to a
 * linhas_enlaces entry by code, identificador and guid, and holds Hora_Saida, Hora_Chegada and an
 * Ordem value.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasJornadasEnlaceMap : ClassMap<LinhasJornadasEnlaces>
    {
        public TabelaFisicaLinhasJornadasEnlaceMap()
        {

            Table("linhas_jornadas_enlace");

            // The key comes from the sequence named by the Increment constant when the row is
            // inserted.
            Id(x => x.Codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasJornadasEnlace.Increment);
            // Some column names here are written in mixed case and others in lower case.
            // NHibernate passes them unquoted, so the database's own rules decide how their case
            // is matched.
            Map(x => x.Codigo_Jornada, "Codigo_Jornada");
            Map(x => x.Apagado, "apagado");
            Map(x => x.Codigo_Linhas_Enlace, "Codigo_Linhas_Enlace");
            Map(x => x.Hora_Chegada, "Hora_Chegada");
            Map(x => x.Identificador_Linhas_Enlace, "Identificador_Linhas_Enlace");
            Map(x => x.Id_Guid_Linhas_Enlaces, "Id_Guid_Linhas_Enlaces");
            Map(x => x.Hora_Saida, "Hora_Saida");
            Map(x => x.Ordem, "Ordem");
        }
    }
}
