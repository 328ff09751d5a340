/*
 * Imports a batch of vertical tables into the database and returns the new control-batch code, or
 * -1 when the batch is rejected or fails before commit. ReceberLote drops null tables, logs the
 * batch, optionally calls the routes planning importer, and then runs everything else under
 * DAWrapperImportador.Sync. Inside the lock it connects, validates, loads metadata, optionally
 * adds garage records, creates the control batch, inserts records and their indices in one
 * transaction, commits, and finally runs table scripts and requested reprocessing. The fields
 * m_Lote, m_RegistroAtual and m_IndiceRegistrosAssociacao hold per-call state that
 * InserirRegistros and its helpers share. The Converter overloads turn pipe-delimited rows into
 * the LoteExportacao shape that ReceberLote takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Model;
using TabelasVerticais.Entity;
using TabelasVerticais.API;
using ImportadorDA.Model.Entity;
using ImportadorTabVertRepositorio = ImportadorDA.Model.Sql_Fb_Pg_Import.ImportadorTabVertRepositorio;

namespace ImportadorDA.Controller
{
    /// <summary>
    /// Implements IPluginHost, so scripts run after a commit can call back into this instance
    /// through PluginHost.Host, for example to read CarregarTabelaFisica.
    /// </summary>
    public class ImportadorController : IPluginHost
    {

        /// <summary>
        /// json holds each planning line's Enlaces for ExecutarScripts, and jsonLote the whole
        /// batch after null tables are dropped; both keep their values between calls until
        /// overwritten.
        /// </summary>
        string json, jsonLote;

        /// <summary>
        /// Control batch created in the current transaction; its Codigo becomes the return value
        /// and the CodigoControle of every inserted record.
        /// </summary>
        TabelasVerticais.Entity.LoteEntity m_Lote;
        /// <summary>
        /// 1-based position of the record being inserted within its table, reset per table and used
        /// only in the missing-master message; the third record of a table reports "3".
        /// </summary>
        int m_RegistroAtual;
        /// <summary>
        /// Maps association code to a map from field value to the parent field with that value, so
        /// detail records can find their master's entity code; rebuilt on each call and set to null
        /// afterwards.
        /// </summary>
        Dictionary<int, Dictionary<string, RegistroCampoEntity>> m_IndiceRegistrosAssociacao;

        /// <summary>
        /// Importa um lote de tabelas verticais para a base de dados.
        /// </summary>
        public int ReceberLote(LoteExportacao lote, out List<String> mensagens)
        {
            Logger.Log("lote.CodigoLote = " + lote?.CodigoLote.ToString());


            // Counts null tables only for the log; the next statement removes them.
            if (lote?.Tabelas != null && lote.Tabelas.Count(x => x == null) > 0)
            {
                Logger.Log("Existem tabelas nulas");
            }


            // A null lote or table list passes on to the checks inside the try, which report it.
            lote?.Tabelas?.RemoveAll(x => x == null);



            // Both logging passes catch their own exceptions, so a null batch or table list
            // reaches the null checks inside the try instead of failing here.
            LogImportacaoCrua(lote);
            LogImportacaoSimulador(lote);

            // Planning from the integration API runs before the lock and outside the transaction,
            // and is skipped for batches that contain the vehicle or driver swap tables.
            if (lote?.Tabelas != null && (Config.Configuracao.UtilizaPlanejamentoRoutes || Config.Configuracao.UtilizaPlanejamentoColeta))
            {
                jsonLote = Newtonsoft.Json.JsonConvert.SerializeObject(lote);
                int indexVeiculo = lote.Tabelas.FindIndex(p => p.Descricao == "TROCAVEICULOIMP");
                int indexMotorista = lote.Tabelas.FindIndex(p => p.Descricao == "TROCAMOTORISTAIMP");
                if (indexVeiculo == -1 && indexMotorista == -1)
                {
                    Logger.Log("Buscando Planejamento na Api de Integracao");
                    new DalnoliaRoutes.ImportadorApiRoutes(lote);
                }
            }

            Logger.Start(this, "ReceberLote");

            // Holds the lock for the whole import, so calls cannot interleave their per-call
            // fields or the static table caches cleared in the finally block.
            lock (DAWrapperImportador.Sync)
            {
                using (var DAO = DAWrapperImportador.Instancia)
                {
                    // mensagens is assigned only here, so every return path, including -1 inside
                    // the try, hands the caller a list.
                    mensagens = new List<string>();
                    m_IndiceRegistrosAssociacao = new Dictionary<int, Dictionary<string, RegistroCampoEntity>>();
                    // Cleared so that a failure before CriarLote does not touch the previous batch.
                    m_Lote = null;
                    // Records whether the commit succeeded, which decides in the catch block
                    // whether the batch is reported as failed.
                    bool aplicada = false;

                    try
                    {

                        #region Conectar e Iniciar Transação

                        DAO.ConectarBaseFisica(Config.Configuracao.ConexaoFisica);

                        // Checked after connecting so the finally block's disconnect always has an
                        // open connection to close.
                        if (lote == null)
                        {
                            mensagens.Add("O objeto lote recebido é nulo.");
                            return -1;
                        }

                        // Only positive codes are checked against stored batches; zero, as the
                        // string Converter sets, and negative codes skip the duplicate check.
                        if (lote.CodigoLote > 0)
                        {
                            if (!ValidarLoteRepetido(DAO, lote))
                            {
                                mensagens.Add("Lote já importado (" + lote.CodigoLote.ToString() + ").");
                                return -1;
                            }
                        }

                        if (!ValidarLoteVazio(DAO, lote))
                        {
                            mensagens.Add("Lote vazio.");
                            return -1;
                        }

                        #endregion


                        // Loads tables, associations, indices and scripts for the configured
                        // company; ExtrairGaragens and the validator below run after this.
                        if (!CarregarMetadados(DAO, mensagens))
                        {
                            return -1;
                        }

                        // Runs before validation, so the garage records it adds to the terminals
                        // table are validated and inserted like any other record.
                        if (Config.Configuracao.Utiliza_Garagens) ExtrairGaragens(lote);


                        if (!new ValidadorTabelasController().ValidarLote(lote, mensagens))
                        {
                            return -1;
                        }

                        // Faz cópia do ponteiro para utilização no evento da event queue
                        var tabelas = lote.Tabelas;

                        // A negative code loads the stored records of that batch into the
                        // association index, so detail records in this batch can bind to masters
                        // imported earlier.
                        if (lote.CodigoLote < 0) CarregarRegistrosAnteriores(DAO, lote);
                        
                        Logger.Debug("Iniciando a transação...");
                        // Everything from CriarLote to AplicarTransacao runs in this transaction
                        // and is rolled back by the catch block on failure.
                        DAO.ReiniciarTransacao();

                        // Cria um novo lote de controle
                        m_Lote = this.CriarLote(DAO, lote);

                        // Início - processamento do Planejamento
                        json = null;
                        // Repeats the swap-table check from before the lock; here the terminals
                        // importer receives the open DAO, so its work joins this transaction.
                        if (Config.Configuracao.UtilizaPlanejamentoRoutes || Config.Configuracao.UtilizaPlanejamentoColeta)
                        {
                            int indexVeiculo = lote.Tabelas.FindIndex(p => p.Descricao == "TROCAVEICULOIMP");
                            int indexMotorista = lote.Tabelas.FindIndex(p => p.Descricao == "TROCAMOTORISTAIMP");
                            if (indexVeiculo == -1 && indexMotorista == -1)
                            {
                                new DalnoliaRoutes.ImportadorTerminaisController(DAO, lote);
                                if (lote.Linhas != null)
                                {
                                    var LinhasEnlace = lote.Linhas.Select(x => x.Enlaces).ToList();
                                    // json holds one Enlaces entry per line and is passed to every
                                    // script in ExecutarScripts. If this branch does not run, json
                                    // stays null for this batch.
                                    json = Newtonsoft.Json.JsonConvert.SerializeObject(LinhasEnlace);
                                }
                            }
                        }
                        // Fim - processamento do Planejamento
                        ReplicadorController.Instancia.Enfileirar(m_Lote, lote);


                        // The session dictionary survives between calls and maps each table code
                        // to the last control batch that imported it, so a later batch overwrites
                        // earlier entries for the same table.
                        if (!PluginSharedMemory.Session.ContainsKey("TABELAS_LOTE"))
                        {
                            PluginSharedMemory.Session["TABELAS_LOTE"] = new Dictionary<int, TabelasVerticais.Entity.LoteEntity>();
                        }

                        var dictTabelasLote = (Dictionary<int, TabelasVerticais.Entity.LoteEntity>)PluginSharedMemory.Session["TABELAS_LOTE"];

                        List<TabelaEntity> _tab = new List<TabelaEntity>();

                        // Uses each table's TabelaReal, so this fails with an exception, which the
                        // catch handles, if a table has none.
                        tabelas.ForEach(x =>
                        {
                            _tab.Add(x.TabelaReal);
                            dictTabelasLote[x.TabelaReal.Codigo] = m_Lote;
                        });
                        DAO.AssociarTabelasLote(m_Lote, _tab);


                        // Any record that fails to insert makes the whole batch return -1 without
                        // committing, and the finally block disconnects.
                        if (!InserirRegistros(DAO, tabelas, mensagens))
                        {
                            return -1;
                        }

                        Logger.Log("Aplicando a transação.");
                        // aplicada is set only after this returns, so an exception during the
                        // commit still counts as a failed batch.
                        DAO.AplicarTransacao();
                        aplicada = true;


                        // Cleared before the scripts run, so only batch codes that these scripts
                        // store under this key get reprocessed below.
                        PluginSharedMemory.Session["LotesReprocessar"] = null;

                        // Scripts run after the commit, so a script failure cannot undo the
                        // imported data; the catch still logs it and adds a message.
                        PluginHost.Host = this;
                        ExecutarScripts(tabelas, mensagens);

                        // Each listed batch code is reprocessed in order with a new
                        // ReprocessadorController, still inside the lock.
                        if (PluginSharedMemory.Session["LotesReprocessar"] != null && PluginSharedMemory.Session["LotesReprocessar"] is List<int>)
                        {
                            List<int> Lotes = (List<int>)PluginSharedMemory.Session["LotesReprocessar"];
                            foreach (int l in Lotes)
                            {
                                ReprocessadorController RP = new ReprocessadorController();
                                RP.Reprocessar(l, true);
                            }
                        }

                        // Cleared again so a list left by this batch is not reprocessed by the
                        // next call.
                        PluginSharedMemory.Session["LotesReprocessar"] = null;

                    }
                    catch (Exception ex)
                    {
                        // CancelarTransacao is also called when the exception came after the
                        // commit, from scripts or reprocessing.
                        Logger.Error(ex); DAO.CancelarTransacao();
                        mensagens.Add("Erro no recebimento do lote: " + ex.GetType().Name);
                        // Before the commit the batch failed (-1); after it, its data stay
                        // stored and it keeps its code.
                        if (!aplicada)
                        {
                            // When the exception happened before CriarLote, m_Lote is still null,
                            // so an empty entity is created only to carry the -1.
                            m_Lote = m_Lote ?? new TabelasVerticais.Entity.LoteEntity();
                            m_Lote.Codigo = -1;
                        }
                    }
                    finally
                    {
                        // Runs on every path, including the early -1 returns, so the connection
                        // and the static TabelaEntity caches never carry over to the next call.
                        DAO.DesconectarBaseFisica();
                        TabelaEntity.Tabelas.Clear();
                        TabelaEntity.Cache.Clear();
                        m_IndiceRegistrosAssociacao = null;
                        Logger.End();
                    }
                }
            }
            // Reached only after the try finished or the catch ran, so m_Lote is set here: the new
            // batch code, or -1 for a failure before commit.
            return m_Lote.Codigo;
        }

        /// <summary>
        /// Writes every table, field name and value, one per log line; an exception, such as a null
        /// batch, list or record, is logged and stops the pass.
        /// </summary>
        private static void LogImportacaoCrua(LoteExportacao lote)
        {
            try
            {
                foreach (TabelaExportacao tabela in lote.Tabelas)
                {
                    Logger.Log("Tab.Descricao = " + tabela.Descricao);
                    Logger.Log(" - Qtde campos = " + tabela.Campos.Count.ToString());
                    foreach (string campo in tabela.Campos)
                        Logger.Log("Campo = " + campo);
                    Logger.Log(" --- Qtde Registros = " + tabela.Registros.Count.ToString());

                    for (int r = 0; r < tabela.Registros.Count; r++)
                    {
                        Logger.Log(" ------------- Registro = " + r.ToString());
                        Logger.Log(" ------------- Qtde Valores = " + tabela.Registros[r].Valores.Count.ToString());
                        foreach (ValorCampo valor in tabela.Registros[r].Valores)
                        {
                            Logger.Log("Sequencia = " + valor.Sequencia.ToString());
                            Logger.Log("Valor = " + valor.Valor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Logs each table's field names comma-joined and each record as values joined by "|", the
        /// row format the Converter overloads split.
        /// </summary>
        private static void LogImportacaoSimulador(LoteExportacao lote)
        {
            Logger.Log("");
            Logger.Log(" --------------- LogImportacaoSimulador --------------- ");
            try
            {
                foreach (TabelaExportacao tabela in lote.Tabelas)
                {
                    Logger.Log("Tab.Descricao = " + tabela.Descricao);
                    Logger.Log(string.Join(",", tabela.Campos.ToArray()));

                    for (int r = 0; r < tabela.Registros.Count; r++)
                    {
                        // Builds the row with a separator between values only; values "A", "", "C"
                        // give "A||C".
                        string registroLog = "";

                        for (int v = 0; v < tabela.Registros[r].Valores.Count; v++)
                        {
                            registroLog += tabela.Registros[r].Valores[v].Valor;
                            if (v < tabela.Registros[r].Valores.Count - 1) registroLog += "|";
                        }
                        Logger.Log(registroLog);
                    }
                    Logger.Log("");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            Logger.Log(" --------------- LogImportacaoSimulador --------------- ");
            Logger.Log("");
        }

        /// <summary>
        /// For each line in the lines table, adds garage departure and return records to that
        /// line's terminal records, built by copying the first or last terminal record and
        /// overwriting its garage, time and direction values.
        /// </summary>
        private void ExtrairGaragens(LoteExportacao lote)
        {
            // Reads TabelaEntity.Tabelas, so it must run after CarregarMetadados and before the
            // finally block empties that cache.
            TabelaEntity TabelaLT = TabelaEntity.Tabelas.FirstOrDefault(x => x.Codigo == Config.Configuracao.LoteController.CodigoTabelaLinhasLote);
            TabelaEntity TabelaLTM = TabelaEntity.Tabelas.FirstOrDefault(x => x.Codigo == Config.Configuracao.LoteController.CodigoTabelaTerminaisLote);

            TabelaExportacao tabelaLT = lote.Tabelas.FirstOrDefault(x => x.Descricao == TabelaLT.Descricao);
            TabelaExportacao tabelaLTM = lote.Tabelas.FirstOrDefault(x => x.Descricao == TabelaLTM.Descricao);


            // Without both the lines table and the terminals table in the batch there is nothing
            // to extend.
            if (tabelaLT == null || tabelaLTM == null) return;

            int indiceCodigoRegistroLT = this.GetIndiceCampo(tabelaLT, "CODIGO");
            int indiceGaragemSaida = this.GetIndiceCampo(tabelaLT, "GARAGEMSAIDA");
            int indiceGaragemRecolhida = this.GetIndiceCampo(tabelaLT, "GARAGEMRECOLHIDA");
            int indiceAcrescimoAntes = this.GetIndiceCampo(tabelaLT, "ACRESCIMOANTES");
            int indiceAcrescimoDepois = this.GetIndiceCampo(tabelaLT, "ACRESCIMODEPOIS");

            // The four garage fields are required; the code field and the terminal fields are not
            // checked, and a -1 index there throws when a record is read.
            if (indiceGaragemSaida < 0 || indiceGaragemRecolhida < 0 || indiceAcrescimoAntes < 0 || indiceAcrescimoDepois < 0) return;

            int indiceCodigoRegistroLTM = this.GetIndiceCampo(tabelaLTM, "CODIGOLINHAS");
            int indiceHorarioSAIDA = this.GetIndiceCampo(tabelaLTM, "HORAPREVISTACHEGADA");
            int indiceHorarioENTRADA = this.GetIndiceCampo(tabelaLTM, "HORAPREVISTASAIDA");
            int indiceSentido = this.GetIndiceCampo(tabelaLTM, "SENTIDO");

            foreach (RegistroTabela registroLT in tabelaLT.Registros)
            {
                Logger.Log("valorCodigoRegistroLT = " + registroLT.Valores[indiceCodigoRegistroLT].Valor);
                string valorCodigoRegistroLT = registroLT.Valores[indiceCodigoRegistroLT].Valor;
                Logger.Log("valorGaragemSaida = " + registroLT.Valores[indiceGaragemSaida].Valor);
                string valorGaragemSaida = registroLT.Valores[indiceGaragemSaida].Valor;
                Logger.Log("valorGaragemEntrada = " + registroLT.Valores[indiceGaragemRecolhida].Valor);
                string valorGaragemEntrada = registroLT.Valores[indiceGaragemRecolhida].Valor;
                Logger.Log("valorAcrescimoAntes = " + registroLT.Valores[indiceAcrescimoAntes].Valor);
                // -1 means no value: a blank value keeps -1 and adds no departure record, while a
                // value that fails TryParse becomes 0, which the default rule below can replace.
                int valorAcrescimoPrimeiro = -1;
                if (!string.IsNullOrEmpty(registroLT.Valores[indiceAcrescimoAntes].Valor.Trim()))
                {
                    int.TryParse(registroLT.Valores[indiceAcrescimoAntes].Valor, out valorAcrescimoPrimeiro);
                }
                Logger.Log("valorAcrescimoDepois = " + registroLT.Valores[indiceAcrescimoDepois].Valor);
                int valorAcrescimoSegundo = -1;
                // Unlike the departure value, this one is not trimmed, so "  " goes to TryParse,
                // becomes 0 and can take the configured default.
                if (!string.IsNullOrEmpty(registroLT.Valores[indiceAcrescimoDepois].Valor))
                {
                    int.TryParse(registroLT.Valores[indiceAcrescimoDepois].Valor, out valorAcrescimoSegundo);
                }

                // Terminal records belong to a line when their CODIGOLINHAS value equals the
                // line's CODIGO value as text.
                List<RegistroTabela> registrosTerminais = tabelaLTM.Registros.Where(x => x.Valores[indiceCodigoRegistroLTM].Valor == valorCodigoRegistroLT).ToList();
                if (registrosTerminais.Count <= 0)
                {
                }
                else
                {

                    // Only an explicit or unparsable 0 takes the configured default; -1 stays and
                    // skips the record.
                    if (valorAcrescimoPrimeiro == 0 && Config.Configuracao.Utiliza_ValorPadraoAcrescimoGaragens) valorAcrescimoPrimeiro = Config.Configuracao.GaragensValorAcrescimoPadrao;

                    int indiceLINHAORIGEM = GetIndiceCampo(tabelaLTM, "LINHAORIGEM");

                    // Needs a garage value and a positive number of minutes.
                    if (!string.IsNullOrEmpty(valorGaragemSaida.Trim()) && valorAcrescimoPrimeiro > 0)
                    {
                        // The departure record's time is that many minutes before the first
                        // terminal's time; first time 08:00 and 15 minutes give 07:45.
                        DateTime horarioSaidaFirst = DateTime.Parse(registrosTerminais.First().Valores[indiceHorarioSAIDA].Valor);
                        DateTime horarioEntradaFirst = horarioSaidaFirst.AddMinutes(-valorAcrescimoPrimeiro);

                        RegistroTabela registroSaida = registrosTerminais.FirstOrDefault();
                        RegistroTabela registroEntrada = new RegistroTabela();
                        registroEntrada.Valores = new List<ValorCampo>();
                        for (int i = 0; i < registroSaida.Valores.Count; i++)
                        {
                            ValorCampo valor = new ValorCampo();
                            valor.Sequencia = registroSaida.Valores[i].Sequencia;
                            valor.Valor = registroSaida.Valores[i].Valor;
                            // Value positions are fixed by Sequencia: 2 takes the garage, 3 and 4
                            // take the computed time, and the direction, which is 5 or 6 depending
                            // on whether LINHAORIGEM exists, takes "G".
                            if (valor.Sequencia == 2) valor.Valor = valorGaragemSaida;
                            if (valor.Sequencia == 3) valor.Valor = horarioEntradaFirst.ToString();
                            if (valor.Sequencia == 4) valor.Valor = horarioEntradaFirst.ToString();

                            if (indiceLINHAORIGEM >= 0)
                            {
                                if (valor.Sequencia == 5) valor.Valor = registroSaida.Valores[i].Valor;
                                if (indiceSentido >= 0 && valor.Sequencia == 6) valor.Valor = "G";
                            }
                            else
                            {
                                if (indiceSentido >= 0 && valor.Sequencia == 5) valor.Valor = "G";
                            }
                            registroEntrada.Valores.Add(valor);
                        }
                        // Inserted at the front, so the later Last() used for the return record
                        // still reads the last real terminal record.
                        registrosTerminais.Insert(0, registroEntrada);
                    }

                    if (valorAcrescimoSegundo == 0 && Config.Configuracao.Utiliza_ValorPadraoAcrescimoGaragens) valorAcrescimoSegundo = Config.Configuracao.GaragensValorAcrescimoPadrao;

                    if (!string.IsNullOrEmpty(valorGaragemEntrada.Trim()) && valorAcrescimoSegundo > 0)
                    {
                        // The return record's time is minutes after the last terminal's time;
                        // 18:30 plus 10 minutes gives 18:40.
                        DateTime horarioSaidaLast = DateTime.Parse(registrosTerminais.Last().Valores[indiceHorarioENTRADA].Valor);
                        DateTime horarioEntradaLast = horarioSaidaLast.AddMinutes(valorAcrescimoSegundo);

                        RegistroTabela registroSaida = registrosTerminais.LastOrDefault();
                        RegistroTabela registroEntrada = new RegistroTabela();
                        registroEntrada.Valores = new List<ValorCampo>();
                        for (int i = 0; i < registroSaida.Valores.Count; i++)
                        {
                            ValorCampo valor = new ValorCampo();
                            valor.Sequencia = registroSaida.Valores[i].Sequencia;
                            valor.Valor = registroSaida.Valores[i].Valor;
                            if (valor.Sequencia == 2) valor.Valor = valorGaragemEntrada;
                            if (valor.Sequencia == 3) valor.Valor = horarioEntradaLast.ToString();
                            if (valor.Sequencia == 4) valor.Valor = horarioEntradaLast.ToString();

                            if (indiceLINHAORIGEM >= 0)
                            {
                                if (valor.Sequencia == 5) valor.Valor = registroSaida.Valores[i].Valor;
                                if (indiceSentido >= 0 && valor.Sequencia == 6) valor.Valor = "G";
                            }
                            else
                            {
                                if (indiceSentido >= 0 && valor.Sequencia == 5) valor.Valor = "G";
                            }

                            registroEntrada.Valores.Add(valor);
                        }
                        registrosTerminais.Add(registroEntrada);
                    }

                    // Replaces the line's terminal records with the extended list, which is
                    // appended at the end of the table rather than at their old position.
                    tabelaLTM.Registros.RemoveAll(x => x.Valores[indiceCodigoRegistroLTM].Valor == valorCodigoRegistroLT);
                    tabelaLTM.Registros.AddRange(registrosTerminais);
                }
            }
        }

        /// <summary>
        /// Returns the position of the first field whose name matches exactly, case included, or -1
        /// when none does.
        /// </summary>
        private int GetIndiceCampo(TabelaExportacao tabela, string campo)
        {
            for (int indiceCampo = 0; indiceCampo < tabela.Campos.Count; indiceCampo++)
            {
                if (tabela.Campos[indiceCampo] == campo) return indiceCampo;
            }
            return -1;
        }

        /// <summary>
        /// Indexes the fields of the batch's stored records with PopularIndiceAssociacoes, which
        /// needs m_IndiceRegistrosAssociacao already created for this call.
        /// </summary>
        private void CarregarRegistrosAnteriores(IProvedorDAO DAO, LoteExportacao lote)
        {
            var registros = DAO.CarregarRegistros(lote.CodigoLote);
            foreach (var registro in registros)
            {
                foreach (var campo in registro.Registros)
                {
                    this.PopularIndiceAssociacoes(campo);
                }
            }
        }

        /// <summary>
        /// True means no stored batch has this code, so the import may go on.
        /// </summary>
        private bool ValidarLoteRepetido(IProvedorDAO DAO, LoteExportacao lote)
        {
            LoteEntity registro = DAO.CarregarLote(lote.CodigoLote);
            return registro == null;
        }

        /// <summary>
        /// False when there are no tables or when every table has no records; a null record list
        /// counts as zero.
        /// </summary>
        private bool ValidarLoteVazio(IProvedorDAO DAO, LoteExportacao lote)
        {
            if (lote.Tabelas == null || lote.Tabelas.Count == 0)
            {
                Logger.Error("Lote sem tabelas.");
                return false;
            }

            int numRegistros = 0;

            lote.Tabelas.ForEach(x => numRegistros += x.Registros != null ? x.Registros.Count : 0);
            if (numRegistros == 0)
            {
                Logger.Error("Lote sem registros.");
            }
            return numRegistros > 0;
        }

        /// <summary>
        /// The 'I' kind is passed together with the incoming batch code to create the control batch
        /// inside the open transaction.
        /// </summary>
        private TabelasVerticais.Entity.LoteEntity CriarLote(IProvedorDAO DAO, LoteExportacao lote)
        {
            return DAO.InserirNovoLote(lote.CodigoLote, 'I');
        }

        /// <summary>
        /// Any failure while loading metadata becomes a single connection message and a false
        /// result, so ReceberLote returns -1 before starting the transaction.
        /// </summary>
        private bool CarregarMetadados(IProvedorDAO DAO, List<string> mensagens)
        {
            Logger.Start(this, "CarregarMetadados");
            try
            {
                Logger.Debug("Carregando as tabelas.");
                DAO.CarregarTabelas(Config.Configuracao.CodigoEmpresa_Planejamento);

                Logger.Debug("Carregando as associações.");
                DAO.CarregarAssociacoes(Config.Configuracao.CodigoEmpresa_Planejamento);

                Logger.Debug("Carregando os índices.");
                DAO.CarregarIndices(Config.Configuracao.CodigoEmpresa_Planejamento);

                Logger.Debug("Carregando os scripts.");
                DAO.CarregarScripts(Config.Configuracao.CodigoEmpresa_Planejamento);
                return true;
            }
            catch (Exception ex)
            {
                mensagens.Add("Falha ao comunicar com o banco de dados.");
                Logger.Error(ex);
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Runs each script at most once per batch even when several tables share it, in table
        /// order; a script runs only when Iniciar succeeds, and each gets the control batch and
        /// json.
        /// </summary>
        private bool ExecutarScripts(List<TabelaExportacao> tabelas, List<string> mensagens)
        {
            bool retorno = true;

            // Keyed by script code, so a script shared by two tables runs with the first table
            // that lists it.
            Dictionary<int, bool> scriptsProcessados = new Dictionary<int, bool>();
            foreach (TabelaExportacao tabela in tabelas)
            {
                foreach (ScriptEntity script in tabela.TabelaReal.Scripts)
                {
                    if (scriptsProcessados.ContainsKey(script.Codigo))
                        continue;

                    scriptsProcessados[script.Codigo] = true;
                    using (ScriptController controller = new ScriptController(script))
                    {
                        if (controller.Iniciar(mensagens))
                        {
                            controller.ProcessarLoteImportado(m_Lote, mensagens, json);
                        }
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Inserts tables in batch order and their records in order; master tables must come before
        /// their detail tables unless the masters were loaded by CarregarRegistrosAnteriores.
        /// </summary>
        private bool InserirRegistros(IProvedorDAO DAO, List<TabelaExportacao> tabelas, List<string> mensagens)
        {
            Logger.Start(this, "InserirRegistros");
            bool retorno = true;

            try
            {
                foreach (TabelaExportacao tabela in tabelas)
                {
                    m_RegistroAtual = 0;
                    foreach (RegistroTabela registro in tabela.Registros)
                    {
                        m_RegistroAtual++;
                        RegistroHorizontalEntity registroReal = this.InserirRegistro(DAO, tabela, registro, mensagens);

                        // A null result means a detail record had no master; insertion goes on so
                        // that every such message is collected, but the batch then fails.
                        if (registroReal != null)
                        {
                            // Index entries are written only for vertical tables.
                            if (!tabela.TabelaReal.Fisica)
                                this.InserirIndices(DAO, registroReal);
                        }
                        else
                        {
                            retorno = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retorno = false;
                Logger.Error(ex);
                mensagens.Add("Erro ao gravar os dados na base: " + ex.GetType().Name);
            }
            finally
            {
                Logger.End();
            }

            return retorno;
        }

        /// <summary>
        /// Builds one index entry per index on the record's table and saves them together; any
        /// exception is logged and passed up, failing the batch.
        /// </summary>
        private void InserirIndices(IProvedorDAO DAO, RegistroHorizontalEntity registro)
        {
            try
            {
                Dictionary<int, IndiceTabelaEntity> dictIndicesTabela = new Dictionary<int, IndiceTabelaEntity>();
                registro.Tabela.Indices.ForEach(x => dictIndicesTabela[x.Codigo] = x);

                // Maps field code to field value so each index can look up its fields.
                Dictionary<int, RegistroCampoEntity> hashCampos = registro.GetHashCampos();

                registro.Indices = new List<IndiceRegistroEntity>();
                foreach (IndiceTabelaEntity indice in registro.Tabela.Indices)
                {
                    IndiceRegistroEntity indiceRegistro = new IndiceRegistroEntity();
                    ImportadorIndicesRegistro indiceEntity = new ImportadorIndicesRegistro();

                    // Decrements the static counter before use, so each new index entry gets a
                    // code lower than the previous one.
                    indiceEntity.codigo = --IndiceRegistroEntity.IDEntidade;
                    indiceRegistro.Entidade = indiceEntity;

                    indiceRegistro.Novo = true;
                    registro.Indices.Add(indiceRegistro);
                    indiceRegistro.Indice = indice;
                    indiceRegistro.Registro = registro;
                    indiceRegistro.Valor = string.Empty;

                    // The value is the index's field values joined in index order with no
                    // separator; "12" and "A" give "12A", and fields the record lacks are skipped.
                    foreach (CampoEntity campo in indice.Campos)
                    {
                        RegistroCampoEntity valor;
                        if (hashCampos.TryGetValue(campo.Codigo, out valor))
                            indiceRegistro.Valor += valor.Valor;
                    }
                }

                DAO.SalvarIndices(registro.Indices);
            }
            catch (Exception ex)
            {
                Logger.Start(this, "InserirIndices");
                Logger.Error(ex);
                Logger.End();
                throw ex;
            }
        }

        /// <summary>
        /// Turns one incoming record into field entities, binds detail fields to their master, and
        /// stores it; returns null when a master is missing, and passes up any exception.
        /// </summary>
        private RegistroHorizontalEntity InserirRegistro(IProvedorDAO DAO, TabelaExportacao tabela, RegistroTabela registroBase, List<string> mensagens)
        {
            RegistroHorizontalEntity registroReal = new RegistroHorizontalEntity();
            registroReal.Registros = new List<RegistroCampoEntity>();

            // One group code per vertical record; its first field entity reuses that code as its
            // own.
            if (!tabela.TabelaReal.Fisica)
                registroReal.CodigoGrupo = DAO.ProximoCodigo(ImportadorTabVertRepositorio.Increment);


            registroReal.Tabela = tabela.TabelaReal;
            registroReal.CodigoControle = m_Lote.Codigo;

            bool empty = true;
            bool sucesso = true;

            // Null values are skipped, so a record's first stored field is the first non-null one.
            for (int i = 0; i < registroBase.Valores.Count; i++)
            {
                var valorCampo = registroBase.Valores[i];
                if (valorCampo == null)
                    continue;

                // Pegando o CampoEntity referente ao valor atual.
                CampoEntity campoEntity = tabela.CamposReais[valorCampo.Sequencia - 1];
                // The field comes from CamposReais at position Sequencia - 1, since Sequencia
                // starts at 1; Sequencia 3 maps to CamposReais[2].
                RegistroCampoEntity campoReal = new RegistroCampoEntity();

                try
                {
                    campoReal.Registro = registroReal;
                    campoReal.Campo = campoEntity;
                    campoReal.Novo = true;
                    campoReal.Valor = valorCampo.Valor;

                    registroReal.Registros.Add(campoReal);

                    if (!registroReal.Tabela.Fisica)
                    {

                        ImportadorEntidade entidade = new ImportadorEntidade();
                        campoReal.Entidade = entidade;

                        // Somente o primeiro campo deve setar o ID do Grupo igual o ID da Entidade
                        // Foi removido o parâmetro "novo" do método
                        // Se existirem sequencias diferentes de campos na tabela no lote importado, dava erro do Pk
                        // Devido as exeções no código.
                        entidade.Apagado = "F";
                        // Only the first stored field takes the group code; each later field draws
                        // a new code from the same sequence.
                        entidade.Codigo = empty ? registroReal.CodigoGrupo : DAO.ProximoCodigo(ImportadorTabVertRepositorio.Increment);
                        entidade.Codigo_Campo = campoEntity.Codigo;
                        entidade.Codigo_Grupo = registroReal.CodigoGrupo;
                        entidade.Codigo_Tabela = registroReal.Tabela.Codigo;
                        entidade.Codigo_Controle = m_Lote.Codigo;

                        // Parsing uses the current culture; a value that does not parse throws and
                        // fails the whole batch.
                        switch (campoEntity.TipoFisicoCampo)
                        {
                            case TiposFisicosCampo.DateTime:
                                entidade.Valor_DateTime = DateTime.Parse(valorCampo.Valor);
                                break;
                            case TiposFisicosCampo.Float:
                                entidade.Valor_Float = float.Parse(valorCampo.Valor);
                                break;
                            case TiposFisicosCampo.Integer:
                                entidade.Valor_Inteiro = int.Parse(valorCampo.Valor);
                                break;
                            case TiposFisicosCampo.String:
                            default:
                                entidade.Valor_String = valorCampo.Valor;
                                break;
                        }

                        // Registers the field as a possible master before binding it as a detail,
                        // so a field can index itself under its own parent associations.
                        this.PopularIndiceAssociacoes(campoReal);

                        // A missing master fails this record but the loop continues, so every
                        // field is checked and reported.
                        if (!this.VincularRegistroFilho(tabela, campoReal))
                        {
                            sucesso = false;
                            mensagens.Add("O lote não contém um registro mestre para o registro de detalhe " + m_RegistroAtual.ToString() + " da tabela " + tabela.Descricao + ".");
                        }
                    }

                    // Set after any stored field, physical tables included, so later fields draw
                    // new codes.
                    empty = false;

                }
                catch (Exception ex)
                {
                    Logger.Start(this, "InserirRegistro");
                    Logger.Error(ex);
                    sucesso = false;
                    Logger.End();
                    throw ex;
                }
            }


            // Only complete records are stored and added to the table's in-memory record list.
            if (sucesso)
            {
                DAO.InserirRegistro(registroReal);
                registroReal.Tabela.Registros.Add(registroReal);
                return registroReal;
            }

            return null;
        }

        /// <summary>
        /// Indexes the field under each association where its field is the parent; with duplicate
        /// values the last field imported wins.
        /// </summary>
        private void PopularIndiceAssociacoes(RegistroCampoEntity registro)
        {
            try
            {
                foreach (AssociacaoTabelaEntity associacao in registro.Campo.AssociacoesPai)
                {
                    Dictionary<string, RegistroCampoEntity> indiceValorRegistros;
                    if (!m_IndiceRegistrosAssociacao.TryGetValue(associacao.Codigo, out indiceValorRegistros))
                    {
                        indiceValorRegistros = new Dictionary<string, RegistroCampoEntity>();
                        m_IndiceRegistrosAssociacao[associacao.Codigo] = indiceValorRegistros;
                    }
                    indiceValorRegistros[registro.Valor] = registro;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true for fields with no child associations; otherwise true only when some
        /// association finds a master field with the same value as text, whose entity code then
        /// becomes this field's parent key.
        /// </summary>
        private bool VincularRegistroFilho(TabelaExportacao tabela, RegistroCampoEntity registro)
        {
            try
            {
                List<AssociacaoTabelaEntity> associacoesFilho = registro.Campo.AssociacoesFilho;

                if (associacoesFilho == null || associacoesFilho.Count == 0)
                    return true;

                bool vinculado = false;

                foreach (AssociacaoTabelaEntity associacao in registro.Campo.AssociacoesFilho)
                {
                    Dictionary<string, RegistroCampoEntity> indiceValorRegistros;
                    if (m_IndiceRegistrosAssociacao.TryGetValue(associacao.Codigo, out indiceValorRegistros))
                    {
                        RegistroCampoEntity campoPai;
                        if (indiceValorRegistros.TryGetValue(registro.Valor, out campoPai))
                        {
                            ImportadorEntidade entidade = (ImportadorEntidade)registro.Entidade;
                            ImportadorEntidade entidadePai = (ImportadorEntidade)campoPai.Entidade;
                            entidade.Codigo_Pk_Pai = entidadePai.Codigo;
                            vinculado = true;
                        }
                    }

                    // Stops at the first association that binds, so later associations are not
                    // checked.
                    if (vinculado)
                    {
                        break;
                    }
                }
                return vinculado;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Called by scripts through the host to read a physical table's records for a given batch.
        /// </summary>
        public List<RegistroHorizontalEntity> CarregarTabelaFisica(TabelaEntity tabela, LoteEntity lote)
        {
            return DAWrapperImportador.Instancia.CarregarTabelaFisica(tabela, lote);
        }

        /// <summary>
        /// Converts pipe-delimited rows into records with Sequencia from 1; a null row list becomes
        /// an empty one, and a null table list stays null, which ReceberLote rejects as empty.
        /// </summary>
        internal static LoteExportacao Converter(LoteExportacaoH lote)
        {
            LoteExportacao loteAux = new LoteExportacao();

            loteAux.CodigoLote = lote.CodigoLote;

            if (lote.Tabelas != null)
            {
                loteAux.Tabelas = new List<TabelaExportacao>(lote.Tabelas.Count);

                foreach (TabelaExportacaoH tabelaAux in lote.Tabelas)
                {
                    TabelaExportacao tabela = new TabelaExportacao();

                    tabela.Descricao = tabelaAux.Descricao;
                    tabela.Campos = new List<string>(tabelaAux.Campos);

                    if (tabelaAux.Registros != null)
                    {
                        tabela.Registros = new List<RegistroTabela>(tabelaAux.Registros.Count);

                        foreach (string registroAux in tabelaAux.Registros)
                        {
                            // Split keeps empty parts, so "A||C" yields three values, the second
                            // one empty.
                            string[] registroSplit = registroAux.Split('|');
                            RegistroTabela registro = new RegistroTabela();
                            registro.Valores = new List<ValorCampo>();

                            int ordem = 1;
                            foreach (string valor in registroSplit)
                            {
                                registro.Valores.Add(new ValorCampo() { Sequencia = ordem++, Valor = valor });
                            }
                            tabela.Registros.Add(registro);
                        }
                    }
                    else
                    {
                        tabela.Registros = new List<RegistroTabela>();
                    }
                    loteAux.Tabelas.Add(tabela);
                }
            }
            return loteAux;
        }

        /// <summary>
        /// Wraps a single table with code 0 in a batch, so ReceberLote skips the duplicate check
        /// for it.
        /// </summary>
        internal static LoteExportacao Converter(string tabela, string[] campos, string[] registros)
        {
            LoteExportacaoH lote = new LoteExportacaoH();
            lote.CodigoLote = 0;
            lote.Tabelas = new List<TabelaExportacaoH>();

            TabelaExportacaoH tabelaAux = new TabelaExportacaoH();

            tabelaAux.Descricao = tabela;
            tabelaAux.Campos = new List<string>(campos);
            tabelaAux.Registros = new List<string>(registros);

            lote.Tabelas.Add(tabelaAux);
            return Converter(lote);
        }


    }
}
