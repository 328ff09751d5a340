/*
 * Maps TabelaVerticalRegistrosTabela onto tab_vert_repositorio. It uses separate valor_string,
 * valor_inteiro, valor_float and valor_datetime columns, with the control, group, parent, field
 * and table codes alongside them.
 */
using FluentNHibernate.Mapping;

using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    public class TabelaVerticalRegistrosTabelaMap : ClassMap<TabelaVerticalRegistrosTabela>
    {
        public TabelaVerticalRegistrosTabelaMap()
        {
            this.Table("tab_vert_repositorio");

            // With assigned ids NHibernate generates no codigo, so the caller must set a unique
            // one before saving a new row.
            this.Id(x => x.codigo, "codigo").GeneratedBy.Assigned();
            this.Map(x => x.codigo_controle, "codigo_controle");
            this.Map(x => x.codigo_grupo, "codigo_grupo");
            this.Map(x => x.codigo_pk_pai, "codigo_pk_pai");
            this.Map(x => x.codigo_campo, "codigo_campo");
            this.Map(x => x.codigo_tabela, "codigo_tabela");
            this.Map(x => x.valor_string, "valor_string");
            this.Map(x => x.valor_inteiro, "valor_inteiro");
            this.Map(x => x.valor_float, "valor_float");
            this.Map(x => x.valor_datetime, "valor_datetime");
            this.Map(x => x.apagado, "apagado");
        }
    }
}
