/*
 * Maps TabelaFisicaLinhasInsert to the linhas table. Besides the key, it binds company, descricao,
 * identificador, vigencia_de, ativo and apagado, along with a set of timing and tolerance columns
 * such as tempo_limite_ad and maximo_atrasado_ativa_fcv. Each property goes to the column with the
 * same name.
 */
using FluentNHibernate.Mapping;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Model.EntityMap
{
    class TabelaFisicaLinhasInsertMap : ClassMap<TabelaFisicaLinhasInsert>
    {
        public TabelaFisicaLinhasInsertMap()
        {
            Table("linhas");

            // Assigned means nothing generates this key, so codigo must be set before saving and
            // NHibernate inserts it exactly as given. No check here stops two entities from
            // carrying the same codigo.
            Id(x => x.codigo, "codigo").GeneratedBy.Assigned();
            Map(x => x.codigoempresa, "codigoempresa");
            Map(x => x.descricao, "descricao");
            Map(x => x.identificador, "identificador");
            Map(x => x.apagado, "apagado");
            Map(x => x.tipocomboio, "tipocomboio");
            Map(x => x.maximo_adiantado_inicia_fcv, "maximo_adiantado_inicia_fcv");
            Map(x => x.codigo_linha_origem, "codigo_linha_origem");
            Map(x => x.vigencia_de, "vigencia_de");
            Map(x => x.ativo, "ativo");
            Map(x => x.tempo_inicia_fcv_segundo_rt, "tempo_inicia_fcv_segundo_rt");
            Map(x => x.tempo_limite_ad, "tempo_limite_ad");
            Map(x => x.tempo_limite_at, "tempo_limite_at");
            Map(x => x.maximo_atrasado_ativa_fcv, "maximo_atrasado_ativa_fcv");
            Map(x => x.tempo_set_rg_seguinte_hist, "tempo_set_rg_seguinte_hist");
            Map(x => x.alarme_adiant_primeiro_rt, "alarme_adiant_primeiro_rt");
        }
    }
}
