/*
 * Maps TabelaFisicaLinhasEntidades to linhas_entidades. Each row links a codigolinha to a
 * codigogrupoentidade, with a tipo, a vigencia_de and the apagado flag.
 */
using FluentNHibernate.Mapping;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    class TabelaFisicaLinhasEntidadesMap : ClassMap<TabelaFisicaLinhasEntidades>
    {
        public TabelaFisicaLinhasEntidadesMap()
        {
            Table("linhas_entidades");

            // The key comes from the database sequence named by the Increment constant when the
            // row is inserted, not from the caller.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasEntidades.Increment);
            Map(x => x.codigolinha, "codigolinha");
            Map(x => x.codigogrupoentidade, "codigogrupoentidade");
            Map(x => x.tipo, "tipo");
            Map(x => x.vigencia_de, "vigencia_de");
            Map(x => x.apagado, "apagado");
        }
    }
}
