/*
 * Maps LinhasTabelasJornadas to linhas_tabelas_jornadas. Each row ties a linha and a grupo to a
 * quantidade_viagens, a grupo de controle and a veiculo. It also carries separate columns for
 * feriados and for each day from domingo to sabado, and a jornada_dalnolia_routes value. The
 * property names are capitalised, while the column names are all written in lower case.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasTabelasJornadasMap : ClassMap<LinhasTabelasJornadas>
    {
        public TabelaFisicaLinhasTabelasJornadasMap()
        {

            Table("linhas_tabelas_jornadas");

            // The key comes from the sequence named by the Increment constant when the row is
            // inserted, so callers do not set Codigo.
            Id(x => x.Codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasTabelasJornadas.Increment);
            Map(x => x.Codigo_Linha, "codigo_linha");
            Map(x => x.Apagado, "apagado");
            Map(x => x.Codigo_Grupo, "codigo_grupo");
            Map(x => x.Quantidade_Viagens, "quantidade_viagens");
            Map(x => x.Feriados, "feriados");
            Map(x => x.Domingo, "domingo");
            Map(x => x.Segunda, "segunda");
            Map(x => x.Terca, "terca");
            Map(x => x.Quarta, "quarta");
            Map(x => x.Quinta, "quinta");
            Map(x => x.Sexta, "sexta");
            Map(x => x.Sabado, "sabado");
            Map(x => x.Jornada_Dalnolia_Routes, "jornada_dalnolia_routes");
            Map(x => x.Codigo_Grupo_Controle, "codigo_grupo_controle");
            Map(x => x.Codigo_Veiculo, "codigo_veiculo");
        }
    }
}
