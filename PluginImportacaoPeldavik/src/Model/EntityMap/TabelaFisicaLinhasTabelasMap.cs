/*
 * Maps the TabelaFisicaLinhasTabelas entity onto the linhas_tabelas table with FluentNHibernate,
 * and pairs each property with a column of the same name. NHibernate reads this map when the
 * session factory is built. Every load, save or query of the entity then uses these column names,
 * so renaming a property means keeping the column string as the table has it.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    public class TabelaFisicaLinhasTabelasMap : ClassMap<TabelaFisicaLinhasTabelas>
    {
        public TabelaFisicaLinhasTabelasMap()
            : base()
        {
            Table("linhas_tabelas");

            // The key is assigned, so the caller must set codigo before saving. NHibernate neither
            // generates nor changes it, and two objects with one codigo in the same session make
            // it throw.
            Id(x => x.codigo, "codigo")
                .GeneratedBy.Assigned();

            Map(x => x.codigo_empresa, "codigo_empresa");
            Map(x => x.identificador_linha, "identificador_linha");
            Map(x => x.identificador_tabela, "identificador_tabela");
            Map(x => x.identificador_jornada, "identificador_jornada");
            Map(x => x.descricao_linha, "descricao_linha");
            Map(x => x.data_execucao, "data_execucao");
            Map(x => x.data_hora_ativacao, "data_hora_ativacao");
            Map(x => x.viagens, "viagens");
            Map(x => x.tipo_veiculo, "tipo_veiculo");
            // The local and _gmt times are separate columns, and nothing here converts one into
            // the other. Whoever fills the entity must set both, and the same holds for the other
            // _gmt pairs below.
            Map(x => x.data_hora_inicio, "data_hora_inicio");
            Map(x => x.data_hora_inicio_gmt, "data_hora_inicio_gmt");
            Map(x => x.codigo_linha, "codigo_linha");
            Map(x => x.carregado, "carregado");
            Map(x => x.status_remocao, "status_remocao");
            Map(x => x.data_hora_fim_previsto, "data_hora_fim_previsto");
            Map(x => x.data_hora_fim_previsto_gmt, "data_hora_fim_previsto_gmt");
            Map(x => x.data_hora_fim_realizado, "data_hora_fim_realizado");
            Map(x => x.atualizado, "atualizado");
            Map(x => x.tipo_fim_realizado, "tipo_fim_realizado");
            Map(x => x.data_hora_insercao, "data_hora_insercao");
            Map(x => x.cancelado, "cancelado");
            Map(x => x.troca, "troca");
            Map(x => x.codigo_linha_integracao, "codigo_linha_integracao");
            Map(x => x.codigo_operacao, "codigo_operacao");
            Map(x => x.status_integracao, "status_integracao");
            Map(x => x.codigo_grupo_linha, "codigo_grupo_linha");
            Map(x => x.identificador_integra_cliente, "identificador_integra_cliente");
            Map(x => x.codigo_routes, "codigo_routes");
        }
    }
}
