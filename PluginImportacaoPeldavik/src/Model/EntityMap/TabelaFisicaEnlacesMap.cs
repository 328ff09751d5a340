/*
 * Maps the TabelaFisicaEnlaces entity onto the linhas_enlaces table for Fluent NHibernate, so
 * sessions can load and save it as rows. All of the mapping is set up in the constructor. It names
 * the table, declares the key column and binds each other property to a column with the same name.
 */
using FluentNHibernate.Mapping;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    class TabelaFisicaEnlacesMap : ClassMap<TabelaFisicaEnlaces>
    {
        public TabelaFisicaEnlacesMap()
        {

            Table("linhas_enlaces");

            // The caller does not set this key. When the entity is inserted, NHibernate takes the
            // next value from the database sequence named by the Increment constant, so that
            // sequence must exist in the target database.
            Id(x => x.codigo, "codigo").GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaEnlaces.Increment);
            // None of the Map calls names a type, so NHibernate takes each column's type from the
            // property's type. Changing a property's type therefore changes what is read from and
            // written to its column.
            Map(x => x.codigolinha, "codigolinha");
            Map(x => x.codigogrupoentidadeini, "codigogrupoentidadeini");
            Map(x => x.codigogrupoentidadefim, "codigogrupoentidadefim");
            Map(x => x.identificador, "identificador");
            Map(x => x.descricao, "descricao");
            Map(x => x.distanciatotal, "distanciatotal");
            Map(x => x.apagado, "apagado");
            Map(x => x.terminal_saida, "terminal_saida");
            Map(x => x.vigencia_de, "vigencia_de");
            Map(x => x.vigencia_ate, "vigencia_ate");
            Map(x => x.identificador_guid, "identificador_guid");
            Map(x => x.tolerancia_cheg_adiantada, "tolerancia_cheg_adiantada");
            Map(x => x.tolerancia_cheg_atrasada, "tolerancia_cheg_atrasada");
            Map(x => x.tolerancia_saida_adiantada, "tolerancia_saida_adiantada");
            Map(x => x.tolerancia_saida_atrasada, "tolerancia_saida_atrasada");
            Map(x => x.distancia_afastamento, "distancia_afastamento");
            Map(x => x.compressao_entrada_ativa, "compressao_entrada_ativa");
            Map(x => x.compressao_entrada_inativa, "compressao_entrada_inativa");
            Map(x => x.compressao_saida, "compressao_saida");
            Map(x => x.ativo, "ativo");
        }
    }
}
