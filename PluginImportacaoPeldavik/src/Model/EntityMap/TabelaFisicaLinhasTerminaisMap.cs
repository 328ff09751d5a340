/*
 * Maps TabelaFisicaLinhasTerminais onto linhas_terminais, one property per column of the same
 * name, with the key drawn from a database sequence. codigo_linhas_tabelas and the other codigo_*
 * and identificador_* values are plain columns, not associations. NHibernate therefore loads no
 * related row and checks nothing about them. Keeping them consistent with the rows they name is
 * left to the code that fills them.
 */
namespace PluginImportacaoPeldavik.Model.EntityMap
{
    using PluginImportacaoPeldavik.Model.Entity;

    using FluentNHibernate.Mapping;

    using NHibernate.Dialect;

    class TabelaFisicaLinhasTerminaisMap : ClassMap<TabelaFisicaLinhasTerminais>
    {
        public TabelaFisicaLinhasTerminaisMap()
            : base()
        {
            Table("linhas_terminais");

            // The key comes from the database sequence named by Sql_Fb_Pg_PluginPeldavik, so
            // codigo is filled on save and any value set beforehand is ignored.
            Id(x => x.codigo, "codigo")
                .GeneratedBy.Sequence(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasTerminais.Increment);

            // This is held as a raw value. Deleting or changing the row it names is not cascaded
            // from here, and the map puts no rule on what it holds.
            Map(x => x.codigo_linhas_tabelas, "codigo_linhas_tabelas");
            Map(x => x.descricao_terminal, "descricao_terminal");
            Map(x => x.terminal_vigente, "terminal_vigente");
            Map(x => x.identificador_terminal, "identificador_terminal");
            Map(x => x.identificador_proximo_terminal, "identificador_proximo_terminal");
            Map(x => x.codigo_grupo_entidade, "codigo_grupo_entidade");
            // Planned and performed times, local and _gmt, are independent columns. Nothing in the
            // map derives one from another, so each must be written explicitly.
            Map(x => x.hora_prevista_chegada, "hora_prevista_chegada");
            Map(x => x.hora_prevista_saida, "hora_prevista_saida");
            Map(x => x.hora_prevista_chegada_gmt, "hora_prevista_chegada_gmt");
            Map(x => x.hora_prevista_saida_gmt, "hora_prevista_saida_gmt");
            Map(x => x.hora_realizada_chegada, "hora_realizada_chegada");
            Map(x => x.hora_realizada_saida, "hora_realizada_saida");
            Map(x => x.identificador_itinerario, "identificador_itinerario");
            Map(x => x.chegada_anulada, "chegada_anulada");
            Map(x => x.saida_anulada, "saida_anulada");
            Map(x => x.linha_tabela_origem, "linha_tabela_origem");
            Map(x => x.codigo_linha, "codigo_linha");
            Map(x => x.codigo_linha_integracao, "codigo_linha_integracao");
            Map(x => x.codigo_operacao, "codigo_operacao");
            Map(x => x.identificador_linha, "identificador_linha");
            Map(x => x.terminal_avulso, "terminal_avulso");
            Map(x => x.descricao_linha, "descricao_linha");
            Map(x => x.codigo_grupo_linha, "codigo_grupo_linha");
            Map(x => x.sentido, "sentido");
            Map(x => x.garagem, "garagem");
            Map(x => x.identificador_motorista, "identificador_motorista");
            Map(x => x.identificador_motorista_entrada, "identificador_motorista_entrada");
            Map(x => x.identificador_motorista_saida, "identificador_motorista_saida");
            // distancia_enlace is stored as given. Its type comes from the entity property, not
            // from this map.
            Map(x => x.distancia_enlace, "distancia_enlace");
        }
    }
}
