/*
 * Builds SQL text and key-generator names for an importer that can run on either Firebird or
 * PostgreSQL. Each nested static class groups what one table or lookup needs: an Increment
 * property naming the Firebird generator or PostgreSQL sequence for new keys, and/or an Sql
 * property returning a query with colon-prefixed named parameters. Every getter reads
 * CommonConfig.bd.isFirebird when it is called and builds a fresh string, so that flag must be set
 * before any property is read, and a change to it takes effect on the next read. Where the
 * dialects differ, a getter either picks between two texts or rewrites one; the rest return one
 * text for both engines.
 */
using System.Linq;
using Importador.Common;

namespace PluginImportacaoPeldavik.Model {
    public static class Sql_Fb_Pg_PluginPeldavik {

        /// <summary>
        /// The enum values are the integers stored in formas.tipo, so the explicit numbers must not
        /// change, while adding a member needs a new unused number.
        /// </summary>
        public static class Forma {

            /// <summary>
            /// formas.tipo: a polygon, a route (polyline) or a circle around the centre.
            /// </summary>
            public enum TFormas { Regiao = 1, Rota = 2, Raio = 3 }
        }

        /// <summary>
        /// Reads tab_vert_repositorio, where each row carries one field (codigo_campo) of a record
        /// group (codigo_grupo) of a vertical table (codigo_tabela), with its value in one of the
        /// typed valor_* columns; other queries below pair fields of one record by joining on
        /// codigo_grupo and codigo_campo.
        /// </summary>
        public static class TabelaVerticalRegistrosTabela {

            /// <summary>
            /// Firebird names its key counters generators and PostgreSQL names them sequences; each
            /// name must match a database object exactly, and the PostgreSQL names do not all
            /// follow one pattern, so every pair is spelled out in full rather than derived from
            /// the table name.
            /// </summary>
            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_TAB_VERT_REPOSITORIO" : "SEQ_TAB_VERT_REPOSITORIO_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Returns every row of one vertical table whose apagado flag is 'F'. Ordering
                    // by codigo_grupo and then codigo keeps all fields of a record next to each
                    // other in codigo order, so a reader can treat a change of codigo_grupo as the
                    // end of one record.
                    string sql = @"
                    select
                            tvr.codigo,
                            tvr.codigo_controle,
                            tvr.codigo_grupo,
                            tvr.codigo_pk_pai,
                            tvr.codigo_campo,
                            tvr.codigo_tabela,
                            tvr.valor_string,
                            tvr.valor_inteiro,
                            tvr.valor_float,
                            tvr.valor_datetime,
                            tvr.apagado
                     from tab_vert_repositorio tvr
                    where tvr.codigo_tabela= :codigo_tabela
                      and tvr.apagado = 'F'
                    order by tvr.codigo_grupo, tvr.codigo            
                    ";

                    // The text is built on each read, so the same string comes back for both
                    // engines; :codigo_tabela is the only parameter to bind.
                    return sql;
                }
            }

        }

        /// <summary>
        /// Gives the column set of the linhas table, including the timing columns whose
        /// company-level defaults appear in the TabelaFisicaEmpresa query.
        /// </summary>
        public static class TabelaFisicaLinhasInsert {

            /// <summary>
            /// Key source for new linhas rows, chosen per engine on each read.
            /// </summary>
            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS" : "SEQ_LINHAS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // The condition 0 = 1 is false for every row, so this query returns an empty
                    // result that still carries the listed columns of linhas; it yields the
                    // table's shape without reading any data. The same empty-result pattern is
                    // used by several classes below.
                    string sql = @"
                    select
	                    lin.codigo,
	                    lin.codigoempresa,
	                    lin.descricao,
	                    lin.identificador,
	                    lin.apagado,
	                    lin.tipocomboio,
	                    lin.maximo_adiantado_inicia_fcv,
	                    lin.codigo_linha_origem,
	                    lin.vigencia_de,
	                    lin.ativo,
	                    lin.tempo_inicia_fcv_segundo_rt,
	                    lin.tempo_limite_ad,
	                    lin.tempo_limite_at,
	                    lin.maximo_atrasado_ativa_fcv,
	                    lin.tempo_set_rg_seguinte_hist,
	                    lin.alarme_adiant_primeiro_rt
                    from
	                    linhas lin
                    where
	                    0 = 1
                    ";

                    return sql;
                }
            }

        }

        /// <summary>
        /// Covers tab_vert_rep_linhas, which ties a linhas row (codigo_linha) to a vertical
        /// repository row (codigo_grupo), as the joins in the LinhasGrupo and Enlaces queries show.
        /// </summary>
        public static class TabelaFisicaLinhasGrupoInsert {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_TAB_VERT_REP_LINHAS" : "SEQ_TAB_VERT_REP_LINHAS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Empty-result query giving only the four columns of tab_vert_rep_linhas, by
                    // the same 0=1 rule as the linhas query.
                    string sql = @"
                    select codigo, codigo_linha, codigo_grupo, apagado
                      from tab_vert_rep_linhas
                     where 0=1
                    ";

                    return sql;
                }
            }

        }

        /// <summary>
        /// Covers linhas_itinerarios, keyed by codigolinha to a line and carrying a vigencia_de
        /// date.
        /// </summary>
        public static class TabelaFisicaLinhasItinerarios {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_ITINERARIOS" : "SEQ_LINHAS_ITINERARIOS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Empty-result query that returns only the column set of linhas_itinerarios.
                    string sql = @"
                    select codigo, codigolinha, apagado, vigencia_de
                      from linhas_itinerarios
                     where 0=1
                    ";

                    return sql;
                }
            }

        }

        /// <summary>
        /// Only a key source is provided here. The Firebird name uses the plural LINHAS_TABELAS
        /// stem while the PostgreSQL name uses LINHA_TABELA, so neither name can be built from the
        /// other.
        /// </summary>
        public static class TabelaFisicaLinhasTabelasJornadas {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_TABELAS_JORNADAS" : "SEQ_LINHA_TABELA_JORNADA_CODIGO";                    
                }
            }

        }

        /// <summary>
        /// Unlike most PostgreSQL names in this class set, SEQ_LINHAS_JORNADAS_ENLACE has no
        /// _CODIGO suffix; it must still match the sequence as created.
        /// </summary>
        public static class TabelaFisicaLinhasJornadasEnlace {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_JORNADAS_ENLACE" : "SEQ_LINHAS_JORNADAS_ENLACE";
                }
            }

        }

        /// <summary>
        /// Covers linhas_it_coordenadas, the ordered points (sequencia) of one itinerary, joined
        /// through codigoitinerario.
        /// </summary>
        public static class TabelaFisicaLinhasItinerariosCoordenadas {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_IT_COORDENADAS" : "SEQ_LINHAS_IT_COORDENADAS_CODIGO";
                }
            }

            public static string Sql{
                get{
                    // Empty-result query that yields the coordinate table's columns, including
                    // sequencia.
                    string sql = @"
                    select codigo, codigoitinerario, latitude, longitude, sequencia
                      from linhas_it_coordenadas
                     where 0 = 1
                    ";
                    return sql;
                }
            }

        }

        /// <summary>
        /// Finds which integration control a table's import belongs to, with its lote number.
        /// </summary>
        public static class TabelaFisicaLotes {

            public static string Sql {
                get {
                    string sql = string.Empty;

                    // Returns the newest integration control at or below :codigo_lote that has an
                    // integracao_tabelas row for :codigo_tabela, reporting a null lote as 0.
                    // Example: with controls 5, 8 and 12 linked to the table and :codigo_lote 10,
                    // the descending order puts 8 first and only that row comes back. With no such
                    // control, no row is returned.
                    if (CommonConfig.bd.isFirebird) {
                        sql = @"
                        select first 1
                            ic.codigo,
                            coalesce(ic.lote, 0) as lote
                        from
                            integracao_controle ic
                            inner join integracao_tabelas it on it.codigo_controle = ic.codigo
                        where
                            ic.codigo <= :codigo_lote
                            and it.codigo_tabela = :codigo_tabela
                        order by
                            ic.codigo desc
                        ";
                    } else {
                        // PostgreSQL has no first 1, so the same single row is taken with limit 1
                        // after the ORDER BY; the two texts must keep the same filters and order
                        // to return the same control.
                        sql = @"
                        select 
                            ic.codigo,
                            coalesce(ic.lote, 0) as lote
                        from
                            integracao_controle ic
                            inner join integracao_tabelas it on it.codigo_controle = ic.codigo
                        where
                            ic.codigo <= :codigo_lote
                            and it.codigo_tabela = :codigo_tabela
                        order by
                            ic.codigo desc
                        limit 1   
                        ";
                    }

                    return sql;
                }
            }

        }

        /// <summary>
        /// Covers veiculos_op_real_reproc, whose rows point at a veiculos_operacao_realizada record
        /// through codigo_veiculos_op_real and carry a processado flag.
        /// </summary>
        public static class TabelaFisicaOperacoesRealizadasReprocessar {
            
            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_VEICULOS_OP_REAL_REPROC" : "SEQ_VEICULOS_OP_REAL_REPROC_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Empty-result query that returns only the three columns of
                    // veiculos_op_real_reproc.
                    string sql = @"
                    select
                       codigo, codigo_veiculos_op_real, processado
                    from
                       veiculos_op_real_reproc
                    where
                       0 = 1
                    ";

                    return sql;
                }
            }
        }

        /// <summary>
        /// Covers veiculos_alarmes_inf_din, the information rows of one alarm, which the
        /// TabelaFisicaVeiculosAlarmes query also reads by position.
        /// </summary>
        public static class TabelaFisicaVeiculosAlarmes_Inf_Din {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_VEICULOS_ALARMES_INF_DIN" : "SEQ_VEICULOS_ALARMES_INF_DIN_CODIGO";
                }
            }
            public static string Sql {
                get {
                    // Returns every column, through vaid.*, of all information rows of one alarm,
                    // so the result's columns follow the table definition rather than a fixed
                    // list; there is no apagado filter and no ORDER BY, so rows come back in no
                    // defined order.
                    string sql = @"
                    select vaid.*
                      from veiculos_alarmes_inf_din vaid
                     where vaid.codigo_veiculos_alarmes = :codigo_veiculos_alarmes
                    ";
                    return sql;
                }
            }

        }

        /// <summary>
        /// Finds the terminal stops that a vehicle has on a company's line tables for one execution
        /// date within a time window.
        /// </summary>
        public static class TabelaFisicaLinhasAtuaisTerminais {

            public static string Sql {
                get {
                    // Joins each line table to its terminals and its vehicle rows, keeps only the
                    // vehicle :identificador_veiculo on :data_execucao, and keeps a stop when its
                    // expected arrival or expected departure lies in the window; between includes
                    // both ends. Example with window 08:00 to 09:00: arrival 07:50 with departure
                    // 08:05 is kept, an arrival of exactly 09:00 is kept, and arrival 09:10 with
                    // departure 09:20 is dropped. Line-table columns repeat once per matching
                    // terminal.
                    string sql = @"
                    select
                        ltab.codigo,
                        ltab.data_execucao,
                        ltab.data_hora_inicio,
                        ltab.data_hora_fim_previsto,
                        lter.codigo as codigo_registro_terminal,
                        lter.hora_prevista_chegada,
                        lter.hora_prevista_saida,
                        lter.hora_realizada_chegada,
                        lter.hora_realizada_saida,
                        lvei.codigo_veiculo,
                        lvei.identificador_veiculo
                    from
                        linhas_tabelas ltab
                        inner join linhas_terminais lter on lter.codigo_linhas_tabelas = ltab.codigo
                        inner join linhas_tabelas_veiculos lvei on lvei.codigo_linha_tabela = ltab.codigo
                    where
                        ltab.codigo_empresa = :codigo_empresa
                        and lvei.identificador_veiculo = :identificador_veiculo
                        and ltab.data_execucao = :data_execucao
                        and (
                            lter.hora_prevista_chegada between :data_hora_inicio and :data_hora_termino
                            or lter.hora_prevista_saida between :data_hora_inicio and :data_hora_termino
                        )
                    ";
                    return sql;
                }
            }

        }

        /// <summary>
        /// Lists the open alarms of one line, adding two information values taken by position from
        /// veiculos_alarmes_inf_din.
        /// </summary>
        public static class TabelaFisicaVeiculosAlarmes {

            /// <summary>
            /// Key source for new veiculos_alarmes rows.
            /// </summary>
            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_VEICULOS_ALARMES" : "SEQ_VEICULOS_ALARMES_CODIGO";
                }
            }

            public static string Sql {
                get {
                    string sql = string.Empty;

                    // Skips alarms with status 'D'. For each alarm the information rows are
                    // ordered by codigo; info1 is the second row and info2 the third, because skip
                    // 1 and skip 2 pass over the first row, and over the first and second. An
                    // alarm with fewer rows gets null for what is missing: two information rows
                    // give info1 a value and info2 null. Sorting by codigo_veiculos_alarmes first
                    // changes nothing, as the subquery already fixes that column.
                    if (CommonConfig.bd.isFirebird) {
                        sql = @"
                        select va.codigo,
                                va.datahora_alarme,
                                va.regra_origem,
                                va.codigolinha,
                                va.codigoregistroterminal,
                                va.status,
                                va.codigoregistroterminal_ocorrenc,
                                ( select first 1 skip 1 vaid.informacao from veiculos_alarmes_inf_din vaid 
                                where vaid.codigo_veiculos_alarmes = va.codigo order by vaid.codigo_veiculos_alarmes, vaid.codigo ) as info1,
                                ( select first 1 skip 2 vaid.informacao from veiculos_alarmes_inf_din vaid 
                                where vaid.codigo_veiculos_alarmes = va.codigo order by vaid.codigo_veiculos_alarmes, vaid.codigo ) as info2
                            from veiculos_alarmes va
                            where va.codigolinha = :codigolinha
                            and va.status <> 'D'
                        ";
                    } else {
                        // PostgreSQL form of the same query: limit 1 offset 1 and limit 1 offset 2
                        // take the place of first 1 skip 1 and first 1 skip 2, so both engines
                        // pick the same information rows for info1 and info2.
                        sql = @"
                        select va.codigo,
                               va.datahora_alarme,
                               va.regra_origem,
                               va.codigolinha,
                               va.codigoregistroterminal,
                               va.status,
                               va.codigoregistroterminal_ocorrenc,
                               ( select vaid.informacao from veiculos_alarmes_inf_din vaid
                                    where vaid.codigo_veiculos_alarmes = va.codigo order by vaid.codigo_veiculos_alarmes, 
                                    vaid.codigo limit 1 offset 1 ) as info1,
                               ( select vaid.informacao from veiculos_alarmes_inf_din vaid
                                    where vaid.codigo_veiculos_alarmes = va.codigo order by vaid.codigo_veiculos_alarmes, 
                                    vaid.codigo limit 1 offset 2) as info2
                          from veiculos_alarmes va
                         where va.codigolinha = :codigolinha
                           and va.status <> 'D'
                        ";
                    }

                    return sql;
                }
            }

        }

        /// <summary>
        /// Reads the realized operations of one vehicle that overlap a time window.
        /// </summary>
        public static class TabelaFisicaOperacaoRealizada {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_VEICULOS_OPERACAO_REALIZADA" : "SEQ_VEICULOS_OPERACAO_REALIZADA_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Returns a vehicle's records with apagado 'F' that touch the window :inicio
                    // to :fim. The first branch takes records that start inside the window and end
                    // inside it or are still open. The second takes records that span either edge
                    // of the window, or open records that started before an edge. Example with
                    // 10:00 to 12:00: 10:30 to 11:30 and 10:30 to open match the first branch;
                    // 09:00 to 11:00 and 10:30 to 13:00 match the second; 08:00 to 09:00 and 12:30
                    // to open match neither. union distinct keeps a single copy of any record that
                    // both branches return.
                    string sql = @"
                    select
                        vor.codigo,
                        vor.codigo_veiculo,
                        vor.codigo_operacao,
                        vor.data_hora_ini,
                        vor.data_hora_fim,
                        vor.data_hora_ultima_atualizacao,
                        vor.codigo_linha_tabela,
                        vor.codigo_origem,
                        vor.apagado
                    from
                        veiculos_operacao_realizada vor
                    where
                        vor.codigo_veiculo = :codigo_veiculo
                        and vor.data_hora_ini between :inicio and :fim
                        and (
                            vor.data_hora_fim between :inicio and :fim
                            or vor.data_hora_fim is null
                        )
                        and vor.apagado = 'F'
                    union distinct
                    select
                        vor.codigo,
                        vor.codigo_veiculo,
                        vor.codigo_operacao,
                        vor.data_hora_ini,
                        vor.data_hora_fim,
                        vor.data_hora_ultima_atualizacao,
                        vor.codigo_linha_tabela,
                        vor.codigo_origem,
                        vor.apagado
                    from
                        veiculos_operacao_realizada vor
                    where
                        vor.codigo_veiculo = :codigo_veiculo
                        and (
                            :inicio between vor.data_hora_ini and vor.data_hora_fim
                            or :fim between vor.data_hora_ini and vor.data_hora_fim
                            or (
                                :inicio > vor.data_hora_ini and vor.data_hora_fim is null
                            )
                            or (
                                :fim > vor.data_hora_ini and vor.data_hora_fim is null
                            )
                        )
                        and vor.apagado = 'F'
                    ";

                    return sql;
                }
            }

        }

        /// <summary>
        /// Gives the planned start and end times of one line table, identified by company, line,
        /// table, journey and execution date, in two variants.
        /// </summary>
        public static class TabelaFisicaHorariosLinha {

            public static string SqlNoGmt {
                get {
                    // Aggregates with no GROUP BY always return exactly one row: the earliest and
                    // latest hora_prevista_chegada among all terminals of the matching line
                    // tables, or two nulls when nothing matches.
                    string sql = @"
                    select
                        min(lte.hora_prevista_chegada) as inicio,
                        max(lte.hora_prevista_chegada) as termino
                    from
                        linhas_tabelas lta
                        inner join linhas_terminais lte on lte.codigo_linhas_tabelas = lta.codigo
                    where
                        lta.codigo_empresa = :codigo_empresa
                        and lta.identificador_linha = :identificador_linha
                        and lta.identificador_tabela = :identificador_tabela
                        and lta.identificador_jornada = :identificador_jornada
                        and lta.data_execucao = :data_execucao
                    ";
                    return sql;
                }

            }

            /// <summary>
            /// Orders the terminals by their _gmt times but returns the non-GMT
            /// hora_prevista_chegada, so inicio and termino follow GMT order even where the non-GMT
            /// values would sort differently.
            /// </summary>
            public static string SqlGmt {
                get {
                    // Each CTE keeps one terminal row, the first by hora_prevista_chegada_gmt
                    // ascending and the first descending, and the final comma join pairs them,
                    // also returning the last row's GMT value. If no terminal matches, both CTEs
                    // are empty and the result has no row at all, unlike SqlNoGmt. The PostgreSQL
                    // rewrite below replaces exact substrings, including the upper-case FIRST 1
                    // and the single space before each closing parenthesis, so any change to that
                    // spacing or case would leave the Firebird syntax in the PostgreSQL text.
                    string sql = @"

with primeiro as (
select FIRST 1 lte.hora_prevista_chegada as inicio
from
    linhas_tabelas lta
    inner join linhas_terminais lte on lte.codigo_linhas_tabelas = lta.codigo
where
    lta.codigo_empresa = :codigo_empresa
    and lta.identificador_linha = :identificador_linha
    and lta.identificador_tabela = :identificador_tabela
    and lta.identificador_jornada = :identificador_jornada
    and lta.data_execucao = :data_execucao
ORDER BY LTe.hora_prevista_chegada_gmt ),
 ultimo as (
select FIRST 1 lte.hora_prevista_chegada as termino, lte.hora_prevista_chegada_gmt
from
    linhas_tabelas lta
    inner join linhas_terminais lte on lte.codigo_linhas_tabelas = lta.codigo
where
    lta.codigo_empresa = :codigo_empresa
    and lta.identificador_linha = :identificador_linha
    and lta.identificador_tabela = :identificador_tabela
    and lta.identificador_jornada = :identificador_jornada
    and lta.data_execucao = :data_execucao
ORDER BY LTe.hora_prevista_chegada_gmt desc )

select primeiro.inicio, ultimo.termino, ultimo.hora_prevista_chegada_gmt
 from primeiro, ultimo

                    ";

                    // PostgreSQL has no FIRST 1: each CTE takes limit 1 after its ORDER BY.
                    if (!CommonConfig.bd.isFirebird)
                        sql = sql.Replace("select FIRST 1 ", "select ")
                                 .Replace("hora_prevista_chegada_gmt )", "hora_prevista_chegada_gmt limit 1 )")
                                 .Replace("hora_prevista_chegada_gmt desc )", "hora_prevista_chegada_gmt desc limit 1 )");

                    // Returns the text after the optional rewrite; on Firebird it is the literal
                    // above unchanged.
                    return sql;
                }
            }

        }

        /// <summary>
        /// Looks up a single vehicle by company and identifier.
        /// </summary>
        public static class TabelaFisicaVeiculoIdentificador {

            public static string Sql {
                get {
                    // Returns the codigo, identificador, descricao and placa of vehicles of
                    // :codigo_empresa with that identifier and apagado 'F'; no match gives no row.
                    string sql = @"
                    select
                        v.codigo,
                        v.identificador,
                        v.descricao,
                        v.placa
                    from
                        veiculos v
                    where
                        v.codigoempresa = :codigo_empresa
                        and v.identificador = :identificador
                        and v.apagado = 'F'
                    ";

                    return sql;
                }
            }

        }

        /// <summary>
        /// Finds the integration controls whose vertical-table rows carry a given execution date.
        /// </summary>
        public static class TabelaVerticalLotesTroca {

            public static string Sql {
                get {
                    // Returns each control once, thanks to distinct, when it wrote a row of
                    // :codigo_tabela whose field :codigo_campo holds :data_execucao in
                    // valor_datetime; the equality needs the stored value to match exactly, time
                    // part included. This query has no apagado filter on tab_vert_repositorio.
                    string sql = @"
                    select distinct
                        ic.codigo
                    from
                        integracao_controle ic
                        inner join tab_vert_repositorio tvr on tvr.codigo_controle = ic.codigo
                    where
                        tvr.codigo_tabela = :codigo_tabela
                        and tvr.codigo_campo = :codigo_campo
                        and tvr.valor_datetime = :data_execucao
                    ";
                    return sql;
                }
            }

        }

        /// <summary>
        /// Physical-table form of the lookup above, reading trocaveiculoimp__3 directly.
        /// </summary>
        public static class TabelaFisicaLotesTroca {

            public static string Sql {
                get {
                    // Returns the distinct codigo_controle values of trocaveiculoimp__3 rows whose
                    // dataexecucao__c equals :data_execucao, limited to controls of
                    // :codigo_empresa through integracao_controle.
                    string sql = @"
                    select distinct
                       tvi.codigo_controle
                    from
                       trocaveiculoimp__3 tvi
                       inner join integracao_controle ic on ic.codigo = tvi.codigo_controle
                    where
                       ic.codigo_empresa = :codigo_empresa
                       and tvi.dataexecucao__c = :data_execucao
                       and tvi.codigo_controle is not null
                    ";
                    return sql;
                }
            }

        }

        /// <summary>
        /// Driver rows of one line table.
        /// </summary>
        public static class TabelaFisicaLinhasMotorista {

            /// <summary>
            /// Key source for new linhas_motorista rows.
            /// </summary>
            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_MOTORISTA" : "SEQ_LINHAS_MOTORISTA_CODIGO";
                }
            }
            public static string Sql {
                get {
                    // Returns the drivers of one line table, found by codigo_linhas_tabelas, with
                    // expected entry and exit; there is no ORDER BY, so rows arrive in no defined
                    // order.
                    string sql = @"
                    select
                    lim.codigo,
                    lim.codigo_linhas_tabelas,
                    lim.identificador_motorista,
                    lim.entrada_prevista,
                    lim.descricao_motorista,
                    lim.saida_prevista
                    from
                    linhas_motorista lim
                    where
                    lim.codigo_linhas_tabelas = :codigo_linhas_tabelas          
                    ";

                    return sql;
                }

            }

        }

        /// <summary>
        /// Collector rows of one line table, built in the same shape as the driver query.
        /// </summary>
        public static class TabelaFisicaLinhasCobradores {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_COBRADORES" : "SEQ_LINHAS_COBRADORES_CODIGO";
                }
            }
            public static string Sql {
                get {
                    // Same columns and filter as the driver query against linhas_cobradores,
                    // binding :codigo_linhas_tabelas.
                    string sql = @"
                    select
                    lic.codigo,
                    lic.codigo_linhas_tabelas,
                    lic.identificador_cobrador,
                    lic.entrada_prevista,
                    lic.descricao_cobrador,
                    lic.saida_prevista
                    from
                    linhas_cobradores lic
                    where
                    lic.codigo_linhas_tabelas = :codigo_linhas_tabelas          
                    ";

                    return sql;
                }

            }

        }

        /// <summary>
        /// Vehicle rows of one line table.
        /// </summary>
        public static class TabelaFisicaLinhasVeiculos {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_TABELAS_VEICULOS" : "SEQ_LINHAS_TABELAS_VEICULOS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // The parameter here is :codigo_linha_tabela, singular, while the driver,
                    // collector and terminal queries bind :codigo_linhas_tabelas, so the caller
                    // must use the name each text declares.
                    string sql = @"
                    select
	                    ltv.codigo,
	                    ltv.codigo_veiculo,
	                    ltv.identificador_veiculo,
	                    ltv.codigo_linha_tabela
                    from
	                    linhas_tabelas_veiculos ltv
                    where
	                    ltv.codigo_linha_tabela = :codigo_linha_tabela
                    ";

                    return sql;
                }
            }

        }

        /// <summary>
        /// Terminal stops of one line table.
        /// </summary>
        public static class TabelaFisicaLinhasTerminais {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_TERMINAIS" : "SEQ_LINHAS_TERMINAIS_CODIGO";
                }
            }
            public static string Sql {
                get {
                    // Returns every terminal row of one line table with the listed columns,
                    // including each expected time in both its plain and _gmt form; there is no
                    // apagado filter and no ORDER BY.
                    string sql = @"
                    select
                        lit.codigo,
                        lit.codigo_linhas_tabelas,
                        lit.descricao_terminal,
                        lit.terminal_vigente,
                        lit.identificador_terminal,
                        lit.identificador_proximo_terminal,
                        lit.codigo_grupo_entidade,
                        lit.hora_prevista_chegada,
                        lit.hora_prevista_saida,
                        lit.hora_realizada_chegada,
                        lit.hora_realizada_saida,
                        lit.identificador_itinerario,
                        lit.chegada_anulada,
                        lit.saida_anulada,
                        lit.linha_tabela_origem,
                        lit.codigo_linha,
                        lit.codigo_linha_integracao,
                        lit.codigo_operacao,
                        lit.identificador_linha,
                        lit.terminal_avulso,
                        lit.descricao_linha,
                        lit.codigo_grupo_linha,
                        lit.sentido,
                        lit.garagem,
                        lit.identificador_motorista,
                        lit.identificador_motorista_entrada,
                        lit.identificador_motorista_saida,
                        lit.distancia_enlace,
                        lit.hora_prevista_chegada_gmt,
                        lit.hora_prevista_saida_gmt
                    from
                        linhas_terminais lit
                    where
                        lit.codigo_linhas_tabelas = :codigo_linhas_tabelas
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Line tables for one company, line, table, journey and execution date.
        /// </summary>
        public static class TabelaFisicaLinhasTabelas {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_TABELAS" : "SEQ_LINHAS_TABELAS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Matches linhas_tabelas by the five-part key of company, line, table and
                    // journey identifiers and execution date, with no cancelado filter, so
                    // cancelled rows are returned too; the validation query below keeps only
                    // cancelado 'F'. Ordering by codigo puts the lowest key first when more than
                    // one row matches.
                    string sql = @"
                    select
	                    lit.codigo,
	                    lit.codigo_empresa,
	                    lit.identificador_linha,
	                    lit.identificador_tabela,
	                    lit.identificador_jornada,
	                    lit.descricao_linha,
	                    lit.data_execucao,
	                    lit.data_hora_ativacao,
	                    lit.viagens,
	                    lit.tipo_veiculo,
	                    lit.data_hora_inicio,
                        lit.data_hora_inicio_gmt,
	                    lit.codigo_linha,
	                    lit.carregado,
	                    lit.status_remocao,
	                    lit.data_hora_fim_previsto,
                        lit.data_hora_fim_previsto_gmt,
	                    lit.data_hora_fim_realizado,
	                    lit.atualizado,
	                    lit.tipo_fim_realizado,
	                    lit.data_hora_insercao,
	                    lit.cancelado,
	                    lit.troca,
	                    lit.codigo_linha_integracao,
	                    lit.codigo_operacao,
	                    lit.status_integracao,
	                    lit.codigo_grupo_linha,
                        lit.identificador_integra_cliente,
                        lit.codigo_routes
                    from
	                    linhas_tabelas lit
                    where
                            lit.codigo_empresa = :codigo_empresa
	                    and lit.identificador_linha = :identificador_linha
	                    and lit.identificador_tabela = :identificador_tabela
	                    and lit.identificador_jornada = :identificador_jornada
	                    and lit.data_execucao = :data_execucao
                    order by
	                    lit.codigo
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Checks whether a live line table exists for the five-part key.
        /// </summary>
        public static class TabelaFisicaValidarLinhaTabela {

            public static string Sql {
                get {
                    // Returns the codigo of each line table under the key with cancelado 'F'; an
                    // empty result means none exists, and more than one row means the key occurs
                    // more than once.
                    string sql = @"
                    select
                        codigo
                    from
                        linhas_tabelas
                    where
                        codigo_empresa = :codigo_empresa
                        and identificador_linha = :identificador_linha
                        and identificador_tabela = :identificador_tabela
                        and identificador_jornada = :identificador_jornada
                        and data_execucao = :data_execucao
                        and cancelado = 'F'
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Rebuilds line, table and journey identifiers from parent links inside the vertical
        /// repository.
        /// </summary>
        public static class TabelaVerticalJornadas {

            public static string Sql {
                get {
                    // Walks up two levels from each journey row. tvr_jor_pai is a live row whose
                    // codigo_grupo equals the journey row's own codigo and whose codigo_pk_pai is
                    // set; that parent key gives the table row tvr_tab, and the same step from
                    // tvr_tab reaches the line row tvr_lin. Each result holds the journey's
                    // codigo_grupo and the valor_string of the line, table and journey rows. Inner
                    // joins drop a journey whose chain breaks at any level or meets a row with
                    // apagado other than 'F'; where 1=1 only lets every real filter begin with
                    // and.
                    string sql = @"
                    select
                          tvr_jor.codigo_grupo,
                          tvr_lin.valor_string as identificador_linha,
                          tvr_tab.valor_string as identificador_tabela,
                          tvr_jor.valor_string as identificador_jornada
                    from
                          tab_vert_repositorio tvr_jor
                          inner join tab_vert_repositorio tvr_jor_pai on tvr_jor_pai.codigo_grupo = tvr_jor.codigo and tvr_jor_pai.codigo_pk_pai is not null and tvr_jor_pai.apagado = 'F'
                          inner join tab_vert_repositorio tvr_tab on tvr_tab.codigo = tvr_jor_pai.codigo_pk_pai
                          inner join tab_vert_repositorio tvr_tab_pai on tvr_tab_pai.codigo_grupo = tvr_tab.codigo and tvr_tab_pai.codigo_pk_pai is not null and tvr_tab_pai.apagado = 'F'
                          inner join tab_vert_repositorio tvr_lin on tvr_lin.codigo = tvr_tab_pai.codigo_pk_pai
                    where 1=1
                         and tvr_jor.codigo_tabela = :codigo_tabela
                         and tvr_jor.apagado = 'F'
                         and tvr_tab.apagado = 'F'
                         and tvr_lin.apagado = 'F'
                    ";
                    return sql;
                }
            }

        }

        /// <summary>
        /// Operations linked to lines through the binding tables, reporting the line's own
        /// repository group.
        /// </summary>
        public static class TabelaVinculacaoOperacaoLinhas_PorLinhas {

            public static string Sql {
                get {
                    // Follows vinculacoes_agrupamentos of :codigo_vinculacao to their
                    // vinculacoes_registros with no data_desvinculacao, then to the parent
                    // operation of :codigoempresa and to the line field :codigo_campo in the
                    // linked child group. Every joined table must have apagado 'F'. Each result
                    // pairs the operation code and description with the group and valor_string of
                    // that line field.
                    string sql = @"
                    select
                        vir.codigo_registro_pai as codigo_operacao,
                        tvr_linha.codigo_grupo as codigo_grupo_linha,
                        tvr_linha.valor_string as codigo_linha,
                        ope.descricao as descricao_operacao
                    from
                        vinculacoes_agrupamentos via
                        inner join vinculacoes_registros vir on vir.codigo_vinculacao_agrupamento = via.codigo
                        inner join operacoes ope on ope.codigo = vir.codigo_registro_pai
                        inner join tab_vert_repositorio tvr_linha on tvr_linha.codigo_grupo = vir.codigo_grupo_filho and tvr_linha.codigo_campo = :codigo_campo
                    where
                        via.codigo_vinculacao_tabela = :codigo_vinculacao
                        and vir.data_desvinculacao is null
                        and via.apagado = 'F'
                        and vir.apagado = 'F'
                        and ope.apagado = 'F'
                        and tvr_linha.apagado = 'F'
                        and ope.codigoempresa = :codigoempresa
                    ";
                    return sql;
                }
            }
        }

        /// <summary>
        /// Same links as the previous query, but reporting the most specific repository group found
        /// below the line.
        /// </summary>
        public static class TabelaVinculacaoOperacaoLinhas {

            public static string Sql {
                get {
                    // Two left joins descend from the line row to live rows whose codigo_pk_pai
                    // points at it (tvr_tabela) and from those to their children (tvr_jornada).
                    // The nested coalesce picks the journey group, else the table group, else the
                    // line group. Example: a line row with one live table child and no journey
                    // child reports the table child's codigo_grupo. A line with several children
                    // yields one row per child, or per grandchild, since the left joins repeat the
                    // line for each match; a line with none still yields one row.
                    string sql = @"
                    select
                        vir.codigo_registro_pai as codigo_operacao,
                        coalesce(tvr_jornada.codigo_grupo, coalesce(tvr_tabela.codigo_grupo, tvr_linha.codigo_grupo)) as codigo_grupo_linha,
                        tvr_linha.valor_string as codigo_linha,
                        ope.descricao as descricao_operacao
                    from
                        vinculacoes_agrupamentos via
                        inner join vinculacoes_registros vir on vir.codigo_vinculacao_agrupamento = via.codigo
                        inner join operacoes ope on ope.codigo = vir.codigo_registro_pai
                        inner join tab_vert_repositorio tvr_linha on tvr_linha.codigo_grupo = vir.codigo_grupo_filho and tvr_linha.codigo_campo = :codigo_campo
                        left join tab_vert_repositorio tvr_tabela on tvr_tabela.codigo_pk_pai = tvr_linha.codigo and tvr_tabela.apagado = 'F'
                        left join tab_vert_repositorio tvr_jornada on tvr_jornada.codigo_pk_pai = tvr_tabela.codigo and tvr_jornada.apagado = 'F'
                    where
                        via.codigo_vinculacao_tabela = :codigo_vinculacao
                        and vir.data_desvinculacao is null
                        and via.apagado = 'F'
                        and vir.apagado = 'F'
                        and ope.apagado = 'F'
                        and tvr_linha.apagado = 'F'
                        and ope.codigoempresa = :codigoempresa
                    ";
                    return sql;
                }
            }
        }

        /// <summary>
        /// Operations of one company.
        /// </summary>
        public static class TabelaFisicaOperacoes {

            public static string Sql {
                get {
                    // Returns codigo and descricao of every operation of :codigo_empresa with
                    // apagado 'F'.
                    string sql = @"
                    select
                        ope.codigo,
                        ope.descricao
                    from
                        operacoes ope
                    where
                        ope.apagado = 'F'
                        and ope.codigoempresa = :codigo_empresa
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Current links (enlaces) of a company's active lines.
        /// </summary>
        public static class TabelaFisicaEnlaces {

            /// <summary>
            /// Key source for new linhas_enlaces rows.
            /// </summary>
            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_ENLACES" : "SEQ_LINHAS_ENLACES_CODIGO";
                }
            }
            public static string Sql {
                get {
                    // Keeps only lines that are active, undeleted and tied to a live repository
                    // row through tab_vert_rep_linhas, and only their undeleted links with no
                    // vigencia_ate, which leaves open-ended links. Ordering by codigolinha and
                    // then codigo groups each line's links together in key order.
                    string sql = @"
                    select
                        len.codigo,
                        len.codigolinha,
                        len.codigogrupoentidadeini,
                        len.codigogrupoentidadefim,
                        len.identificador,
                        len.descricao,
                        len.distanciatotal,
                        len.apagado,
                        len.terminal_saida,
                        len.vigencia_de,
                        len.vigencia_ate,
                        len.identificador_guid,
                        len.tolerancia_cheg_adiantada,
                        len.tolerancia_cheg_atrasada,
                        len.tolerancia_saida_adiantada,
                        len.tolerancia_saida_atrasada,
                        len.distancia_afastamento,
                        len.compressao_entrada_ativa,
                        len.compressao_entrada_inativa,
                        len.compressao_saida,
                        len.ativo
                    from
                        linhas lin
                        inner join tab_vert_rep_linhas tvrl on tvrl.codigo_linha = lin.codigo
                        inner join tab_vert_repositorio tvr on tvr.codigo = tvrl.codigo_grupo
                        inner join linhas_enlaces len on len.codigolinha = lin.codigo
                    where
                        lin.codigoempresa = :codigo_empresa
                        and lin.apagado = 'F'
                        and lin.ativo = 'T'
                        and tvrl.apagado = 'F'
                        and tvr.apagado = 'F'
                        and len.apagado = 'F'
                        and len.vigencia_ate is null
                    order by
                        len.codigolinha,
                        len.codigo
                    ";

                    return sql;
                }

            }

        }

        /// <summary>
        /// Points along every active link.
        /// </summary>
        public static class TabelaFisicaEnlacesItinerarios {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_ENLACES_ITINERARIOS" : "SEQ_LINHAS_ENLACES_ITINERARIO_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Returns the points of every active, undeleted link with no company filter,
                    // so the result covers all companies; there is no ORDER BY, so a caller that
                    // needs order must sort by returned columns such as CODIGOENLACE and
                    // SEQUENCIA. Upper case changes nothing, as unquoted identifiers are
                    // case-insensitive in both engines.
                    string sql = @"
                    SELECT LEI.CODIGO,
                        LEI.CODIGOENLACE,
                        LEI.LATITUDE,
                        LEI.LONGITUDE,
                        LEI.DISTANCIA,
                         LEI.SEQUENCIA
                    FROM LINHAS_ENLACES_ITINERARIOS LEI
                    INNER JOIN LINHAS_ENLACES LE ON LE.CODIGO = LEI.CODIGOENLACE
                    WHERE LE.APAGADO = 'F'
                    AND LE.ATIVO = 'T'
                    ";
                    return sql;
                }

            }


        }

        /// <summary>
        /// Entity links of a company's active lines.
        /// </summary>
        public static class TabelaFisicaLinhasEntidades {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_LINHAS_ENTIDADES" : "SEQ_LINHAS_ENTIDADES_CODIGO";
                }
            }
            public static string Sql {
                get {
                    // Returns the undeleted linhas_entidades rows of lines of :codigo_empresa that
                    // are active, undeleted and tied through tab_vert_rep_linhas to a live
                    // repository row; the join to tab_vert_repositorio matches on its codigo.
                    string sql = @"
                    select
                        len.codigo,
                        len.codigolinha,
                        len.codigogrupoentidade,
                        len.apagado,
                        len.vigencia_de,
                        len.tipo
                    from
                        linhas_entidades len
                        inner join linhas l on l.codigo = len.codigolinha
                        inner join tab_vert_rep_linhas tvl on tvl.codigo_linha = l.codigo
                        inner join tab_vert_repositorio tvr on tvr.codigo = tvl.codigo_grupo
                    where
                        l.codigoempresa = :codigo_empresa
                        and len.apagado = 'F'
                        and tvl.apagado = 'F'
                        and tvr.apagado = 'F'
                        and l.apagado = 'F'
                        and l.ativo = 'T'
                    ";
                    return sql;
                }
            }



        }

        /// <summary>
        /// Links between a company's active lines and repository rows.
        /// </summary>
        public static class TabelaFisicaLinhasGrupo {

            public static string Sql {
                get {
                    // Returns each live tab_vert_rep_linhas row whose line is active and undeleted
                    // for :codigo_empresa and whose repository row, matched on its codigo, has
                    // apagado 'F', adding the line's descricao.
                    string sql = @"
                    select
	                    tvl.codigo,
	                    tvl.codigo_linha,
	                    tvl.codigo_grupo,
	                    lin.descricao,
	                    tvl.apagado
                    from
	                    tab_vert_rep_linhas tvl
	                    inner join linhas lin on lin.codigo = tvl.codigo_linha
	                    inner join tab_vert_repositorio tvr on tvr.codigo = tvl.codigo_grupo
                    where
	                    lin.codigoempresa = :codigo_empresa
	                    and tvl.apagado = 'F'
	                    and tvr.apagado = 'F'
	                    and lin.apagado = 'F'
	                    and lin.ativo = 'T'
                    ";

                    return sql;
                }

            }

        }

        /// <summary>
        /// Finds the line used for the company's displacement operation through the binding tables.
        /// </summary>
        public static class TabelaVerticalLinhaDeslocamento {

            public static string Sql {
                get {
                    string sql = string.Empty;

                    // The subquery starts at the company's codigo_operacao_deslocamento, accepts a
                    // vinculacoes_registros row where that operation is either
                    // codigo_registro_fisico or codigo_registro_pai, keeps only bindings of
                    // :codigo_vinculacao with all rows live, and takes the child group when set,
                    // otherwise the parent group. The outer query self-joins that group's
                    // :campo_codigo and :campo_descricao fields to return the line code and
                    // description. The equality with the subquery needs at most one row, which
                    // first 1 provides here.
                    if (CommonConfig.bd.isFirebird) {

                        sql = @"
                        select
                            tvr_codigo.valor_string as codigo_linha,
                            tvr_descricao.valor_string as descricao_linha
                        from
                            tab_vert_repositorio tvr_codigo
                            inner join tab_vert_repositorio tvr_descricao on tvr_descricao.codigo_grupo = tvr_codigo.codigo_grupo and 
                                       tvr_descricao.codigo_campo = :campo_descricao
                        where
                            tvr_codigo.codigo_campo = :campo_codigo
                            and tvr_codigo.codigo_grupo = (
                            select first 1
                                coalesce(vir.codigo_grupo_filho, vir.codigo_grupo_pai) as codigo_grupo
                            from
                                empresas emp
                                inner join operacoes ope on ope.codigo = emp.codigo_operacao_deslocamento
                                inner join vinculacoes_registros vir on ope.codigo in (vir.codigo_registro_fisico, vir.codigo_registro_pai)
                                inner join vinculacoes_agrupamentos via on via.codigo = vir.codigo_vinculacao_agrupamento
                                inner join vinculacoes_tabelas vit on vit.codigo = via.codigo_vinculacao_tabela
                                inner join tab_vert_repositorio tvr on tvr.codigo = coalesce(vir.codigo_grupo_filho, vir.codigo_grupo_pai)
                            where
                                emp.codigo = :codigo_empresa
                                and vit.codigo = :codigo_vinculacao
                                and via.apagado = 'F'
                                and vir.apagado = 'F'
                                and tvr.apagado = 'F'
                            )
                        ";

                    } else {

                        // PostgreSQL form with limit 1 at the end of the subquery instead of first
                        // 1; the outer query is unchanged.
                        sql = @"
                        select
                            tvr_codigo.valor_string as codigo_linha,
                            tvr_descricao.valor_string as descricao_linha
                        from
                            tab_vert_repositorio tvr_codigo
                            inner join tab_vert_repositorio tvr_descricao on tvr_descricao.codigo_grupo = tvr_codigo.codigo_grupo and
                                       tvr_descricao.codigo_campo = :campo_descricao
                        where
                            tvr_codigo.codigo_campo = :campo_codigo
                            and tvr_codigo.codigo_grupo = (
                            select 
                                coalesce(vir.codigo_grupo_filho, vir.codigo_grupo_pai) as codigo_grupo
                            from
                                empresas emp
                                inner join operacoes ope on ope.codigo = emp.codigo_operacao_deslocamento
                                inner join vinculacoes_registros vir on ope.codigo in (vir.codigo_registro_fisico, vir.codigo_registro_pai)
                                inner join vinculacoes_agrupamentos via on via.codigo = vir.codigo_vinculacao_agrupamento
                                inner join vinculacoes_tabelas vit on vit.codigo = via.codigo_vinculacao_tabela
                                inner join tab_vert_repositorio tvr on tvr.codigo = coalesce(vir.codigo_grupo_filho, vir.codigo_grupo_pai)
                            where
                                emp.codigo = :codigo_empresa
                                and vit.codigo = :codigo_vinculacao
                                and via.apagado = 'F'
                                and vir.apagado = 'F'
                                and tvr.apagado = 'F'
                            limit 1
                            )
                        ";

                    }

                    return sql;
                }
            }

        }

        /// <summary>
        /// Vehicles of a company together with the operation each is linked to.
        /// </summary>
        public static class TabelaFisicaVeiculos {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_VEICULOS" : "SEQ_VEICULOS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Keeps vehicles of :codigo_empresa that have an identifier, are undeleted and
                    // sit in a live control group whose linked operation, reached through
                    // operacoes_tecnologia, is undeleted. select distinct merges rows repeated by
                    // several control-group links, but a vehicle linked to two operations still
                    // appears once per codigo_operacao. Both the vehicle's and the company's
                    // utiliza_operacao_temporeal flags are returned under separate names. Ordering
                    // by v.codigo keeps each vehicle's rows together.
                    string sql = @"
                    select distinct
                        v.codigo,
                        v.identificador,
                        v.descricao,
                        v.placa,
                        v.utiliza_operacao_temporeal as veiculo_usa_temporeal,
                        emp.utiliza_operacao_temporeal as empresa_usa_temporeal,
                        op.codigo as codigo_operacao
                    from
                        veiculos v
                        inner join gruposcontrole_veiculos gcv on gcv.codigoveiculo = v.codigo
                        inner join gruposcontrole gc on gc.codigo = gcv.codigogrupocontrole
                        inner join operacoes_tecnologia opt on opt.codigo = gcv.codigooperacoes
                        inner join operacoes op on op.codigo = opt.codigooperacoes
                        inner join empresas emp on emp.codigo = v.codigoempresa
                    where
                        v.codigoempresa = :codigo_empresa
                        and v.identificador is not null
                        and gc.apagado = 'F'
                        and op.apagado = 'F'
                        and v.apagado = 'F'
                    order by
                        v.codigo
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Terminals of a company's projects.
        /// </summary>
        public static class TabelaFisicaProjetosTerminais {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_PROJETOS_TERMINAIS" : "SEQ_PROJETOS_TERMINAIS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Returns the undeleted projetos_terminais rows of undeleted projects of
                    // :codigo_empresa.
                    string sql = @"
                    select
                        prt.codigo,
                        prt.codigo_projeto,
                        prt.codigo_grupo_entidade,
                        prt.apagado
                    from
                        projetos prj
                        inner join projetos_terminais prt on prt.codigo_projeto = prj.codigo
                    where
                        prj.codigo_empresa = :codigo_empresa
                        and prj.apagado = 'F'
                        and prt.apagado = 'F'
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Links of a company's project lines.
        /// </summary>
        public static class TabelaFisicaProjetosEnlaces {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_PROJETOS_ENLACES" : "SEQ_PROJETOS_ENLACES_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Walks project to project line to project link, keeping rows where all three
                    // levels are undeleted and the project belongs to :codigo_empresa.
                    string sql = @"
                    select
                        pre.codigo,
                        pre.codigo_projeto_linha,
                        pre.codigo_grupo_inicial,
                        pre.codigo_grupo_final,
                        pre.identificador_inicial,
                        pre.identificador_final,
                        pre.identificador_enlace,
                        pre.apagado
                    from
                        projetos prj
                        inner join projetos_linhas prl on prl.codigo_projeto = prj.codigo
                        inner join projetos_enlaces pre on pre.codigo_projeto_linha = prl.codigo
                    where
                        prj.codigo_empresa = :codigo_empresa
                        and prj.apagado = 'F'
                        and prl.apagado = 'F'
                        and pre.apagado = 'F'
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Lines of a company's projects.
        /// </summary>
        public static class TabelaFisicaProjetosLinhas {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_PROJETOS_LINHAS" : "SEQ_PROJETOS_LINHAS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Returns the undeleted projetos_linhas rows of undeleted projects of
                    // :codigo_empresa.
                    string sql = @"
                    select
                        prl.codigo,
                        prl.codigo_projeto,
                        prl.identificador,
                        prl.descricao,
                        prl.apagado
                    from
                        projetos prj
                        inner join projetos_linhas prl on prl.codigo_projeto = prj.codigo
                    where
                        prj.codigo_empresa = :codigo_empresa
                        and prj.apagado = 'F'
                        and prl.apagado = 'F'
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Projects of a company.
        /// </summary>
        public static class TabelaFisicaProjetos {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_PROJETOS" : "SEQ_PROJETOS_CODIGO";
                }
            }

            public static string Sql {
                get {
                    // Returns the undeleted projects of :codigo_empresa with their line, table and
                    // journey identifiers.
                    string sql = @"
                    select
                       prj.codigo,
                       prj.identificador_linha,
                       prj.identificador_tabela,
                       prj.identificador_jornada,
                       prj.data_hora_criacao,
                       prj.atualizado,
                       prj.codigo_empresa
                    from
                       projetos prj
                    where
                       prj.codigo_empresa = :codigo_empresa
                        and prj.apagado = 'F'
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Links between a company's shapes and repository groups.
        /// </summary>
        public static class TabelaFisicaFormasGrupo {

            public static string Sql {
                get {
                    // Here tab_vert_repositorio is joined on codigo_grupo, which matches every
                    // field row of the group, so each link would repeat once per live field row;
                    // group by 1,2,3 folds those repeats into one row per link. Example: a group
                    // with four live field rows gives four joined rows and one output row. Only
                    // shapes of :codigo_empresa with apagado 'F' and live links are kept.
                    string sql = @"
                    select
                        tvrf.codigo,
                        tvrf.codigo_forma,
                        tvrf.codigo_grupo
                    from
                        tab_vert_rep_formas tvrf
                        inner join tab_vert_repositorio tvr on tvr.codigo_grupo = tvrf.codigo_grupo
                        inner join formas f on f.codigo = tvrf.codigo_forma
                    where
                        f.codigoempresa = :codigo_empresa
                        and f.apagado = 'F'
                        and tvr.apagado = 'F'
                        and tvrf.apagado = 'F'
                        group by 1,2,3
                    ";

                    return sql;
                }

            }

        }

        /// <summary>
        /// Line tables for the five-part key that carry a given vehicle.
        /// </summary>
        public static class TabelaFisicaBuscarFCVPorVeiculo {

            public static string Sql {
                get {
                    // Joins linhas_tabelas to linhas_tabelas_veiculos and keeps the key's rows
                    // assigned to :identificador_veiculo, returning both the table's identifiers
                    // and the vehicle's; there is no cancelado filter.
                    string sql = @"
                    select
                        lt.codigo,
                        lt.codigo_empresa,
                        lt.codigo_linha,
                        lt.identificador_linha,
                        lt.identificador_tabela,
                        lt.identificador_jornada,
                        ltv.identificador_veiculo,
                        ltv.codigo_veiculo
                    from
                        linhas_tabelas lt
                        inner join linhas_tabelas_veiculos ltv on ltv.codigo_linha_tabela = lt.codigo
                    where
                        lt.codigo_empresa = :codigo_empresa
                        and lt.identificador_linha = :identificador_linha
                        and lt.identificador_tabela = :identificador_tabela
                        and lt.identificador_jornada = :identificador_jornada
                        and lt.data_execucao = :data_execucao
                        and ltv.identificador_veiculo = :identificador_veiculo
                    ";

                    return sql;
                }

            }

        }

        /// <summary>
        /// Alarms of a vehicle within a period.
        /// </summary>
        public static class TabelaFisicaAlarmesPeriodo {

            public static string Sql {
                get {
                    // Returns codigo and status of the alarms of :codigo_veiculo raised between
                    // :inicio and :fim, both ends included, leaving out status 'D'.
                    string sql = @"
                    select
                        va.codigo,
                        va.status
                    from
                        veiculos_alarmes va
                    where
                        va.codigoveiculo = :codigo_veiculo
                        and va.datahora_alarme between :inicio and :fim
                        and va.status <> 'D'
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Reads a location for the shape linked to a repository group.
        /// </summary>
        public static class TabelaFisicaCoordenadaForma {

            public static string Sql {
                get {
                    string sql = string.Empty;

                    // Returns at most one row: the centre of a live shape linked to :codigo_grupo
                    // through a live tab_vert_rep_formas row, plus one of its vertices. The left
                    // join keeps a shape that has no formas_coordenadas rows, in which case
                    // latitude and longitude come back null next to the centre.
                    if (CommonConfig.bd.isFirebird) {
                        sql = @"
                        select first 1
                            f.centro_latitude,
                            f.centro_longitude,
                            fc.latitude,
                            fc.longitude
                        from
                            tab_vert_rep_formas tvrf
                            inner join formas f on f.codigo = tvrf.codigo_forma
                            left join formas_coordenadas fc on fc.codigoforma = f.codigo
                        where
                            tvrf.codigo_grupo = :codigo_grupo
                        and tvrf.apagado = 'F'
                        and f.apagado = 'F'
                        ";
                    } else {
                        // PostgreSQL form with limit 1 at the end instead of first 1 after select;
                        // the filters and joins are the same.
                        sql = @"
                        select
                            f.centro_latitude,
                            f.centro_longitude,
                            fc.latitude,
                            fc.longitude
                        from
                            tab_vert_rep_formas tvrf
                            inner join formas f on f.codigo = tvrf.codigo_forma
                            left join formas_coordenadas fc on fc.codigoforma = f.codigo
                        where
                            tvrf.codigo_grupo = :codigo_grupo
                        and tvrf.apagado = 'F'
                        and f.apagado = 'F'
                        limit 1
                        ";
                    }

                    return sql;
                }

            }

        }

        /// <summary>
        /// Vertical repository rows of one table, optionally narrowed by integration control or
        /// lote.
        /// </summary>
        public static class TabelaVerticalRegistrosLote {

            public static string Sql {
                get {
                    // Same columns and order as the per-table repository query, with two optional
                    // filters that a parameter value of 0 switches off. Example: codigo_controle 0
                    // with chave_estrangeira 7 returns every live row of the table whose control
                    // has lote 7; codigo_controle 15 with chave_estrangeira 0 returns only rows
                    // written under control 15. The left join lets rows without an
                    // integracao_controle match through when chave_estrangeira is 0; with a
                    // nonzero value their null ic.lote fails the comparison and they drop out.
                    string sql = @"
                    select
                    tvr.codigo,
                    tvr.codigo_controle,
                    tvr.codigo_grupo,
                    tvr.codigo_pk_pai,
                    tvr.codigo_campo,
                    tvr.codigo_tabela,
                    tvr.valor_string,
                    tvr.valor_inteiro,
                    tvr.valor_float,
                    tvr.valor_datetime,
                    tvr.apagado
                    from
                    tab_vert_repositorio tvr
                    left join integracao_controle ic on ic.codigo = tvr.codigo_controle
                    where
                    tvr.codigo_tabela = :codigo_tabela
                    and ((:codigo_controle = 0) or (tvr.codigo_controle = :codigo_controle))
                    and ((:chave_estrangeira = 0) or (ic.lote = :chave_estrangeira))
                    and tvr.apagado = 'F'
                    order by
                    tvr.codigo_grupo, tvr.codigo  
                    ";
                    return sql;
                }

            }

        }

        /// <summary>
        /// Only a key source for integracao_logs rows is provided.
        /// </summary>
        public static class TabelaFisicaLogs {

            public static string Increment {
                get {
                    return CommonConfig.bd.isFirebird ? "GEN_INTEGRACAO_LOGS" : "SEQ_INTEGRACAO_LOGS_CODIGO";
                }
            }

        }

        /// <summary>
        /// Company-wide defaults and settings.
        /// </summary>
        public static class TabelaFisicaEmpresa {

            public static string Sql {
                get {
                    // Reads one company's defaults. The SQL comments mark which values belong to
                    // links (--enlace) and which to lines (--linha); every --linha column, and
                    // most --enlace columns, share a name without the bus_ prefix with columns in
                    // the linhas and linhas_enlaces queries above. Each -- comment runs to the end
                    // of its line, so it must stay after its column's comma. gmt_default and
                    // codigo_operacao_deslocamento are returned alongside.
                    string sql = @"
                    select
                        emp.codigo_operacao_deslocamento,
                        emp.bus_terminal_saida, --enlace
                        emp.bus_compressao_entlinha_ativa, --enlace
                        emp.bus_compressao_entlinha_inativa, --enlace
                        emp.bus_compressao_saida, --enlace
                        emp.bus_distancia_afastamento, --enlace
                        emp.bus_tolerancia_cheg_adiantada, --enlace
                        emp.bus_tolerancia_cheg_atrasada, --enlace
                        emp.bus_tolerancia_saida_adiantada, --enlace
                        emp.bus_tolerancia_saida_atrasada, --enlace
                        emp.bus_tempo_inicia_fcv_segundo_rt, --linha
                        emp.bus_maximo_atrasado_ativa_fcv, --linha
                        emp.bus_tempo_limite_ad, --linha
                        emp.bus_tempo_limite_at, --linha
                        emp.bus_maximo_adiantado_inicia_fcv, --linha
                        emp.bus_tempo_set_rg_seguinte_hist, --linha
                        emp.bus_alarme_adiant_primeiro_rt, -- linha
                        emp.gmt_default
                    from
                        empresas emp
                    where
                        emp.codigo = :codigo_empresa
                    ";

                    return sql;
                }

            }

        }

        public static class esqueleto {

            public static string Sql {
                get {
                    string sql = string.Empty;

                    if (CommonConfig.bd.isFirebird) {
                        sql = @"
                        ";
                    } else {
                        sql = @"
                        ";
                    }

                    return sql;
                }

            }

        }

    }

}
