/*
 * Maps TabelaFisicaLinhasGrupoInsert to the tab_vert_rep_linhas table, where each row pairs a
 * codigo_linha with a codigo_grupo and has an apagado flag.
 */
using FluentNHibernate.Mapping;
using Newtonsoft.Json;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaFisicaLinhasGrupoInsertMap : ClassMap<TabelaFisicaLinhasGrupoInsert>
    {
        public TabelaFisicaLinhasGrupoInsertMap()
        {

            Table("tab_vert_rep_linhas");

            // NHibernate reads codigo from the sequence named by the Increment constant when the
            // row is inserted.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasGrupoInsert.Increment);
            Map(x => x.codigo_linha, "codigo_linha");
            Map(x => x.codigo_grupo, "codigo_grupo");
            Map(x => x.apagado, "apagado");
        }
    }
}
