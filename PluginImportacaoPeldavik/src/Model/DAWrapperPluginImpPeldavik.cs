/*
 * Reads and writes the import plugin's tables through NHibernate, and pivots field-by-field rows
 * of generic tables into one record per group. Writes go through one shared session and
 * transaction held in m_ConexaoFisica and m_TransacaoFisica. IniciarTransacao must run before any
 * insert, update or delete, since those members use the session without opening one.
 * AplicarTransacao commits and at once opens a fresh session and transaction; CancelarTransacao
 * and Dispose roll back. Lookups mostly run SQL texts from Sql_Fb_Pg_PluginPeldavik through the
 * base class's query helpers. CarregarFusos and CarregarRepFormas_Formas each open and dispose a
 * session of their own.
 */
#region using ...

using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model.Entity;
using PluginImportacaoPeldavik.NHibernateConfig;
using Importador.Common;
using Importador.Common.Sql_Fb_Pg;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

#endregion

namespace PluginImportacaoPeldavik.Model
{
    /// <summary>
    /// Gives the base repository its sessions through NewSession, and the IProvedorDAO members for
    /// the plugin's lookups, inserts, updates and soft deletes.
    /// </summary>
    public class DAWrapperPluginImpPeldavik : RepositoryNHibernate, IDisposable, IProvedorDAO
    {
        /// <summary>
        /// Shared instance that Instancia creates on first read; Dispose sets it back to null, so
        /// the next read builds a new one.
        /// </summary>
        private static DAWrapperPluginImpPeldavik s_Instancia;
        /// <summary>
        /// Session used by every write member; it is replaced on each IniciarTransacao and on each
        /// AplicarTransacao.
        /// </summary>
        private volatile ISession m_ConexaoFisica;
        /// <summary>
        /// Transaction opened on m_ConexaoFisica at ReadCommitted; it is committed by
        /// AplicarTransacao and rolled back by CancelarTransacao or Dispose.
        /// </summary>
        private volatile ITransaction m_TransacaoFisica;

        /// <summary>
        /// Opening and disposing a session here makes the session factory build the entity mappings
        /// when the object is created, not on the first real query.
        /// </summary>
        public DAWrapperPluginImpPeldavik()
        {
            // Iniciar chamada forçada ao mapeamento das entidades
            #region Warm-up do mapeamento
            using (PluginImpPeldavikSessionFactory.AbrirSession())
            { }
            #endregion
        }

        public static DAWrapperPluginImpPeldavik Instancia
        {
            get
            {
                // The instance is created lazily with a plain null check and kept until Dispose
                // clears it.
                if (null == s_Instancia) s_Instancia = new DAWrapperPluginImpPeldavik();
                return s_Instancia;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Work that AplicarTransacao has not committed is rolled back, not saved. The rollback
        /// comes before Close because the transaction belongs to the session being closed.
        /// </summary>
        public void Dispose()
        {
            if (TransacaoAtiva()) m_TransacaoFisica.Rollback();
            if (ConexaoAtiva()) m_ConexaoFisica.Close();
            if (null != m_ConexaoFisica) m_ConexaoFisica.Dispose();
            m_ConexaoFisica = null;
            s_Instancia = null;
        }
        #endregion


        #region RepositoryNHibernate Members
        /// <summary>
        /// Each read of this property opens a new session from the plugin's factory, not the shared
        /// m_ConexaoFisica, so what the base class runs through it is outside the write
        /// transaction.
        /// </summary>
        public override ISession NewSession
        {
            get { return PluginImpPeldavikSessionFactory.AbrirSession(); }
        }
        #endregion

        /// <summary>
        /// True only when a session exists and is still open; a closed or disposed one counts as
        /// inactive.
        /// </summary>
        private Boolean ConexaoAtiva()
        {
            return (m_ConexaoFisica != null) && (m_ConexaoFisica.IsOpen == true);
        }

        /// <summary>
        /// True only while the transaction has been neither committed nor rolled back.
        /// </summary>
        private Boolean TransacaoAtiva()
        {
            return (m_TransacaoFisica != null) && (m_TransacaoFisica.IsActive == true);
        }

        /// <summary>
        /// Drops the current session without committing, then starts over with a new session and a
        /// ReadCommitted transaction.
        /// </summary>
        public void IniciarTransacao()
        {
            // An open session is closed and disposed first, so its loaded entities are no longer
            // attached to the session used afterwards.
            if (ConexaoAtiva())
                if (m_ConexaoFisica != null)
                {
                    m_ConexaoFisica.Close();
                    m_ConexaoFisica.Dispose();
                }

            m_ConexaoFisica = PluginImpPeldavikSessionFactory.AbrirSession();
            // FlushMode.Always makes NHibernate flush pending saves and updates before every
            // query, so lookups run on this session see changes made earlier in the same
            // transaction.
            m_ConexaoFisica.FlushMode = FlushMode.Always;

            if (TransacaoAtiva()) m_TransacaoFisica.Rollback();
            m_TransacaoFisica = m_ConexaoFisica.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// Commits only when a session is open. With no session, nothing is committed and no
        /// transaction is started, so IniciarTransacao has to be called first.
        /// </summary>
        public void AplicarTransacao()
        {
            if (ConexaoAtiva())
            {
                m_TransacaoFisica.Commit();
                // A new session and transaction replace the committed ones, so the next write is
                // covered again; entities loaded before this point are no longer tracked.
                IniciarTransacao();
            }
        }

        /// <summary>
        /// Rolls back but keeps the session and begins no new transaction; ReiniciarTransacao pairs
        /// this with IniciarTransacao to get a working transaction again.
        /// </summary>
        public void CancelarTransacao()
        {
            if (ConexaoAtiva() && TransacaoAtiva())
            {
                m_TransacaoFisica.Rollback();
            }
        }

        private void ReiniciarTransacao()
        {
            CancelarTransacao();
            IniciarTransacao();
        }

        #region IProvedorDAO Members

        /// <summary>
        /// The delete is queued on the shared session and reaches the database at the next flush or
        /// commit.
        /// </summary>
        public void ApagarCobrador(TabelaFisicaLinhasCobradores cobrador)
        {
            m_ConexaoFisica.Delete(cobrador);

        }

        /// <summary>
        /// Get loads the persistent copy with the same codigo into the session, and Evict takes it
        /// out again. NHibernate rejects a second instance with an identifier the session already
        /// tracks, so without the evict, Delete of the passed object could fail when that row was
        /// loaded earlier.
        /// </summary>
        public void ApagarMotorista(TabelaFisicaLinhasMotorista motorista)
        {
            var motor = m_ConexaoFisica.Get<TabelaFisicaLinhasMotorista>(motorista.codigo);
            m_ConexaoFisica.Evict(motor);
            m_ConexaoFisica.Delete(motorista);
        }

        /// <summary>
        /// Update attaches the passed object to the shared session; its changes are written at the
        /// next flush or commit.
        /// </summary>
        public void AtualizarCobrador(TabelaFisicaLinhasCobradores cobrador)
        {
            m_ConexaoFisica.Update(cobrador);
        }

        public void AtualizarLinha(TabelaFisicaLinhasTabelas tabela)
        {
            // Pending changes of the session are written first, so they reach the database ahead
            // of the update queued for tabela.
            m_ConexaoFisica.Flush();
            m_ConexaoFisica.Update(tabela);
        }

        /// <summary>
        /// Marks terminals in ChegadasAnular and SaidasAnular with one native update per code, then
        /// writes the table's new start and planned end times. The same update sets the status to
        /// success and atualizado to 'T'. Example: ChegadasAnular [5, 7] and SaidasAnular [7] give
        /// three terminal updates followed by one update of linhas_tabelas; with both lists empty,
        /// only the last update runs.
        /// </summary>
        public void AtualizarLinhaTerminais(LinhaTabelaEntity tabela)
        {
            foreach (int terminalOrigem in tabela.ChegadasAnular)
            {
                #region QUERY_01
                string query = @"
                update linhas_terminais
                   set chegada_anulada = 'T'
                 where codigo = :codigo
                ";
                #endregion

                m_ConexaoFisica.CreateSQLQuery(query)
                               .SetParameter("codigo", terminalOrigem)
                               .ExecuteUpdate();
            }

            foreach (int terminalOrigem in tabela.SaidasAnular)
            {
                #region QUERY_01
                string query = @"
                update linhas_terminais
                   set saida_anulada = 'T'
                 where codigo = :codigo
                ";
                #endregion

                m_ConexaoFisica.CreateSQLQuery(query)
                               .SetParameter("codigo", terminalOrigem)
                               .ExecuteUpdate();
            }
            #region QUERY_02
            // Start and end come from the entity; status_integracao and atualizado are fixed
            // values, so every call marks the table as integrated.
            string sql = @"
            update linhas_tabelas
               set data_hora_fim_previsto = :data_hora_fim_previsto,
                   data_hora_inicio = :data_hora_inicio,
                   status_integracao = :status_integracao,
                   atualizado = :atualizado
             where codigo = :codigo
            ";
            #endregion

            m_ConexaoFisica.CreateSQLQuery(sql)
                           .SetParameter("codigo", tabela.Codigo)
                           .SetParameter("data_hora_inicio", tabela.Inicio)
                           .SetParameter("data_hora_fim_previsto", tabela.Fim)
                           .SetParameter("status_integracao", (int)TipoStatusIntegracaoFCV.Sucesso)
                           .SetParameter("atualizado", "T")
                           .ExecuteUpdate();
        }

        public void AtualizarTerminal(TabelaFisicaLinhasTerminais terminal)
        {
            m_ConexaoFisica.Update(terminal);
        }

        public void AtualizarVeiculosAlarmes(TabelaFisicaVeiculosAlarmes Alarme)
        {
            m_ConexaoFisica.Update(Alarme);
        }

        public void AtualizarVeiculosAlarmesInfDin(TabelaFisicaVeiculosAlarmes_Inf_Din AlarmeInfDin)
        {
            m_ConexaoFisica.Update(AlarmeInfDin);
        }

        /// <summary>
        /// Runs one lot query per table code and keys the result by that code. A table with no
        /// matching lot is left out, so callers must test the key. A repeated code runs the same
        /// query again and overwrites its own entry.
        /// </summary>
        public Dictionary<int, LoteEntity> BuscarLotesTabelas(int codigoLote, int[] codigosTabelas)
        {
            Dictionary<int, LoteEntity> dictLoteTabelas = new Dictionary<int, LoteEntity>(codigosTabelas.Length);

            foreach (int codigoTabela in codigosTabelas)
            {
                TabelaFisicaLotes lote = SelectSqlNoMap<TabelaFisicaLotes>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLotes.Sql,
                    new { codigoLote = codigoLote, codigoTabela = codigoTabela }
                ).FirstOrDefault();

                // Only the first returned row is used. Its lote becomes ChaveEstrangeira and its
                // codigo becomes Codigo, the pair that CarregarRegistros and GravarLog read from a
                // LoteEntity.
                if (lote != null)
                    dictLoteTabelas[codigoTabela] = new LoteEntity()
                    {
                        ChaveEstrangeira = lote.lote,
                        Codigo = lote.codigo
                    };
            }

            return dictLoteTabelas;
        }

        /// <summary>
        /// Only the codigo of each alarm in the period is kept.
        /// </summary>
        public List<int> CarregarAlarmes(int codigoVeiculo, DateTime inicio, DateTime fim)
        {
            var alarmes = SelectSqlNoMap<TabelaFisicaAlarmesPeriodo>(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaAlarmesPeriodo.Sql, new { codigoVeiculo = codigoVeiculo, inicio = inicio, fim = fim })
                .Select(x => x.codigo).ToList();

            return alarmes;
        }

        public List<TabelaFisicaLinhasCobradores> CarregarCobradores(int codigoFCV)
        {
            List<TabelaFisicaLinhasCobradores> cobradores = SelectSqlNoMap<TabelaFisicaLinhasCobradores>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasCobradores.Sql,
                new { codigoFCV = codigoFCV }).ToList();
            return cobradores;
        }

        public TabelaFisicaCoordenadaForma CarregarCoordenadaForma(int codigoGrupo)
        {
            TabelaFisicaCoordenadaForma coordenada =
                SelectSqlUniqueResult<TabelaFisicaCoordenadaForma>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaFisicaCoordenadaForma.Sql,
                    new { codigoGrupo = codigoGrupo });
            return coordenada;
        }

        public TabelaFisicaEmpresa CarregarEmpresa(int codigoEmpresa)
        {
            TabelaFisicaEmpresa empresa =
                SelectSqlUniqueResult<TabelaFisicaEmpresa>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaFisicaEmpresa.Sql,
                    new { codigoEmpresa = codigoEmpresa });
            return empresa;
        }

        public List<TabelaFisicaEnlaces> CarregarEnlaces(int codigoEmpresa)
        {
            List<TabelaFisicaEnlaces> enlaces = SelectSqlNoMap<TabelaFisicaEnlaces>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaEnlaces.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();

            return enlaces;
        }

        public List<TabelaFisicaProjetosEnlaces> CarregarEnlacesProjetos(int codigoEmpresa)
        {
            List<TabelaFisicaProjetosEnlaces> enlaces = SelectSqlNoMap<TabelaFisicaProjetosEnlaces>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetosEnlaces.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();

            return enlaces;
        }

        /// <summary>
        /// The five identifying columns of the given row are used as filters; the row's own codigo
        /// is not.
        /// </summary>
        public List<TabelaFisicaLinhasTabelas> CarregarFCV(TabelaFisicaLinhasTabelas tabela)
        {
            List<TabelaFisicaLinhasTabelas> fcvs =
                 SelectSqlNoMap<TabelaFisicaLinhasTabelas>(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasTabelas.Sql,
                                                           new
                                                           {
                                                               codigoEmpresa = tabela.codigo_empresa,
                                                               identificadorLinha = tabela.identificador_linha,
                                                               identificadorTabela = tabela.identificador_tabela,
                                                               identificadorJornada = tabela.identificador_jornada,
                                                               execucao = tabela.data_execucao
                                                           }).ToList();
            // An empty result comes back as null, not as an empty list, so callers test for null.
            return fcvs == null || fcvs.Count <= 0 ? null : fcvs;
        }

        public List<TabelaFisicaFormasGrupo> CarregarFormasGrupo(int codigoEmpresa)
        {
            List<TabelaFisicaFormasGrupo> formasGrupo = SelectSqlNoMap<TabelaFisicaFormasGrupo>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaFormasGrupo.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();

            return formasGrupo;
        }

        /// <summary>
        /// Looks up the planned schedule of the line, table and journey named in a record built by
        /// CarregarRegistros. The company comes from Configuracao, not from the record.
        /// </summary>
        public TabelaFisicaHorariosLinha CarregarHorarios(RegistroHorizontalEntity registro)
        {
            // Each ValoresNome key read here must exist, or the indexer throws. DATAEXECUCAO is
            // parsed with DateTime.Parse under the current culture, and .Date drops its time part.
            TabelaFisicaHorariosLinha horario = SelectSqlUniqueResult<TabelaFisicaHorariosLinha>(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaHorariosLinha.SqlGmt,
                                                                                   new
                                                                                   {
                                                                                       codigoEmpresa = Configuracao.CodigoEmpresa,
                                                                                       linha = registro.ValoresNome["CODIGOLINHA"],
                                                                                       tabela = registro.ValoresNome["CODIGOTABELA"],
                                                                                       jornada = registro.ValoresNome["CODIGOJORNADA"],
                                                                                       execucao = DateTime.Parse(registro.ValoresNome["DATAEXECUCAO"]).Date
                                                                                   });
            // When the GMT query gives no arrival time, or gives DateTime.MinValue, the query
            // without time zone is used instead. Its result is returned as it comes. With no
            // schedule row at all, null is returned.
            if (horario != null && (!horario.hora_prevista_chegada_gmt.HasValue || horario.hora_prevista_chegada_gmt == DateTime.MinValue))
            {
                horario = SelectSqlUniqueResult<TabelaFisicaHorariosLinha>(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaHorariosLinha.SqlNoGmt,
                                                                                   new
                                                                                   {
                                                                                       codigoEmpresa = Configuracao.CodigoEmpresa,
                                                                                       linha = registro.ValoresNome["CODIGOLINHA"],
                                                                                       tabela = registro.ValoresNome["CODIGOTABELA"],
                                                                                       jornada = registro.ValoresNome["CODIGOJORNADA"],
                                                                                       execucao = DateTime.Parse(registro.ValoresNome["DATAEXECUCAO"]).Date
                                                                                   });
            }
            return horario;
        }

        /// <summary>
        /// Always runs the query without time zone. The execution date is passed as the text before
        /// the first space of DATAEXECUCAO, not as a parsed DateTime.
        /// </summary>
        public TabelaFisicaHorariosLinha CarregarHorarios_old_fuso(RegistroHorizontalEntity registro)
        {
            TabelaFisicaHorariosLinha horario = SelectSqlUniqueResult<TabelaFisicaHorariosLinha>(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaHorariosLinha.SqlNoGmt,
                                                                                                 new
                                                                                                 {
                                                                                                     codigoEmpresa = Configuracao.CodigoEmpresa,
                                                                                                     linha = registro.ValoresNome["CODIGOLINHA"],
                                                                                                     tabela = registro.ValoresNome["CODIGOTABELA"],
                                                                                                     jornada = registro.ValoresNome["CODIGOJORNADA"],
                                                                                                     execucao = registro.ValoresNome["DATAEXECUCAO"].Split(' ')[0]
                                                                                                 });
            return horario;
        }

        /// <summary>
        /// Returns the journeys tied to one table code, as the SQL maps them.
        /// </summary>
        public List<TabelaVerticalJornadas> CarregarJornadas(int codigoTabela)
        {
            List<TabelaVerticalJornadas> jornadas = SelectSqlNoMap<TabelaVerticalJornadas>(
                Sql_Fb_Pg_PluginPeldavik.TabelaVerticalJornadas.Sql,
                new { codigoTabela = codigoTabela }).ToList();

            return jornadas;
        }

        /// <summary>
        /// Parameter names differ from the query's: codigoVinculacao is bound as codigoTabela.
        /// </summary>
        public TabelaVerticalLinhaDeslocamento CarregarLinhaDeslocamento(
            int codigoEmpresa, int codigoVinculacao,
            int campoCodigo, int campoDescricao)
        {
            TabelaVerticalLinhaDeslocamento mapa =
                SelectSqlUniqueResult<TabelaVerticalLinhaDeslocamento>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaVerticalLinhaDeslocamento.Sql,
                    new
                    {
                        campoDescricao = campoDescricao,
                        campoCodigo = campoCodigo,
                        codigoEmpresa = codigoEmpresa,
                        codigoTabela = codigoVinculacao
                    });
            return mapa;
        }

        /// <summary>
        /// Alarms tied to one table code; CarregarLinhasAlarmesInfDin reads their detail rows by
        /// alarm code.
        /// </summary>
        public List<TabelaFisicaVeiculosAlarmes> CarregarLinhasAlarmes(int codigoTabela)
        {
            List<TabelaFisicaVeiculosAlarmes> alarmes = SelectSqlNoMap<TabelaFisicaVeiculosAlarmes>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculosAlarmes.Sql,
                new
                {
                    codigoTabela = codigoTabela
                }).ToList();
            return alarmes;
        }

        public List<TabelaFisicaVeiculosAlarmes_Inf_Din> CarregarLinhasAlarmesInfDin(int codigoVeiculosAlarmes)
        {
            List<TabelaFisicaVeiculosAlarmes_Inf_Din> alarmes = SelectSqlNoMap<TabelaFisicaVeiculosAlarmes_Inf_Din>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculosAlarmes_Inf_Din.Sql,
                new
                {
                    codigoVeiculosAlarmes = codigoVeiculosAlarmes
                }).ToList();
            return alarmes;
        }

        /// <summary>
        /// Filters by the configured company, the vehicle's identifier, the execution date and the
        /// start and end times, all passed as given.
        /// </summary>
        public List<TabelaFisicaLinhasAtuaisTerminais> CarregarLinhasAtuaisVeiculo(string identificadorVeiculo, DateTime execucao, DateTime inicio, DateTime fim)
        {
            List<TabelaFisicaLinhasAtuaisTerminais> linhas = SelectSqlNoMap<TabelaFisicaLinhasAtuaisTerminais>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasAtuaisTerminais.Sql,
                new
                {
                    codigoEmpresa = Configuracao.CodigoEmpresa,
                    identificadorVeiculo = identificadorVeiculo,
                    execucao = execucao,
                    inicio = inicio,
                    fim = fim
                }).ToList();
            return linhas;
        }

        public List<TabelaFisicaLinhasEntidades> CarregarLinhasEntidades(int codigoEmpresa)
        {
            List<TabelaFisicaLinhasEntidades> entidades = SelectSqlNoMap<TabelaFisicaLinhasEntidades>(
            Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasEntidades.Sql,
            new { codigoEmpresa = codigoEmpresa }).ToList();

            return entidades;
        }

        public List<TabelaFisicaLinhasGrupo> CarregarLinhasGrupos(int codigoEmpresa)
        {
            List<TabelaFisicaLinhasGrupo> grupos = SelectSqlNoMap<TabelaFisicaLinhasGrupo>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasGrupo.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();

            return grupos;
        }

        public List<TabelaFisicaProjetosLinhas> CarregarLinhasProjetos(int codigoEmpresa)
        {
            List<TabelaFisicaProjetosLinhas> linhas = SelectSqlNoMap<TabelaFisicaProjetosLinhas>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetosLinhas.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();

            return linhas;
        }

        public List<TabelaFisicaLinhasTerminais> CarregarLinhasTerminais(TabelaFisicaLinhasTabelas tabela)
        {
            List<TabelaFisicaLinhasTerminais> terminais = SelectSqlNoMap<TabelaFisicaLinhasTerminais>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasTerminais.Sql,
                new { codigoTabela = tabela.codigo }).ToList();

            return terminais;
        }

        /// <summary>
        /// The cached TabelaEntity decides which source is read; a code missing from the cache
        /// makes the indexer throw before any query.
        /// </summary>
        public List<int> CarregarLotes(int tabela, int campo, DateTime execucao)
        {
            if (TabelaEntity.Cache[tabela].Fisica)
            {
                // Physical tables are filtered only by the configured company and the execution
                // date, so tabela and campo are not passed. Lots come back in ascending order of
                // codigo_control. A row whose codigo_controle is null makes .Value throw.
                var lotes = SelectSqlNoMap<TabelaFisicaLotesTroca>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLotesTroca.Sql,
                    new
                    {
                        codigoEmpresa = Config.Configuracao.CodigoEmpresa,
                        execucao = execucao
                    })
                    .OrderBy(x => x.codigo_controle).Select(x => x.codigo_controle.Value).ToList();
                return lotes;
            }
            else
            {
                // Generic tables are filtered by table, field and execution date, and the lot
                // codes come back in ascending order.
                var lotes = SelectSqlNoMap<TabelaVerticalLotesTroca>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaVerticalLotesTroca.Sql,
                    new
                    {
                        codigoTabela = tabela,
                        codigoCampo = campo,
                        execucao = execucao
                    })
                    .OrderBy(x => x.codigo).Select(x => x.codigo).ToList();
                return lotes;
            }
        }

        public List<TabelaFisicaLinhasMotorista> CarregarMotoristas(int codigoFCV)
        {
            List<TabelaFisicaLinhasMotorista> motoristas = SelectSqlNoMap<TabelaFisicaLinhasMotorista>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasMotorista.Sql,
                new { codigoFCV = codigoFCV }).ToList();
            return motoristas;
        }

        public List<TabelaFisicaOperacoes> CarregarOperacoes(int codigoEmpresa)
        {
            List<TabelaFisicaOperacoes> operacoes = SelectSqlNoMap<TabelaFisicaOperacoes>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaOperacoes.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();

            return operacoes;
        }

        /// <summary>
        /// Operations of one vehicle within the period from inicio to fim, as bounded by the SQL.
        /// </summary>
        public List<TabelaFisicaOperacaoRealizada> CarregarOperacoesRealizadas(int codigoVeiculo, DateTime inicio, DateTime fim)
        {
            List<TabelaFisicaOperacaoRealizada> operacoes = SelectSqlNoMap<TabelaFisicaOperacaoRealizada>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaOperacaoRealizada.Sql,
                new
                {
                    codigoVeiculo = codigoVeiculo,
                    inicio = inicio,
                    fim = fim
                }).ToList();
            return operacoes;
        }

        public List<TabelaFisicaProjetos> CarregarProjetos(int codigoEmpresa)
        {
            List<TabelaFisicaProjetos> projetos = SelectSqlNoMap<TabelaFisicaProjetos>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetos.Sql,
                new { codigoEmpresa = codigoEmpresa }).ToList();
            return projetos;
        }

        /// <summary>
        /// Physical tables are loaded by the host. For generic tables, every stored field value is
        /// read and the values sharing a codigo_grupo are gathered into one
        /// RegistroHorizontalEntity. Records keep the order in which their group first appears in
        /// the query result.
        /// </summary>
        public List<RegistroHorizontalEntity> CarregarRegistros(TabelaEntity tabela, LoteEntity lote)
        {
            if (tabela.Fisica)
            {
                return PluginHost.Host.CarregarTabelaFisica(tabela, lote);
            }
            else
            {
                // Each Logger.Start here is paired with the Logger.End in the finally block.
                if (null == lote) Logger.Start(this, $"CarregarRegistros({tabela.Codigo})");
                else                                 Logger.Start(this, $"CarregarRegistros({tabela.Codigo}, {lote.Codigo}, {lote.ChaveEstrangeira})");
                try
                {
                    #region QUERY_01
                    // The lot filter depends on the sign of ChaveEstrangeira. Example: lote Codigo
                    // 12 and ChaveEstrangeira 3 bind codigoControle 12 and chaveEstrangeira 0.
                    // ChaveEstrangeira -4 binds 0 and -4 instead. A null lote binds 0 for both.
                    string sql = Sql_Fb_Pg_PluginPeldavik.TabelaVerticalRegistrosLote.Sql;
                    var registros = SelectSqlNoMap<TabelaVerticalRegistrosLote>(
                        sql,
                        new
                        {
                            codigoTabela = tabela.Codigo,
                            codigoControle = null != lote && lote.ChaveEstrangeira >= 0 ? lote.Codigo : 0,
                            chaveEstrangeira = null != lote && lote.ChaveEstrangeira < 0 ? lote.ChaveEstrangeira : 0
                        }).ToList();

                    // Lookup from field code to field definition; if tabela.Campos repeats a code,
                    // the last one wins.
                    Dictionary<int, CampoEntity> dictCampos = new Dictionary<int, CampoEntity>();
                    tabela.Campos.ForEach(campo => dictCampos[campo.Codigo] = campo);

                    Dictionary<int, RegistroHorizontalEntity> registrosHorizontais =
                        new Dictionary<int, RegistroHorizontalEntity>();
                    List<RegistroHorizontalEntity> linhas = new List<RegistroHorizontalEntity>();
                    foreach (var registro in registros)
                    {
                        try
                        {
                            RegistroHorizontalEntity registroHorizontal;
                            // The first row seen for a group creates its record; later rows of
                            // that group add fields to it. A null codigo_grupo makes .Value throw.
                            if (!registrosHorizontais.TryGetValue(registro.codigo_grupo.Value, out registroHorizontal))
                            {
                                registroHorizontal = new RegistroHorizontalEntity()
                                {
                                    Tabela = TabelaEntity.Cache[registro.codigo_tabela.Value],
                                    CodigoGrupo = registro.codigo_grupo.Value,
                                    CodigoControle = registro.codigo_controle.HasValue ? registro.codigo_controle.Value : 0
                                };
                                registrosHorizontais[registro.codigo_grupo.Value] = registroHorizontal;
                                linhas.Add(registroHorizontal);
                            }

                            // A row whose field code is not among tabela.Campos throws
                            // KeyNotFoundException here, and the catch rethrows it, so the whole
                            // load fails.
                            var campo = dictCampos[registro.codigo_campo.Value];
                            #region Criar Registro
                            RegistroCampoEntity registroCampo = new RegistroCampoEntity()
                            {
                                Codigo = registro.codigo,
                                Campo = campo,
                                Registro = registroHorizontal,
                                Entidade = registro,
                                Novo = false
                            };
                            // The value is read through RegistroCampoEntity.Valor from the loaded
                            // row, so the text stored below matches what that entity reports.
                            string valorCampo = registroCampo.Valor;
                            #endregion

                            // The value is indexed three ways: by the field code as text, by the
                            // field's Descricao and by its numeric code. A field repeated within
                            // one group overwrites these three entries, while Registros keeps both
                            // RegistroCampoEntity objects.
                            registroHorizontal[registro.codigo_campo.Value.ToString()] = valorCampo;
                            registroHorizontal.ValoresNome[campo.Descricao] = valorCampo;
                            registroHorizontal.ValoresCodigo[campo.Codigo] = valorCampo;
                            registroHorizontal.Registros.Add(registroCampo);
                        }
                        catch { throw; }
                    }
                    // Each field with no stored row gets a placeholder marked Novo with entity
                    // codigo 0, so every record ends up with one entry per field in Registros.
                    // Example: fields 1, 2 and 3, with rows (group 10, field 1), (group 10, field
                    // 2) and (group 11, field 3), give two records. Group 10 gets a placeholder
                    // for field 3, and group 11 gets placeholders for fields 1 and 2.
                    linhas.ForEach(registroHorizontal =>
                    {
                        // Popular aqueles que não existem mais
                        foreach (var campo in tabela.Campos)
                        {
                            if (!registroHorizontal.Registros.Any(r => r.Campo.Codigo == campo.Codigo))
                            {
                                #region Criar Registro
                                RegistroCampoEntity registroCampo = new RegistroCampoEntity()
                                {
                                    Campo = campo,
                                    Registro = registroHorizontal,
                                    Entidade = new TabelaVerticalRegistrosLote()
                                    {
                                        codigo = 0
                                    },
                                    Novo = true
                                };
                                #endregion

                                // Absent fields read as an empty string through the indexer but as
                                // null through ValoresNome and ValoresCodigo.
                                registroHorizontal[campo.Codigo.ToString()] = string.Empty;
                                registroHorizontal.ValoresNome[campo.Descricao] = null;
                                registroHorizontal.ValoresCodigo[campo.Codigo] = null;
                                registroHorizontal.Registros.Add(registroCampo);
                            }
                        }
                    });
                    #endregion

                    return linhas;
                }
                finally
                {
                    // Logger.End runs on the error paths as well, so the log's start and end stay
                    // paired.
                    Logger.End();
                }
            }
        }

        /// <summary>
        /// The anonymous object takes its property name from the variable, so the query parameter
        /// is codigoEmpresa.
        /// </summary>
        public List<TabelaFisicaProjetosTerminais> CarregarTerminaisProjetos(int codigoEmpresa)
        {
            List<TabelaFisicaProjetosTerminais> terminais = SelectSqlNoMap<TabelaFisicaProjetosTerminais>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetosTerminais.Sql,
                new { codigoEmpresa }
            ).ToList();

            return terminais;
        }

        /// <summary>
        /// The company comes from the plugin configuration, not from a parameter.
        /// </summary>
        public TabelaFisicaVeiculoIdentificador CarregarVeiculo(string identificadorVeiculo)
        {
            TabelaFisicaVeiculoIdentificador veiculo = SelectSqlUniqueResult<TabelaFisicaVeiculoIdentificador>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculoIdentificador.Sql,
                new
                {
                    codigoEmpresa = PluginImportacaoPeldavik.Config.Configuracao.CodigoEmpresa,
                    identificadorVeiculo = identificadorVeiculo
                });
            return veiculo;
        }

        /// <summary>
        /// Looks up the vehicle bound to one row of linhas_tabelas, by that row's codigo.
        /// </summary>
        public TabelaFisicaLinhasVeiculos CarregarVeiculoAtual(TabelaFisicaLinhasTabelas tabela)
        {
            TabelaFisicaLinhasVeiculos veiculo = SelectSqlUniqueResult<TabelaFisicaLinhasVeiculos>(
                Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasVeiculos.Sql,
                new
                {
                    codigoTabela = tabela.codigo
                });
            return veiculo;
        }

        public List<TabelaFisicaVeiculos> CarregarVeiculos(int codigoEmpresa)
        {
            List<TabelaFisicaVeiculos> veiculos = SelectSqlNoMap<TabelaFisicaVeiculos>(Sql_Fb_Pg_PluginPeldavik.TabelaFisicaVeiculos.Sql, new
            {
                codigoEmpresa = codigoEmpresa
            }).ToList();
            return veiculos;
        }

        public List<TabelaVinculacaoOperacaoLinhas> CarregarVinculacoes(int codigoVinculacao, int codigoCampo)
        {
            List<TabelaVinculacaoOperacaoLinhas> vinculacoes = SelectSqlNoMap<TabelaVinculacaoOperacaoLinhas>(
                Sql_Fb_Pg_PluginPeldavik.TabelaVinculacaoOperacaoLinhas.Sql,
                new
                {
                    codigoVinculacao = codigoVinculacao,
                    codigoCampo = codigoCampo,
                    codigoEmpresa = Configuracao.CodigoEmpresa
                }).ToList();
            return vinculacoes;
        }

        public List<TabelaVinculacaoOperacaoLinhas_PorLinhas> CarregarVinculacoes_PorLinhas(int codigoVinculacao, int codigoCampo)
        {
            List<TabelaVinculacaoOperacaoLinhas_PorLinhas> vinculacoes = SelectSqlNoMap<TabelaVinculacaoOperacaoLinhas_PorLinhas>(
                Sql_Fb_Pg_PluginPeldavik.TabelaVinculacaoOperacaoLinhas_PorLinhas.Sql,
                new
                {
                    codigoVinculacao = codigoVinculacao,
                    codigoCampo = codigoCampo,
                    codigoEmpresa = Configuracao.CodigoEmpresa
                }).ToList();
            return vinculacoes;
        }

        /// <summary>
        /// Loads the company's time zones that are not deleted, links each to its shape, and builds
        /// that shape's geometry. The work runs in a session of its own, separate from the write
        /// transaction.
        /// </summary>
        public List<fusos_horarios> CarregarFusos(int codigoEmpresa)
        {
            List<fusos_horarios> fusos = new List<fusos_horarios>();
            using (var session = PluginImpPeldavikSessionFactory.AbrirSession())
            {
                var futureFusos =
                     from x in session.Query<fusos_horarios>()
                     where x.codigoempresa == codigoEmpresa
                        && x.apagado == "F"
                     select x;

                // ToList on the future runs the query at once, because the next query needs the
                // shape codes it returns.
                fusos = futureFusos.ToFuture().ToList();

                List<int> codigosFormas = fusos.Select(x => x.codigoforma).ToList();
                // Contains becomes an IN filter on the shape codes. FetchMany loads
                // FormasCoordenadas in the same query, so the collection is filled before the
                // session is disposed.
                var futureFormas = from x in session.Query<Forma>().FetchMany(x => x.FormasCoordenadas)
                                   where x.apagado == "F"
                                      && codigosFormas.Contains(x.codigo)
                                   select x;


                List<Forma> formasOficial = futureFormas.ToFuture().ToList();

                fusos.ForEach(x =>
                {
                    // A time zone whose shape is deleted or absent gets null here.
                    x.forma = formasOficial.Where(b => b.codigo == x.codigoforma).FirstOrDefault();
                });
                // Such a time zone can contain no point, so it is left out.
                fusos.RemoveAll(x => x.forma == null);
            }
            //Preenche informações da forma.
            fusos.ForEach(x =>
            {
                // Runs after the session is disposed, so it works only with what the two queries
                // loaded.
                x.forma.CriarGForma();
            });

            return fusos;
        }

        /// <summary>
        /// Returns the table's repositories that are not deleted and have at least one live child
        /// in repformas. Each child carries its shape with coordinates, and the children are loaded
        /// in batches of at most 1000 shape codes.
        /// </summary>
        public List<TabVertRepositorio> CarregarRepFormas_Formas(int codigoTabela)
        {
            var repFormas = new List<TabVertRepositorio>();
            using (var session = PluginImpPeldavikSessionFactory.AbrirSession())
            {
                var futureRepFormas =
                     from x in session.Query<TabVertRepositorio>()
                     where x.codigo_tabela == codigoTabela
                        && x.apagado == "F"
                        && x.repformas.Any(a => a.apagado == "F")
                     select x;

                // Queues a future query that fetches repformas eagerly. Enumerating the future at
                // the next step sends both queued queries together, so the repositories returned
                // already have their children loaded in this session.
                futureRepFormas.FetchMany(x => x.repformas).ToFuture();

                repFormas = futureRepFormas.ToFuture().ToList();

                repFormas.ForEach(x =>
                {
                    // The query only asked that some child be live; deleted children are dropped
                    // here in memory.
                    x.repformas = x.repformas.Where(a => a.apagado == "F").ToList();
                });

                // The list can hold repeated codes, since several children may point to one shape.
                var codigosFormas = repFormas.SelectMany(x => x.repformas.Select(a => a.codigo_forma)).ToList();
                var formas = new List<Forma>();
                // Shape codes are queried 1000 at a time, so no single IN list grows past that
                // size. Example: 2500 codes run batches of 1000, 1000 and 500.
                while (!(codigosFormas.Count < 1))
                {
                    var listaCodigos = codigosFormas.Take(1000).ToList();
                    var futureFormas = from x in session.Query<Forma>().FetchMany(x => x.FormasCoordenadas)
                                       where listaCodigos.Contains(x.codigo)
                                          && x.apagado == "F"
                                       select x;

                    var formasOficial = futureFormas.ToFuture().ToList();

                    formas.AddRange(formasOficial);
                    // Each taken code removes its first occurrence, which shrinks the list by the
                    // batch size on each pass; a null code would make .Value throw.
                    listaCodigos.ForEach(item => codigosFormas.Remove(item.Value));
                }

                repFormas.ForEach(x =>
                {
                    x.repformas.ToList().ForEach(a =>
                    {
                        // A child whose shape is deleted or was not found gets null.
                        a.forma = formas.Where(b => b.codigo == a.codigo_forma).FirstOrDefault();
                    });
                });
            }
            return repFormas;
        }

        /// <summary>
        /// Soft delete: the alarm row stays, with status set to 'D'.
        /// </summary>
        public void DeletarAlarme(int alarme)
        {
            #region QUERY_02
            string sql = @"
            update veiculos_alarmes
               set status = :status
             where codigo = :codigo
            ";
            #endregion

            m_ConexaoFisica.CreateSQLQuery(sql)
                           .SetParameter("codigo", alarme)
                           .SetParameter("status", "D")
                           .ExecuteUpdate();
        }

        /// <summary>
        /// Soft delete: the operation row stays, with apagado set to 'T'.
        /// </summary>
        public void DeletarOperacao(int operacao)
        {
            #region QUERY_02
            string sql = @"
            update veiculos_operacao_realizada
               set apagado = :apagado
             where codigo = :codigo
            ";
            #endregion

            m_ConexaoFisica.CreateSQLQuery(sql)
                           .SetParameter("codigo", operacao)
                           .SetParameter("apagado", "T")
                           .ExecuteUpdate();
        }

        /// <summary>
        /// True when the lookup by company, line, table, journey and execution date returns any
        /// row.
        /// </summary>
        public Boolean ExisteLinhaTabela(TabelaFisicaLinhasTabelas tabela)
        {
            List<TabelaFisicaValidarLinhaTabela> linhas =
                SelectSqlNoMap<TabelaFisicaValidarLinhaTabela>(
                    Sql_Fb_Pg_PluginPeldavik.TabelaFisicaValidarLinhaTabela.Sql,
                    new
                    {
                        codigoEmpresa = tabela.codigo_empresa,
                        linha = tabela.identificador_linha,
                        tabela = tabela.identificador_tabela,
                        jornada = tabela.identificador_jornada,
                        execucao = tabela.data_execucao
                    }
                ).ToList();
            return linhas.Count > 0;
        }

        /// <summary>
        /// The end time written is the local clock at the moment of the call, not a value from
        /// tabela. Cancelar maps to 'T' or 'F', and the finish type is always FinalizacaoSistema.
        /// </summary>
        public void FinalizarTabela(LinhaTabelaEntity tabela)
        {
            #region QUERY_02
            string sql = @"
            update linhas_tabelas
               set data_hora_fim_realizado = :data_hora_fim_realizado,
                   cancelado = :cancelado,
                   status_integracao = :status_integracao,
                   atualizado = :atualizado,
                   tipo_fim_realizado = :tipo_fim_realizado
             where codigo = :codigo
            ";
            #endregion

            m_ConexaoFisica.CreateSQLQuery(sql)
                           .SetParameter("codigo", tabela.Codigo)
                           .SetParameter("data_hora_fim_realizado", DateTime.Now)
                           .SetParameter("cancelado", tabela.Cancelar ? "T" : "F")
                           .SetParameter("status_integracao", (int)TipoStatusIntegracaoFCV.Sucesso)
                           .SetParameter("atualizado", "T")
                           .SetParameter("tipo_fim_realizado", (int)TipoFinalPrevisto.FinalizacaoSistema)
                           .ExecuteUpdate();
        }

        public void AtualizarControleRoutes(string codigolinha, string codigotabela, string codigojornada, int codigoLTJ)
        {
            // codigoLTJ and today's local date, formatted as dd.MM.yyyy, are written into the SQL
            // text; the other values are bound parameters. Only rows whose DATA_EXECUCAO is the
            // current day are changed.
            string sql = @"UPDATE CONTROLE_ROUTES
                        SET
                        CODIGOLINHATABELAJORNADA =" + codigoLTJ.ToString() + @"
                        WHERE
                        DATA_EXECUCAO = '" + DateTime.Now.ToString("dd.MM.yyyy") + @"'
                        AND
                        CODIGOLINHA = :codigolinha
                        AND
                        CODIGOTABELA  = :codigotabela
                        AND
                        CODIGOJORNADA  = :codigojornada;";

            m_ConexaoFisica.CreateSQLQuery(sql)
                           .SetParameter("codigolinha", codigolinha)
                           .SetParameter("codigotabela", codigotabela)
                           .SetParameter("codigojornada", codigojornada)
                           .ExecuteUpdate();

        }

        /// <summary>
        /// lote must not be null, since its Codigo and ChaveEstrangeira are read directly;
        /// codigoRegistro may be null.
        /// </summary>
        public void GravarLog(LoteEntity lote, int? codigoRegistro, string mensagem, TipoInconformidade tipo, Boolean bloqueante)
        {
            TabelaFisicaLogs log = new TabelaFisicaLogs();

            log.codigo_controle = lote.Codigo;
            log.lote = lote.ChaveEstrangeira;
            log.mensagem = mensagem;
            // A blocking inconformity is logged at level 'E', any other at 'I'.
            log.nivel = bloqueante ? "E" : "I";
            log.codigo_tipo = (int)tipo;
            log.datahora = DateTime.Now;
            log.codigo_origem = codigoRegistro;

            m_ConexaoFisica.Save(log);
        }
        #endregion

        /// <summary>
        /// Each Inserir member saves on the shared session, so IniciarTransacao must have run; the
        /// rows are committed by AplicarTransacao.
        /// </summary>
        public void InserirCobrador(TabelaFisicaLinhasCobradores cobrador)
        {
            m_ConexaoFisica.Save(cobrador);
        }

        public void InserirCoordenadaItinerario(TabelaFisicaLinhasItinerariosCoordenadas coordenada)
        {
            m_ConexaoFisica.Save(coordenada);
        }

        public void InserirEnlace(TabelaFisicaEnlaces enlace)
        {
            m_ConexaoFisica.Save(enlace);
        }

        public void InserirEnlaceItinerario(TabelaFisicaEnlacesItinerarios itinerario)
        {
            m_ConexaoFisica.Save(itinerario);
        }

        public void InserirLinhaTabelaJornada(LinhasTabelasJornadas linhastabelasjornadas)
        {
            m_ConexaoFisica.Save(linhastabelasjornadas);
        }

        public void InserirLinhaJornadaEnlace(LinhasJornadasEnlaces linhasjornadasenlaces)
        {
            m_ConexaoFisica.Save(linhasjornadasenlaces);
        }
        public void InserirItinerario(TabelaFisicaLinhasItinerarios itinerario)
        {
            m_ConexaoFisica.Save(itinerario);
        }

        public void InserirLinha(TabelaFisicaLinhasTabelas linha)
        {
            // The insertion time is set from the local clock just before the save, whatever value
            // the caller put there.
            linha.data_hora_insercao = DateTime.Now;
            m_ConexaoFisica.Save(linha);
        }

        public void InserirTabelaRepositorio(TabelaVerticalRegistrosTabela TabelaRepositorio)
        {
            m_ConexaoFisica.Save(TabelaRepositorio);
        }

        public void InserirLinhaGrupo(TabelaFisicaLinhasGrupoInsert insert)
        {
            m_ConexaoFisica.Save(insert);
        }

        public void InserirLinhaPlanejamento(TabelaFisicaLinhasInsert insert)
        {
            m_ConexaoFisica.Save(insert);
        }

        public void InserirMotorista(TabelaFisicaLinhasMotorista motorista)
        {
            m_ConexaoFisica.Save(motorista);
        }

        public void InserirOperacao(TabelaFisicaOperacaoRealizada operacao)
        {
            m_ConexaoFisica.Save(operacao);
        }

        public void InserirProjeto(TabelaFisicaProjetos projeto)
        {
            m_ConexaoFisica.Save(projeto);
        }

        public void InserirProjetoEnlace(TabelaFisicaProjetosEnlaces projetoEnlace)
        {
            m_ConexaoFisica.Save(projetoEnlace);
        }

        public void InserirProjetoLinha(TabelaFisicaProjetosLinhas projetoLinha)
        {
            m_ConexaoFisica.Save(projetoLinha);
        }

        public void InserirProjetoTerminal(TabelaFisicaProjetosTerminais projetoTerminal)
        {
            m_ConexaoFisica.Save(projetoTerminal);
        }

        public void InserirRegistro(TabelaVerticalRegistrosTabela registro)
        {
            m_ConexaoFisica.Save(registro);
        }

        public void InserirTerminal(TabelaFisicaLinhasTerminais terminal)
        {
            m_ConexaoFisica.Save(terminal);
        }

        public void InserirTerminalLinha(TabelaFisicaLinhasEntidades ent)
        {
            m_ConexaoFisica.Save(ent);

        }

        public void InserirVeiculo(TabelaFisicaLinhasVeiculos veiculo)
        {
            m_ConexaoFisica.Save(veiculo);

        }

        public void InserirTerminalTabelaVertical(TabelaVerticalRegistrosTabela terminal)
        {
            m_ConexaoFisica.Save(terminal);
        }

        public int ProximoCodigoItinerario()
        {
            // The generator template is filled with this entity's increment name, and the single
            // value returned is converted to int. This one uses the increment of
            // TabelaFisicaLinhasEntidades.
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasEntidades.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoTabelaRepositorio()
        {
           // Uses the same increment as ProximoCodigoRepositorio, so both draw codes from one
           // sequence.
           string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaVerticalRegistrosTabela.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoLinhaFisica()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasInsert.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoLinhaTabela()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaLinhasTabelas.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoProjeto()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetos.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoProjetoEnlace()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetosEnlaces.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoProjetoLinha()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetosLinhas.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoProjetoTerminal()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaProjetosTerminais.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        public int ProximoCodigoRepositorio()
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaVerticalRegistrosTabela.Increment);
            return Convert.ToInt32(SelectSqlUniqueResult(sql, null));
        }

        /// <summary>
        /// Queues the operation for reprocessing. It takes a new key from the generator of
        /// TabelaFisicaOperacaoRealizada, logs both codes, and saves a reprocess row that points to
        /// the operation, with processado 'F'.
        /// </summary>
        public void ReprocessarOperacao(int codigoOperacao)
        {
            string sql = string.Format(IncrementaSequence_Generator.Sql, Sql_Fb_Pg_PluginPeldavik.TabelaFisicaOperacaoRealizada.Increment);
            int codigoReprocessar = Convert.ToInt32(SelectSqlUniqueResult(sql, null));
            Logger.Log(string.Format("ReprocessarOperacao {0}, PK {1}", codigoOperacao, codigoReprocessar));

            TabelaFisicaOperacoesRealizadasReprocessar reprocessar = new TabelaFisicaOperacoesRealizadasReprocessar()
            {
                codigo = codigoReprocessar,
                codigo_veiculos_op_real = codigoOperacao,
                processado = "F"
            };
            // Saved on the shared session, so the row is stored only when the current transaction
            // is committed.
            m_ConexaoFisica.Save(reprocessar);
        }

    }

}
