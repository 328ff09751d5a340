/*
 * Applies batches of vehicle-swap records to scheduled FCVs. ProcessarLote loads the batch's swap
 * records and indexes the company's vehicles, then sends each record that passes the
 * retroactive-date check to ProcessarTroca. ProcessarTroca cuts or cancels the current FCVs at the
 * swap window and annuls their terminals inside it. It then builds one new FCV, with its
 * terminals, vehicle, drivers and conductors, for the incoming vehicle, and disables that
 * vehicle's own FCVs that overlap the window. The changes are collected in lists and the
 * ContainerAcoesOperacoes, then written together in one transaction. The DAO, the two vehicle
 * indexes and the negative code counters for cloned drivers and conductors are shared instance
 * state, so IndexarVeiculos must run before any record is processed.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using PluginImportacaoPeldavik.Extender;

namespace PluginImportacaoPeldavik.Controller
{
    /// <summary>
    /// Keeps the DAO, the vehicle indexes and the negative code counters as instance state, so they
    /// carry over between the records of a batch and, for the counters, between batches.
    /// </summary>
    public class TrocaVeiculoController
    {
        /// <summary>
        /// Assigned at the start of every ProcessarLote and disposed in its finally block, so every
        /// helper below works only while a batch is running.
        /// </summary>
        private IProvedorDAO m_DAO;
        /// <summary>
        /// Vehicles keyed by their numeric codigo as a string; read through GetValue to hand the
        /// vehicle entity to ManipulaOperacoesController.
        /// </summary>
        private Dictionary<string, TabelaFisicaVeiculos> m_IndiceVeiculos;
        /// <summary>
        /// Vehicles keyed by their identificador, the value that arrives in CODIGOVEICULO; read
        /// only by CriarVeiculo(registro).
        /// </summary>
        private Dictionary<string, TabelaFisicaVeiculos> m_IndiceVeiculosPorIdentificador;

        /// <summary>
        /// Code of the table in TabelaEntity.Cache from which the batch's swap records are loaded.
        /// </summary>
        private int CodigoTabelaTrocas
        {
            get { return Configuracao.TrocaVeiculoController.CodigoTabelaTrocas; } 
        }

        private int CodigoCampoData
        {
            get { return Configuracao.TrocaVeiculoController.CodigoCampoData; }
        }

        /// <summary>
        /// Width used to left-pad CODIGOTABELA and CODIGOLINHA with zeros before lookups; with a
        /// width of 4, "12" becomes "0012", and a value already that long is left as it is.
        /// </summary>
        private int PadTabelaTrocas
        {
            get { return Configuracao.TrocaVeiculoController.PadTabelaTrocas; }
        }

        /// <summary>
        /// Swap records of the batch being processed; replaced on every ProcessarLote call.
        /// </summary>
        private List<RegistroHorizontalEntity> m_TrocasLote { get; set; }

        /// <summary>
        /// Returns true with an empty message once the record loop ends, even if single records
        /// failed, because those exceptions are caught inside the loop. Returns false, with the
        /// error text in mensagem, only when loading the records or vehicles throws; in that case
        /// the transaction is cancelled.
        /// </summary>
        public bool ProcessarLote(LoteEntity lote, out string mensagem)
        {
            Logger.Start(this, "ProcessarLote");

            try
            {
                // The DAO is fetched again for each batch because the finally block disposes it at
                // the end.
                m_DAO = DAWrapperPluginImpPeldavik.Instancia;

                // Loads the records of this batch from the configured swaps table.
                m_TrocasLote = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaTrocas], lote);

                Logger.Log("Carregando os veículos...");
                // Vehicles are loaded and indexed once per batch, before any record, because
                // CriarVeiculo and the operation handling read the indexes.
                List<TabelaFisicaVeiculos> veiculos = m_DAO.CarregarVeiculos(Configuracao.CodigoEmpresa);
                IndexarVeiculos(veiculos);

                foreach (RegistroHorizontalEntity registroTroca in m_TrocasLote)
                {
                    try
                    {
                        // The log scope shows line/table/jornada, the text of DATAEXECUCAO before
                        // its first space (the date part when the value holds date and time) and
                        // the target vehicle.
                        Logger.Start(String.Format("EfetuarTroca({0}/{1}/{2} - {3} -> {4})", registroTroca.ValoresNome["CODIGOLINHA"], registroTroca.ValoresNome["CODIGOTABELA"], registroTroca.ValoresNome["CODIGOJORNADA"], registroTroca.ValoresNome["DATAEXECUCAO"].Split(' ')[0], registroTroca.ValoresNome["CODIGOVEICULO"]));

                        // DateTime.Parse throws on an unreadable value; the catch below then logs
                        // it and the loop goes on with the next record.
                        DateTime dtTroca = DateTime.Parse(registroTroca.ValoresNome["DATAEXECUCAO"]);

                        // Records dated before the allowed retroactive window are only logged and
                        // leave no changes.
                        if (permitirTrocaRetroativa(dtTroca))
                            this.ProcessarTroca(registroTroca);
                        else
                            Logger.Log("Troca retroativa desativada no config do importador.");
                    }
                    catch (Exception e)
                    {
                       // A failing record is logged and the loop moves on, so one bad record does
                       // not stop the batch.
                       Logger.ErrorInner(e);
                    }
                    finally
                    {
                        // Clears the assert context that ProcessarTroca opens with
                        // Logger.BeginAssert, so the next record starts without it.
                        Logger.ClearAssert();
                        Logger.End();
                    }
                }

                mensagem = String.Empty;
                return true;
            }
            catch (Exception ex)
            {
                mensagem = "Erro ao processar lote: " + Logger.ErrorMessage(ex);
                Logger.Error(ex);

                Logger.Log("Cancelando a transação.");
                // Reached only for errors outside the per-record loop.
                m_DAO.CancelarTransacao();

                return false;
            }
            finally
            {
                // Runs on both success and failure, so m_DAO cannot be reused after this call.
                m_DAO.Dispose();
                Logger.End();
            }
        }

        /// <summary>
        /// With AceitarTrocasRetroativas on, every date passes. Otherwise the date, with its time
        /// dropped, must not be earlier than today minus QtdDiasAceitarTrocaRetroativa days. With 2
        /// days, a swap from two days ago passes, one from three days ago fails, and future dates
        /// pass.
        /// </summary>
        private bool permitirTrocaRetroativa(DateTime data)
        {
            if (Configuracao.AceitarTrocasRetroativas)
                return true;
            else
                return DateTime.Compare(data.Date, DateTime.Today.AddDays(Configuracao.QtdDiasAceitarTrocaRetroativa * -1)) >= 0;
        }
        
        /// <summary>
        /// Processes one swap record. It finds the current FCVs and resolves the window end, then
        /// changes each FCV against the window and builds the new FCV. It then disables the
        /// incoming vehicle's overlapping FCVs and writes everything in one transaction. Apart from
        /// the early path that only assigns the vehicle to an FCV without one, nothing is written
        /// before that transaction, so the lists below hold every pending insert and update.
        /// </summary>
        private void ProcessarTroca(RegistroHorizontalEntity registro)
        {
            List<TabelaFisicaLinhasTabelas> FcvsInserir = new List<TabelaFisicaLinhasTabelas>();
            List<TabelaFisicaLinhasVeiculos> VeiculosInserir = new List<TabelaFisicaLinhasVeiculos>();
            List<TabelaFisicaLinhasTerminais> TerminaisInserir = new List<TabelaFisicaLinhasTerminais>();
            List<TabelaFisicaLinhasMotorista> MotoristasInserir = new List<TabelaFisicaLinhasMotorista>();
            List<TabelaFisicaLinhasCobradores> CobradoresInserir = new List<TabelaFisicaLinhasCobradores>();
            List<TabelaFisicaLinhasTabelas> FcvsAtualizar = new List<TabelaFisicaLinhasTabelas>();
            List<TabelaFisicaLinhasTerminais> TerminaisAtualizar = new List<TabelaFisicaLinhasTerminais>();
            List<LinhaTabelaEntity> ListaLinhasDesabilitar = new List<LinhaTabelaEntity>();
            List<TabelaFisicaVeiculosAlarmes> listaAlarmes = new List<TabelaFisicaVeiculosAlarmes>();
            List<TabelaFisicaVeiculosAlarmes_Inf_Din> listaInfoDinamicas = new List<TabelaFisicaVeiculosAlarmes_Inf_Din>();
            // Collects the alarm and operation deletions, reprocessing and inserts requested by
            // ManipulaOperacoesController; applied only in the final transaction.
            ContainerAcoesOperacoes acoes = new ContainerAcoesOperacoes();

            // Padding changes the record in place, so CarregarFCVAtual, CarregarHorarios and the
            // log messages below all see the padded codes; both fields use the same width.
            registro.ValoresNome["CODIGOTABELA"] = registro.ValoresNome["CODIGOTABELA"].PadLeft(PadTabelaTrocas, '0');
            registro.ValoresNome["CODIGOLINHA"] = registro.ValoresNome["CODIGOLINHA"].PadLeft(PadTabelaTrocas, '0');

            // Looked up through the DAO by CODIGOVEICULO; the code below checks for null before
            // building anything for the new vehicle.
            TabelaFisicaVeiculoIdentificador veiculo = CarregarVeiculo(registro);

            Logger.BeginAssert(String.Format("Troca de veículo ({0}/{1}/{2}, {3}, {4}, {5}, {6})", registro.ValoresNome["CODIGOLINHA"], registro.ValoresNome["CODIGOTABELA"], registro.ValoresNome["CODIGOJORNADA"], registro.ValoresNome["DATAEXECUCAO"].Split(' ')[0], registro.ValoresNome["CODIGOVEICULO"], registro.ValoresNome["HORAPREVISTAINICIO"], registro.ValoresNome["HORAPREVISTATERMINO"]));

            // Starts at MinValue so that, when no FCV is found, an unreadable end keeps it there
            // and DesabilitarFCVsAtuais is skipped.
            DateTime termino = DateTime.MinValue;

            // Carrega a(s) FCV(s) atual(is) (cuja data/hora início e término previsto estejam na data/hora início e término na data informada)
            List<TabelaFisicaLinhasTabelas> fcvsAtuais = CarregarFCVAtual(registro);

            // Deve existir ao menos uma No período de troca.
            if (fcvsAtuais != null && fcvsAtuais.Count > 0)
            {
                // Calcula a data/hora início que, em tese, é primeiro horário do terminal da primeira linha na data da troca
                DateTime inicio = DateTime.Parse(registro.ValoresNome["HORAPREVISTAINICIO"]);

                // Se a data/hora de término não for informada, pega o termino na tabela
                bool consultaTabela = false;
                // The record's end is replaced from the timetable when it cannot be parsed, lies
                // before 1900, or is earlier than the start; a record running from 10:00 to 08:00
                // takes the second path.
                if(!DateTime.TryParse(registro.ValoresNome["HORAPREVISTATERMINO"], out termino))
                    consultaTabela = true;
                // MinValue from a failed parse also lands here, since it lies before 1900.
                if (termino < new DateTime(1900, 1, 1) || inicio > termino)
                    consultaTabela = true;

                // Se a data/hora de término não foi informada, pega a data de término na tabela
                if (consultaTabela)
                {
                    // With no timetable row, the end becomes MaxValue, so the window stays open
                    // after its start.
                    TabelaFisicaHorariosLinha horario = m_DAO.CarregarHorarios(registro);
                    if (horario != null)
                        termino = horario.termino.Value;
                    else
                        termino = DateTime.MaxValue;
                }

                Logger.Debug("Data/hora início: " + inicio.ToString());
                Logger.Debug("Data/hora término: " + termino.ToString());

                // terminaisRangeNovos keeps the terminal range of the first FCV that passes the
                // null check below; it and totalTerminais are what the new FCV is cloned from.
                List<TabelaFisicaLinhasTerminais> terminaisRangeNovos = null;
                List<TabelaFisicaLinhasTerminais> terminaisRange = null;
                // The new FCV is cloned from the first current FCV, so drivers and conductors are
                // also taken only from it.
                TabelaFisicaLinhasTabelas primeiraFCV = fcvsAtuais[0];
                List<TabelaFisicaLinhasMotorista> motoristas = m_DAO.CarregarMotoristas(primeiraFCV.codigo);
                List<TabelaFisicaLinhasCobradores> cobradores = m_DAO.CarregarCobradores(primeiraFCV.codigo);

                int totalTerminais = 0;
                bool alterarFCVAtual = false;
                // Whether the swap has a current vehicle is judged by the last FCV in the list.
                TabelaFisicaLinhasVeiculos veiculoAtual = m_DAO.CarregarVeiculoAtual(fcvsAtuais[fcvsAtuais.Count - 1]);

                // When the incoming vehicle exists but the last FCV has no vehicle, the first FCV
                // without one is looked for. If one is found and SetarVeiculoTrocaFcvPlanejamento
                // is on, the vehicle is attached to it and the swap ends. Otherwise the normal
                // swap runs with veiculoAtual still null.
                if (veiculo != null && veiculoAtual == null)
                {
                    int codigoFCV = 0;
                    foreach (TabelaFisicaLinhasTabelas fcv in fcvsAtuais)
                    {
                        if (m_DAO.CarregarVeiculoAtual(fcv) == null)
                        {
                            Logger.Debug("Encontrou FCV sem veículo: " + fcv.codigo.ToString());
                            codigoFCV = fcv.codigo;
                            break;
                        }
                    }

                    if(codigoFCV > 0 && Configuracao.SetarVeiculoTrocaFcvPlanejamento)
                    {
                        // First cannot fail here, because codigoFCV was taken from this same list.
                        TabelaFisicaLinhasTabelas linhasTabela = fcvsAtuais.First(x => x.codigo == codigoFCV);

                        Logger.Debug("Criando veículo para FCV " + codigoFCV.ToString());
                        // Builds the link row from the vehicle index by identificador; only the
                        // FCV codigo is filled in after it.
                        veiculoAtual = this.CriarVeiculo(registro);
                        veiculoAtual.codigo_linha_tabela = linhasTabela.codigo;
                        VeiculosInserir.Add(veiculoAtual);

                        Logger.Debug("Inserindo o veículo para a FCV " + codigoFCV.ToString());
                        // This path commits in a transaction of its own, separate from the one
                        // used by the full swap below.
                        m_DAO.IniciarTransacao();
                        m_DAO.InserirVeiculo(veiculoAtual);

                        // Handles the vehicle's operations over the FCV's planned start and end.
                        ManipulaOperacoesController.ManipulaOperacoesVeiculoPeriodo(m_DAO, 
                                                                                    m_IndiceVeiculos.GetValue(veiculoAtual.codigo_veiculo.ToString(), null), 
                                                                                    veiculoAtual.codigo_veiculo, 
                                                                                    linhasTabela.data_hora_inicio.Value, 
                                                                                    linhasTabela.data_hora_fim_previsto.Value, 
                                                                                    acoes, 
                                                                                    0);

                        m_DAO.AplicarTransacao();
                        Logger.Debug("Inseriu o veículo para a FCV " + codigoFCV.ToString());

                        // Returning here also skips DesabilitarFCVsAtuais and the final write
                        // block.
                        return; //não continua o processo de troca
                    }
                }

                // A linha de importação deve permitir trocar do mesmo veículo
                if (veiculoAtual != null && !Configuracao.TrocaVeiculoController.PermitirTrocaMesmoVeiculo)
                    Logger.Assert(veiculoAtual.identificador_veiculo != registro.ValoresNome["CODIGOVEICULO"], "A FCV já pertence ao veículo informado.");

                // Percorre cada FCV para suprimir horários e cortar passagens
                foreach (TabelaFisicaLinhasTabelas fcvAtual in fcvsAtuais)
                {
                    // Ignora as FCV sem horários
                    if (fcvAtual.data_hora_inicio == null || fcvAtual.data_hora_inicio == null || fcvAtual.data_hora_fim_previsto == null || fcvAtual.data_hora_fim_previsto == null)
                    {
                        // An FCV with no planned start or end is logged and contributes no
                        // terminals, no changes and no range for the new FCV.
                        Logger.Error(String.Format("FCV {0} ignorada na troca. Data/hora início: {1}, fim previsto: {2}", fcvAtual.codigo, fcvAtual.data_hora_inicio, fcvAtual.data_hora_fim_previsto));
                        continue;
                    }
       
                    // The vehicle of this FCV in particular; operations are only adjusted for FCVs
                    // that have one.
                    TabelaFisicaLinhasVeiculos veiculoAtualFcv = m_DAO.CarregarVeiculoAtual(fcvAtual);

                    bool alterarFCV = false;

                    Logger.Debug("FCV código " + fcvAtual.codigo.ToString());
                    Logger.Debug("Início: " + fcvAtual.data_hora_inicio + ", término: " + fcvAtual.data_hora_fim_previsto);

                    bool suprimirPrimeiro = false;
                    bool suprimirUltimo = false;

                    // Carrega os terminais da FCV no range em questão
                    int totalTerminaisFcv;
                    // The range comes back in codigo order, and totalTerminaisFcv is the FCV's
                    // full terminal count.
                    terminaisRange = CarregarTerminaisRange(fcvAtual, registro, termino, out totalTerminaisFcv);

                    // Only the first FCV that gets this far sets the range and count for the
                    // clone.
                    if (terminaisRangeNovos == null)
                    {
                        terminaisRangeNovos = terminaisRange;
                        totalTerminais = totalTerminaisFcv;
                    }

                    // Case analysis of each current trip against the swap window [inicio,
                    // termino]: starting inside the window and ending after termino, the trip
                    // keeps only the part after the window.
                    if (fcvAtual.data_hora_inicio.Value.Between(inicio, termino) && fcvAtual.data_hora_fim_previsto.Value > termino)
                    {
                        Logger.Debug("Alterando a hora de início para " + termino.ToString());
                        fcvAtual.data_hora_inicio = termino;
                        // With a window from 10:00 to 12:00 and an FCV from 11:00 to 14:00, the
                        // FCV now starts at 12:00; its GMT start is the planned GMT departure of
                        // the highest-codigo terminal in the range.
                        fcvAtual.data_hora_inicio_gmt = terminaisRange.OrderBy(x => x.codigo).Last().hora_prevista_saida_gmt;
                        alterarFCV = true;
                    }
                    else if (fcvAtual.data_hora_inicio.Value >= inicio && fcvAtual.data_hora_fim_previsto.Value <= termino)
                    {
                        // The FCV lies wholly inside the window. It is closed now with end type 3
                        // and cancelled, and both suppress flags make SuprimirTerminaisAtual annul
                        // its first and last terminals as well.
                        Logger.Debug("Suprimindo a FCV por completo. codigo = " + fcvAtual.codigo.ToString());

                        fcvAtual.data_hora_fim_realizado = DateTime.Now;
                        fcvAtual.tipo_fim_realizado = 3;
                        fcvAtual.cancelado = "T";

                        alterarFCV = true;
                        suprimirPrimeiro = suprimirUltimo = true;
                    }
                    else if (fcvAtual.data_hora_fim_previsto.Value.Between(inicio, termino))
                    {
                        // Reached when the earlier branches fail and the planned end falls inside
                        // the window. With a window from 10:00 to 12:00 and an FCV from 08:00 to
                        // 11:00, the end becomes 10:00. The GMT end is the planned GMT arrival of
                        // the lowest-codigo terminal in the range.
                        Logger.Debug("Alterando a hora de término para " + inicio.ToString());
                        fcvAtual.data_hora_fim_previsto_gmt = terminaisRange.OrderBy(x => x.codigo).First().hora_prevista_chegada_gmt;
                        fcvAtual.data_hora_fim_previsto = inicio;
                        alterarFCV = true;
                        suprimirUltimo = true;
                        // If the first terminal of the range already has a real arrival, the FCV
                        // is marked as finished, end type 3, at that arrival.
                        if (terminaisRange.Count > 0 && terminaisRange[0].hora_realizada_chegada != null)
                        {
                            fcvAtual.tipo_fim_realizado = 3;
                            fcvAtual.data_hora_fim_realizado = terminaisRange[0].hora_realizada_chegada;
                        }
                    }

                    // The same terminal objects are changed by SuprimirTerminaisAtual just below,
                    // so the queued updates carry the new annul flags. FCVs that match no branch,
                    // such as one enclosing the whole window, keep their times but still have
                    // their range terminals queued and suppressed.
                    TerminaisAtualizar.AddRange(terminaisRange);

                    // Suprime os terminais da linha atual e anula as respectivas operações realizadas (se existirem)
                    if (veiculoAtualFcv != null && terminaisRange.Count > 0)
                    {
                        // Returns at most one period, covering every leg whose arrival or
                        // departure was just annulled. Realized operations of the old vehicle in
                        // that period are then handled.
                        List<Periodo> listaPeriodos = SuprimirTerminaisAtual(terminaisRange, suprimirPrimeiro, suprimirUltimo);
                        Logger.Debug("ManipularOperacoesRealizadasPeriodos - codigo fcv = " + fcvAtual.codigo.ToString());
                        ManipulaOperacoesController.ManipularOperacoesRealizadasPeriodos(m_DAO, m_IndiceVeiculos.GetValue(veiculoAtualFcv.codigo_veiculo.ToString(), null), veiculoAtualFcv.codigo_veiculo, listaPeriodos, acoes, fcvAtual.codigo);
                    }

                    List<int> list = new List<int>();
                    // The codes of every terminal in the range go to alarm validation, together
                    // with the suppress flags.
                    list.AddRange(terminaisRange.Select(t => t.codigo));

                    // ValidarAlarmes adds to listaAlarmes and listaInfoDinamicas through ref; they
                    // are written in the final transaction.
                    if (terminaisRange.Count > 0)
                    {
                        //validacao dos alarmes
                        ManipulaAlarmesController.ValidarAlarmes(m_DAO, terminaisRange[0].codigo_linhas_tabelas, list, suprimirPrimeiro, suprimirUltimo, ref listaAlarmes, ref listaInfoDinamicas);
                    }

                    // An FCV is updated when its times changed or it has terminals in the range;
                    // alterarFCVAtual records that at least one FCV was.
                    if (alterarFCV || terminaisRange.Count > 0)
                    {
                        Logger.Log("Atualizando FCV " + fcvAtual.codigo.ToString());
                        fcvAtual.atualizado = "T";
                        fcvAtual.status_integracao = 3;
                        FcvsAtualizar.Add(fcvAtual);

                        alterarFCVAtual = true;
                    }
                }

                // Raised when no current FCV was changed or had terminals in the window.
                Logger.Assert(alterarFCVAtual, "Não existe FCV para trocar.");

                // Se o veículo não existe, perde tempo gerando a FCV nova, portanto, antes.
                if (veiculo != null)
                {
                    // Cria uma única FCV nova que contenha horários de todas as FCV suprimidas
                    TabelaFisicaLinhasTabelas fcvNova = ClonarFCV(primeiraFCV, terminaisRangeNovos, totalTerminais);
                    // ClonarFCV runs first because it takes a new codigo from
                    // ProximoCodigoLinhaTabela, and the vehicle, terminals, conductors and drivers
                    // copy that codigo. The conductor and driver clones are also filtered by the
                    // new FCV's times.
                    TabelaFisicaLinhasVeiculos veiculoNovo = CriarVeiculo(fcvNova, veiculo);
                    List<TabelaFisicaLinhasTerminais> terminaisNovos = ClonarTerminaisRange(fcvNova, primeiraFCV, terminaisRangeNovos);
                    List<TabelaFisicaLinhasCobradores> cobradoresNovos = ClonarCobradoresRange(fcvNova, cobradores);
                    List<TabelaFisicaLinhasMotorista> motoristasNovos = ClonarMotoristasRange(fcvNova, motoristas);

                    FcvsInserir.Add(fcvNova);
                    TerminaisInserir.AddRange(terminaisNovos);
                    VeiculosInserir.Add(veiculoNovo);
                    MotoristasInserir.AddRange(motoristasNovos);
                    CobradoresInserir.AddRange(cobradoresNovos);
                }
            }
            else
            {
                // With no current FCV, the end comes only from the record, and an unreadable value
                // leaves it at MinValue.
                if (!DateTime.TryParse(registro.ValoresNome["HORAPREVISTATERMINO"], out termino))
                    termino = DateTime.MinValue;
            }

            // DesabilitarFCVsAtuais runs only for ends later than five years before now, so the
            // MinValue fallback skips it while a MaxValue end still passes.
            if (termino > DateTime.Now.AddYears(-5))
            {
                // Desabilita as FCV cujo fim previsto estejam após o período da troca e ou o início previsto antes do início da troca
                List<LinhaTabelaEntity> linhasDesabilitar = DesabilitarFCVsAtuais(registro, veiculo, termino, acoes);
                // Only lines that one of the four rules in DesabilitarFCVsAtuais changed come back
                // here.
                ListaLinhasDesabilitar.AddRange(linhasDesabilitar);
            }

            foreach (LinhaTabelaEntity linha in ListaLinhasDesabilitar)
            {
                List<int> listaCodigos = new List<int>();
                listaCodigos.AddRange(linha.ChegadasAnular);
                listaCodigos.AddRange(linha.SaidasAnular);
                // A terminal with both arrival and departure annulled appears in both lists;
                // Distinct keeps its code once for alarm validation.
                listaCodigos = listaCodigos.Distinct().ToList();
                //validacao dos alarmes
                ManipulaAlarmesController.ValidarAlarmes(m_DAO, linha.Codigo, listaCodigos, linha.SuprimirPrimeiro, linha.SuprimirUltimo, ref listaAlarmes, ref listaInfoDinamicas);                
            }

            // An unknown vehicle stops the record before anything is written.
            Logger.Assert(veiculo != null, "O veículo " + registro.ValoresNome["CODIGOVEICULO"] + " não existe.");

            // Every write of the swap below happens inside this one transaction.
            m_DAO.IniciarTransacao();

            // Any() is tested first, so when no FCV was found there are no terminals to insert and
            // fcvsAtuais is never indexed. Every cloned terminal has linha_tabela_origem set to
            // the first FCV's codigo, so the terminal changed below is the first cloned one.
            if (TerminaisInserir.Any() && VerificaSaidaTerminalLinhaOrigem(TerminaisInserir, TerminaisAtualizar.Where(x => x.linha_tabela_origem == fcvsAtuais[0].codigo)))
            {
                // Annuls the arrival of the first new terminal when the old FCV keeps an arrival
                // but not a departure at that same terminal.
                TerminaisInserir.FirstOrDefault(x => x.linha_tabela_origem == fcvsAtuais[0].codigo).chegada_anulada = "T";
            }

            // New FCVs are inserted before their terminals, vehicles, drivers and conductors,
            // which refer to the new codigo.
            FcvsInserir.ForEach(x => { m_DAO.InserirLinha(x); Logger.Debug($"Fcv Nova criada - {x.codigo}"); });
            TerminaisInserir.ForEach(x => {
                m_DAO.InserirTerminal(x);
                Logger.Debug($"Terminais- Chegada Anulada: {x.chegada_anulada} Saida Anulada:{x.saida_anulada} {x.hora_prevista_chegada} {x.hora_prevista_saida}");
            });
            VeiculosInserir.ForEach(x => m_DAO.InserirVeiculo(x));
            MotoristasInserir.ForEach(x => m_DAO.InserirMotorista(x));
            CobradoresInserir.ForEach(x => m_DAO.InserirCobrador(x));
            FcvsAtualizar.ForEach(x => m_DAO.AtualizarLinha(x));
            TerminaisAtualizar.ForEach(x => m_DAO.AtualizarTerminal(x));
            // The alarm and dynamic-info changes collected by ValidarAlarmes for both the old FCVs
            // and the disabled lines.
            listaAlarmes.ForEach(x => m_DAO.AtualizarVeiculosAlarmes(x));
            listaInfoDinamicas.ForEach(x => m_DAO.AtualizarVeiculosAlarmesInfDin(x));

            foreach (LinhaTabelaEntity linha in ListaLinhasDesabilitar)
            {
                // Finalizar is set only by rule 3 of DesabilitarFCVsAtuais; Atualizar is set for
                // every returned line.
                if (linha.Finalizar)
                    m_DAO.FinalizarTabela(linha);

                if (linha.Atualizar)
                    m_DAO.AtualizarLinhaTerminais(linha);
            }

            // Applies the alarm and operation changes collected in acoes.
            acoes.CodigosAlarmesExcluir.ForEach(x => m_DAO.DeletarAlarme(x));
            acoes.CodigosOperacoesExcluir.ForEach(x => m_DAO.DeletarOperacao(x));
            acoes.CodigosOperacoesReprocessar.ForEach(x => m_DAO.ReprocessarOperacao(x));
            acoes.OperacoesInserir.ForEach(x => m_DAO.InserirOperacao(x));
            acoes.OperacoesInserirDiferenca.ForEach(x => m_DAO.InserirOperacao(x));

            m_DAO.AplicarTransacao();

            // Refaz o cálculo das operações da nova FCV, desta vez, com as saídas corretas
            List<int> OpReprocessar = new List<int>();
            // The codigo values are read only after InserirOperacao ran above.
            acoes.OperacoesInserirDiferenca.ForEach(x => OpReprocessar.Add(x.codigo));
            OpReprocessar.ForEach(x => m_DAO.ReprocessarOperacao(x));

            m_DAO.AplicarTransacao();

            // This check runs after the commit, so a missing trip is reported without undoing what
            // was written.
            Logger.Assert(fcvsAtuais != null && fcvsAtuais.Count > 0, "Sem FCV atual.");
        }

        /// <summary>
        /// Returns true only when AnularChegadaSplitTrocaFCV is on and some terminal in terminais
        /// keeps its arrival but has its departure annulled at the same terminal identifier as the
        /// first terminal of terminaisInserir. The caller checks terminaisInserir.Any() first, so
        /// FirstOrDefault returns an element.
        /// </summary>
        private bool VerificaSaidaTerminalLinhaOrigem(IEnumerable<TabelaFisicaLinhasTerminais> terminaisInserir, IEnumerable<TabelaFisicaLinhasTerminais> terminais)
        {
            return terminais.Any(x => x.chegada_anulada.Equals("F") &&
                                 x.saida_anulada.Equals("T") &&
                                 x.identificador_terminal == terminaisInserir.FirstOrDefault().identificador_terminal &&
                                 Configuracao.AnularChegadaSplitTrocaFCV);
        }

        private List<TabelaFisicaLinhasTerminais> terminaisAtual = new List<TabelaFisicaLinhasTerminais>();

        /// <summary>
        /// Indexa os veículos do sistema para busca rápida (evita ida ao banco).
        /// </summary>
        private void IndexarVeiculos(List<TabelaFisicaVeiculos> veiculosSistema)
        {
            // Both dictionaries are rebuilt from scratch for each batch. A codigo or identificador
            // that repeats keeps the last vehicle with it, because the indexer overwrites.
            Logger.Start(this, "IndexarVeiculos");

            try
            {
                m_IndiceVeiculos = new Dictionary<string, TabelaFisicaVeiculos>();
                m_IndiceVeiculosPorIdentificador = new Dictionary<string, TabelaFisicaVeiculos>();

                foreach (TabelaFisicaVeiculos veiculo in veiculosSistema)
                {
                    m_IndiceVeiculos[veiculo.codigo.ToString()] = veiculo;
                }

                foreach (TabelaFisicaVeiculos veiculo in veiculosSistema)
                {
                    m_IndiceVeiculosPorIdentificador[veiculo.identificador] = veiculo;
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Cria uma entidade para nova troca.
        /// </summary>
        /// <param name="registroTroca"></param>
        /// <returns></returns>
        private TabelaFisicaLinhasVeiculos CriarVeiculo(RegistroHorizontalEntity registroTroca)
        {
            // Builds a link row from the record's CODIGOVEICULO, resolved through the
            // identificador index. codigo and codigo_linha_tabela are left for the caller to set.
            Logger.Start(this, "CriarVeiculo(" + registroTroca.CodigoGrupo.ToString() + ")");

            try
            {
                TabelaFisicaLinhasVeiculos veiculo = new TabelaFisicaLinhasVeiculos();
                Logger.Debug(String.Format("Localizando o veículo {0} no índice", registroTroca.ValoresNome["CODIGOVEICULO"]));

                TabelaFisicaVeiculos veiculoSistema = null;
                m_IndiceVeiculosPorIdentificador.TryGetValue(registroTroca.ValoresNome["CODIGOVEICULO"], out veiculoSistema);

                // Raised when CODIGOVEICULO is not in the index loaded for this batch.
                Logger.Assert(veiculoSistema != null, "Veículo " + registroTroca.ValoresNome["CODIGOVEICULO"] + " não existe.");

                veiculo.codigo_veiculo = veiculoSistema.codigo;
                veiculo.identificador_veiculo = registroTroca.ValoresNome["CODIGOVEICULO"];

                Logger.Debug("Localizou o veículo no índice.");

                return veiculo;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Realiza a troca de veículo (desabilita FCV atual).
        /// </summary>
        private List<LinhaTabelaEntity> DesabilitarFCVsAtuais(RegistroHorizontalEntity registro, TabelaFisicaVeiculoIdentificador veiculo, DateTime horaPrevistaTermino, ContainerAcoesOperacoes acoes)
        {
            // Handles the incoming vehicle's own FCVs that overlap the swap window. Its operations
            // in the window are handled first. The rows of its current FCV terminals are then
            // grouped by FCV codigo, and each FCV is classified by four rules that pick which
            // terminal arrivals and departures to annul. Only the FCVs a rule touched are
            // returned.
            Logger.Start(this, "DesabilitarFCVsAtuais");

            try
            {
                string CODIGOVEICULO = registro.ValoresNome["CODIGOVEICULO"];
                DateTime HORAPREVISTAINICIO = DateTime.Parse(registro.ValoresNome["HORAPREVISTAINICIO"]);
                // The end already resolved by ProcessarTroca, possibly from the timetable or
                // MaxValue, not the raw record value.
                DateTime HORAPREVISTATERMINO = horaPrevistaTermino;

                // Operations are handled only for a known vehicle with a positive codigo.
                if (veiculo != null && veiculo.codigo > 0)
                {
                    ManipulaOperacoesController.ManipulaOperacoesVeiculoPeriodo(m_DAO, m_IndiceVeiculos.GetValue(veiculo.codigo.ToString(), null), veiculo.codigo, HORAPREVISTAINICIO, HORAPREVISTATERMINO, acoes, 0);
                }

                DateTime dataExecucao = DateTime.Parse(registro.ValoresNome["DATAEXECUCAO"]);
                // Each row carries one terminal together with its FCV's codigo and times, so one
                // FCV shows up in several rows.
                List<TabelaFisicaLinhasAtuaisTerminais> list = m_DAO.CarregarLinhasAtuaisVeiculo(CODIGOVEICULO, dataExecucao, HORAPREVISTAINICIO, HORAPREVISTATERMINO);
                Dictionary<int, LinhaTabelaEntity> dicLinhasDesabilitar = new Dictionary<int, LinhaTabelaEntity>();

                foreach (TabelaFisicaLinhasAtuaisTerminais fcv in list)
                {
                    LinhaTabelaEntity ent;

                    // The first row of each FCV codigo creates its entry, with the FCV's start and
                    // end and Atualizar off.
                    if (!dicLinhasDesabilitar.TryGetValue(fcv.codigo, out ent))
                    {
                        ent = new LinhaTabelaEntity();
                            ent.Codigo = fcv.codigo;
                            ent.Inicio = fcv.data_hora_inicio.Value;
                            ent.Fim = fcv.data_hora_fim_previsto.Value;
                            ent.Terminais = new List<TabelaFisicaLinhasAtuaisTerminais>();
                            ent.Atualizar = false;
                            dicLinhasDesabilitar[ent.Codigo] = ent;
                    }
                    
                    // Only terminals whose planned arrival or departure falls in the window are
                    // kept for annulling.
                    if (fcv.hora_prevista_chegada.Value.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO) || fcv.hora_prevista_saida.Value.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO))
                        ent.Terminais.Add(fcv);
                }

                List<LinhaTabelaEntity> listaLinhas = new List<LinhaTabelaEntity>();

                foreach (LinhaTabelaEntity linha in dicLinhasDesabilitar.Values)
                {
                    Logger.Debug("Validando tabela " + linha.Codigo.ToString());
                    Logger.Debug("Inicio: " + linha.Inicio.ToString() + ", fim: " + linha.Fim.ToString());

                    // Rule 1, the FCV encloses the window. The first kept terminal loses its
                    // departure, the middle ones lose both, and the last loses its arrival. Kept
                    // terminals A, B, C and D give: A departure, B and C both, D arrival. A single
                    // kept terminal loses both.
                    if (linha.Inicio < HORAPREVISTAINICIO && linha.Fim > HORAPREVISTATERMINO)
                    {
                        Logger.Debug("Regra 1: O range é um subconjunto da FCV. Anula os terminais do range.");
                        linha.Atualizar = true;

                        Logger.Debug("Anulando saída do terminal " + linha.Terminais[0].codigo_registro_terminal.ToString());
                        // Terminais must not be empty here.
                        linha.SaidasAnular.Add(linha.Terminais[0].codigo_registro_terminal);

                        for (int i = 1; i < linha.Terminais.Count - 1; i++)
                        {
                            Logger.Debug("Anulando chegada e saída do terminal " + linha.Terminais[i].codigo_registro_terminal.ToString());
                            linha.ChegadasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                            linha.SaidasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                        }

                        Logger.Debug("Anulando chegada no terminal " + linha.Terminais[linha.Terminais.Count - 1].codigo_registro_terminal.ToString());
                        linha.ChegadasAnular.Add(linha.Terminais[linha.Terminais.Count - 1].codigo_registro_terminal);
                    }
                    else if (linha.Inicio < HORAPREVISTAINICIO && (linha.Fim < HORAPREVISTATERMINO || linha.Fim.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO)))
                    {
                        // Rule 2, the FCV starts before the window and ends before or inside it.
                        // Its end moves to the window start. The first kept terminal loses its
                        // departure and every later one loses both, so A, B and C give: A
                        // departure, B and C both.
                        Logger.Debug("Regra 2: FCV começa antes e termina durante/após o range: muda a data/hora de término.");
                        linha.Fim = HORAPREVISTAINICIO;
                        Logger.Debug("Anulando saída do terminal " + linha.Terminais[0].codigo_registro_terminal.ToString());
                        linha.SaidasAnular.Add(linha.Terminais[0].codigo_registro_terminal);
                        linha.Atualizar = true;

                        for (int i = 1; i < linha.Terminais.Count; i++)
                        {
                            Logger.Debug("Anulando chegada e saída do terminal " + linha.Terminais[i].codigo_registro_terminal.ToString());
                            linha.ChegadasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                            linha.SaidasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                        }

                        linha.SuprimirUltimo = true;
                    }
                    else if (linha.Inicio.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO) && linha.Fim.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO))
                    {
                        // Rule 3, the FCV lies within the window. It is marked to be finalized and
                        // cancelled, and every kept terminal loses both arrival and departure.
                        Logger.Debug("Regra 3: FCV começa e termina no range: seta a data/hora fim realizado, STATUS_REMOCAO = 3");
                        linha.Finalizar = true;
                        linha.Atualizar = true;
                        linha.Cancelar = true;

                        for (int i = 0; i < linha.Terminais.Count; i++)
                        {
                            Logger.Debug("Anulando chegada e saída do terminal " + linha.Terminais[i].codigo_registro_terminal.ToString());
                            linha.ChegadasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                            linha.SaidasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                        }

                        linha.SuprimirPrimeiro = true;
                        linha.SuprimirUltimo = true;
                    }
                    else if (linha.Inicio.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO) && !linha.Fim.Between(HORAPREVISTAINICIO, HORAPREVISTATERMINO))
                    {
                        // Rule 4, the FCV starts inside the window and ends outside it. Its start
                        // moves to the window end. Every kept terminal but the last loses both,
                        // and the last loses its arrival only when there are at least two. A, B
                        // and C give: A and B both, C arrival; a single kept terminal is left
                        // unchanged.
                        Logger.Debug("Regra 4: FCV começa durante e termina após o range: seta a data/hora início previsto.");
                        linha.Inicio = HORAPREVISTATERMINO;
                        linha.Atualizar = true;

                        for (int i = 0; i < linha.Terminais.Count - 1; i++)
                        {
                            linha.ChegadasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                            linha.SaidasAnular.Add(linha.Terminais[i].codigo_registro_terminal);
                        }

                        if (linha.Terminais.Count > 1)
                            linha.ChegadasAnular.Add(linha.Terminais[linha.Terminais.Count - 1].codigo_registro_terminal);

                        linha.SuprimirPrimeiro = true;
                    }

                    // FCVs that match no rule are not returned and stay as they are.
                    if (linha.Atualizar)
                        listaLinhas.Add(linha);
                }
                

                return listaLinhas;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Clona os terminais do range de troca.
        /// </summary>
        /// <param name="fcvNova"></param>
        private List<TabelaFisicaLinhasTerminais> ClonarTerminaisRange(TabelaFisicaLinhasTabelas fcvNova, TabelaFisicaLinhasTabelas fcvAtual, List<TabelaFisicaLinhasTerminais> terminaisAtual)
        {
            // Copies each range terminal into a new row bound to the new FCV, with codigo -1, both
            // annul flags off and linha_tabela_origem set to the source FCV. The field values are
            // copied from the source rows.
            List<TabelaFisicaLinhasTerminais> novos = new List<TabelaFisicaLinhasTerminais>(terminaisAtual.Count);
            TabelaFisicaLinhasTerminais ent;

            for (int i = 0; i < terminaisAtual.Count; i++)
            {
                ent = new TabelaFisicaLinhasTerminais();

                ent.codigo = -1;
                ent.chegada_anulada = "F";
                ent.codigo_grupo_entidade = terminaisAtual[i].codigo_grupo_entidade;
                ent.codigo_linhas_tabelas = fcvNova.codigo;
                ent.descricao_terminal = terminaisAtual[i].descricao_terminal;
                ent.hora_prevista_chegada = terminaisAtual[i].hora_prevista_chegada;
                ent.hora_prevista_saida = terminaisAtual[i].hora_prevista_saida;

                // With TrocaHoraInicioFcvHoraSaidaTerminal on, the first terminal's planned
                // arrival becomes its planned departure, matching the start that ClonarFCV gives
                // the new FCV; this assignment replaces the one made just above.
                if (i == 0 && Configuracao.TrocaVeiculoController.TrocaHoraInicioFcvHoraSaidaTerminal)
                    ent.hora_prevista_chegada = terminaisAtual[i].hora_prevista_saida;
                else
                    ent.hora_prevista_chegada = terminaisAtual[i].hora_prevista_chegada;

                // GMT times are copied only when UsarGMT is on, with the same first-terminal rule
                // as the local times.
                if (Configuracao.UsarGMT)
                {
                    ent.hora_prevista_chegada_gmt = terminaisAtual[i].hora_prevista_chegada_gmt;
                    ent.hora_prevista_saida_gmt = terminaisAtual[i].hora_prevista_saida_gmt;

                    if (i == 0 && Configuracao.TrocaVeiculoController.TrocaHoraInicioFcvHoraSaidaTerminal)
                        ent.hora_prevista_chegada_gmt = terminaisAtual[i].hora_prevista_saida_gmt;
                    else
                        ent.hora_prevista_chegada_gmt = terminaisAtual[i].hora_prevista_chegada_gmt;
                }

                ent.identificador_itinerario = terminaisAtual[i].identificador_itinerario;
                ent.identificador_terminal = terminaisAtual[i].identificador_terminal;
                ent.identificador_proximo_terminal = terminaisAtual[i].identificador_proximo_terminal;
                ent.saida_anulada = "F";
                ent.terminal_vigente = terminaisAtual[i].terminal_vigente;
                ent.linha_tabela_origem = fcvAtual.codigo;
                ent.codigo_linha = terminaisAtual[i].codigo_linha;
                ent.codigo_linha_integracao = terminaisAtual[i].codigo_linha_integracao;
                ent.codigo_operacao = terminaisAtual[i].codigo_operacao;
                ent.identificador_linha = terminaisAtual[i].identificador_linha;
                ent.terminal_avulso = terminaisAtual[i].terminal_avulso;
                ent.descricao_linha = terminaisAtual[i].descricao_linha;
                ent.codigo_grupo_linha = terminaisAtual[i].codigo_grupo_linha;
                ent.sentido = terminaisAtual[i].sentido;
                ent.garagem = terminaisAtual[i].garagem;
                ent.distancia_enlace = terminaisAtual[i].distancia_enlace;
                ent.identificador_motorista = terminaisAtual[i].identificador_motorista;
                ent.identificador_motorista_entrada = terminaisAtual[i].identificador_motorista_entrada;
                ent.identificador_motorista_saida = terminaisAtual[i].identificador_motorista_saida;

                novos.Add(ent);
            }

            //marca como cancelado o primeiro terminal caso a hora prevista de chegada seja maior que a hora de início da FCV
            if ((novos[0].hora_prevista_chegada > fcvAtual.data_hora_inicio) && Configuracao.AnularChegadaSplitTrocaFCV)
                novos[0].chegada_anulada = "T";

            //marca como cancelado o utimo terminal caso o proximo terminal não seja nulo
            if (!String.IsNullOrEmpty(novos[novos.Count - 1].identificador_proximo_terminal))
                novos[novos.Count - 1].saida_anulada = "T";

            // novos[0] and the last element are read just above, so terminaisAtual must not be
            // empty.
            return novos;
        }

        /// <summary>
        /// Cria uma nova entidade para inserção do veículo na nova FCV.
        /// </summary>
        /// <param name="fcvNova"></param>
        /// <returns></returns>
        private TabelaFisicaLinhasVeiculos CriarVeiculo(TabelaFisicaLinhasTabelas fcvNova, TabelaFisicaVeiculoIdentificador veiculoNovo)
        {
            // The new link row has codigo -1 and points to the new FCV's codigo.
            Logger.Start(this, "CriarVeiculo");

            try
            {
                TabelaFisicaLinhasVeiculos ent = new TabelaFisicaLinhasVeiculos();

                ent.codigo = -1;
                ent.codigo_veiculo = veiculoNovo.codigo;
                ent.identificador_veiculo = veiculoNovo.identificador;
                ent.codigo_linha_tabela = fcvNova.codigo;

                return ent;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Suprime os terminais dos periodos da lista, zerando a chegada e/ou saída do terminal dependendo do caso.
        /// </summary>
        /// <param name="terminaisAtual"></param>
        /// <param name="suprimirUltimo"></param>
        /// <param name="suprimirPrimeiro"></param>
        /// <returns></returns>
        private List<Periodo> SuprimirTerminaisAtual(List<TabelaFisicaLinhasTerminais> terminaisAtual, bool suprimirPrimeiro, bool suprimirUltimo)
        {
            // By default only the middle terminals are fully annulled. Without suppressPrimeiro
            // the first loses only its departure, and without suppressUltimo the last loses only
            // its arrival. Every leg touched is recorded, and the result is a single period from
            // the smallest Inicio to the largest Fim among them, or an empty list. With four
            // terminals all "F" and no flags: T0 departure, T3 arrival, T1 and T2 both; the legs
            // T0-T1, T1-T2 and T2-T3 collapse into one period.
            List<Periodo> periodos = new List<Periodo>();
            int inicio = 1;
            int final = terminaisAtual.Count - 1;

            // suprimirPrimeiro brings index 0 into the full-annul loop instead of only annulling
            // its departure.
            if (suprimirPrimeiro)
            {
                inicio = 0;
            }
            else if ("F".Equals(terminaisAtual[0].saida_anulada))
            {
                Logger.Debug("Anulando saída do terminal " + terminaisAtual[0].codigo.ToString());
                terminaisAtual[0].saida_anulada = "T";

                if (terminaisAtual.Count > 1)
                    periodos.Add(Periodo.Criar(terminaisAtual[0], terminaisAtual[1]));
            }

            // suprimirUltimo brings the last index into the loop instead of only annulling its
            // arrival.
            if (suprimirUltimo)
            {
                final = terminaisAtual.Count;
            }
            else if ("F".Equals(terminaisAtual[terminaisAtual.Count - 1].chegada_anulada))
            {
                Logger.Debug("Anulando chegada no terminal " + terminaisAtual[terminaisAtual.Count - 1].codigo.ToString());
                terminaisAtual[terminaisAtual.Count - 1].chegada_anulada = "T";

                if (terminaisAtual.Count > 1)
                    periodos.Add(Periodo.Criar(terminaisAtual[terminaisAtual.Count - 2], terminaisAtual[terminaisAtual.Count - 1]));
            }

            for (int i = inicio; i < final; i++)
            {
                // Terminals already annulled on both sides are skipped, so their legs add no
                // period.
                if ("F".Equals(terminaisAtual[i].chegada_anulada) || "F".Equals(terminaisAtual[i].saida_anulada))
                {
                    Logger.Debug("Anulando chegada e saída no terminal " + terminaisAtual[i].codigo.ToString());

                    if ("F".Equals(terminaisAtual[i].chegada_anulada) && i > 0)
                        periodos.Add(Periodo.Criar(terminaisAtual[i - 1], terminaisAtual[i]));

                    // The outgoing leg is added only when the next terminal is also inside the
                    // loop's bounds.
                    if ("F".Equals(terminaisAtual[i].saida_anulada) && i < final - 1)
                        periodos.Add(Periodo.Criar(terminaisAtual[i], terminaisAtual[i + 1]));

                    terminaisAtual[i].chegada_anulada = "T";
                    terminaisAtual[i].saida_anulada = "T";
                }
            }

            if (periodos.Count == 0)
                return periodos;

            DateTime dataInicio = periodos.OrderBy(x => x.Inicio).First().Inicio;
            DateTime fim = periodos.OrderBy(x => x.Fim).Last().Fim;

            List<Periodo> suprimidas = new List<Periodo>();

            suprimidas.Add(new Periodo(dataInicio, fim));

            return suprimidas;
        }

        /// <summary>
        /// Clona a FCV atual, atribuindo novos valores correspondentes ao range e veículo da troca.
        /// </summary>
        /// <param name="fcvAtual"></param>
        /// <returns></returns>
        private TabelaFisicaLinhasTabelas ClonarFCV(TabelaFisicaLinhasTabelas fcvAtual, List<TabelaFisicaLinhasTerminais> terminaisAtual, int totalTerminais)
        {
            // Scales the trip count by the share of legs the range covers, using integer division.
            // With 4 trips, 9 terminals in total (8 legs) and 5 in the range (4 legs), the clone
            // gets 4 * 4 / 8 = 2. Each count is kept at least 1, so one terminal counts as one
            // leg.
            int total = Math.Max(totalTerminais - 1, 1);
            int parcial = Math.Max(terminaisAtual.Count - 1, 1);

            // The codigo is taken from the DAO here, so the clone has its final key before it is
            // inserted and the clones built after it can point to it. The start and end come from
            // the first and last range terminals.
            TabelaFisicaLinhasTabelas nova = new TabelaFisicaLinhasTabelas()
            {
                cancelado = "F",
                carregado = "F",
                codigo = m_DAO.ProximoCodigoLinhaTabela(),
                codigo_empresa = fcvAtual.codigo_empresa,
                atualizado = "F",
                codigo_linha = fcvAtual.codigo_linha,
                codigo_linha_integracao = fcvAtual.codigo_linha_integracao,
                data_execucao = fcvAtual.data_execucao,
                data_hora_ativacao = null,
                data_hora_fim_previsto = terminaisAtual.Last().hora_prevista_chegada,
                data_hora_inicio = terminaisAtual.First().hora_prevista_chegada,
                data_hora_fim_previsto_gmt = terminaisAtual.Last().hora_prevista_chegada_gmt,
                data_hora_inicio_gmt = terminaisAtual.First().hora_prevista_chegada_gmt,
                descricao_linha = fcvAtual.descricao_linha,
                identificador_jornada = fcvAtual.identificador_jornada,
                identificador_linha = fcvAtual.identificador_linha,
                identificador_tabela = fcvAtual.identificador_tabela,
                status_remocao = "0",
                tipo_veiculo = fcvAtual.tipo_veiculo,
                troca = "T",
                viagens = (fcvAtual.viagens * parcial) / total,
                codigo_operacao = fcvAtual.codigo_operacao,
                status_integracao = 2,
                codigo_grupo_linha = fcvAtual.codigo_grupo_linha,
                identificador_integra_cliente = fcvAtual.identificador_integra_cliente,
                codigo_routes = fcvAtual.codigo_routes.GetValueOrDefault()
            };

            // Replaces the start set in the initializer: the first terminal's planned departure
            // when TrocaHoraInicioFcvHoraSaidaTerminal is on, its planned arrival otherwise.
            if (Configuracao.TrocaVeiculoController.TrocaHoraInicioFcvHoraSaidaTerminal)
            {
                nova.data_hora_inicio = terminaisAtual.First().hora_prevista_saida;
                nova.data_hora_inicio_gmt = terminaisAtual.First().hora_prevista_saida_gmt;
            }
            else
            {
                nova.data_hora_inicio = terminaisAtual.First().hora_prevista_chegada;
                nova.data_hora_inicio_gmt = terminaisAtual.First().hora_prevista_chegada_gmt;
            }

            return nova;
        }

        /// <summary>
        /// Carrega os terminais/registros da FCV atual referentes ao range de troca informado.
        /// </summary>
        /// <param name="fcvAtual"></param>
        /// <param name="registro"></param>
        /// <returns></returns>
        private List<TabelaFisicaLinhasTerminais> CarregarTerminaisRange(TabelaFisicaLinhasTabelas fcvAtual, RegistroHorizontalEntity registro, DateTime termino, out int totalTerminais)
        {
            // Returns the FCV's terminals, in codigo order, from the first one reaching the window
            // start to the last one within the window end. The full terminal count is passed out
            // for ClonarFCV.
            Logger.Start(this, "CarregarTerminaisRange");

            try
            {
                List<TabelaFisicaLinhasTerminais> todosTerminais = m_DAO.CarregarLinhasTerminais(fcvAtual);
                List<TabelaFisicaLinhasTerminais> todosOrdenadosPelaHora = todosTerminais.OrderBy(x => x.hora_prevista_chegada).ToList();
                List<TabelaFisicaLinhasTerminais> todosOrdenadosPeloCodigo = todosTerminais.OrderBy(x => x.codigo).ToList();
                totalTerminais = todosTerminais.Count;

                DateTime horaInicio = DateTime.Parse(registro.ValoresNome["HORAPREVISTAINICIO"]);

                DateTime horaTermino = termino;

                // The planned arrival of the highest-codigo terminal decides which test picks the
                // last terminal; a null arrival becomes MinValue.
                DateTime ultimaHoraTabela = todosOrdenadosPeloCodigo.Last().hora_prevista_chegada.GetValueOrDefault();

                List<TabelaFisicaLinhasTerminais> terminaisRange = new List<TabelaFisicaLinhasTerminais>();

                if (ultimaHoraTabela <= horaTermino)
                {
                    terminaisRange = todosOrdenadosPeloCodigo.FindAll(x => (((x.hora_prevista_chegada >= horaInicio) || (x.hora_prevista_saida >= horaInicio)) && x.hora_prevista_chegada <= horaTermino));
                }
                else
                {
                    terminaisRange = todosOrdenadosPeloCodigo.FindAll(x => (((x.hora_prevista_chegada >= horaInicio) || (x.hora_prevista_saida >= horaInicio)) && x.hora_prevista_saida <= horaTermino));

                }

                // The earliest terminal, by planned arrival, whose arrival or departure is at or
                // after the window start; First throws if there is none.
                TabelaFisicaLinhasTerminais primeiro = todosOrdenadosPelaHora.First(x => x.hora_prevista_chegada >= horaInicio || x.hora_prevista_saida >= horaInicio);
                int primeiroCodigo = primeiro.codigo;

                TabelaFisicaLinhasTerminais ultimo = new TabelaFisicaLinhasTerminais();

                // When the FCV's last terminal arrives within the window end, the last terminal is
                // the latest by arrival that arrives in time. Otherwise it is the highest codigo
                // whose arrival or departure falls within the end.
                if (ultimaHoraTabela <= horaTermino)
                {
                    ultimo = todosOrdenadosPelaHora.Last(x => x.hora_prevista_chegada <= horaTermino);
                }
                else
                {
                    ultimo = todosOrdenadosPeloCodigo.Last(x => (x.hora_prevista_chegada <= horaTermino || x.hora_prevista_saida <= horaTermino));

                }
                int ultimoCodigo = ultimo.codigo;

                // Takes every codigo between the two ends, inclusive. Take terminals 1 to 5
                // arriving at 08:00, 09:00, 10:00, 11:00 and 12:00, each leaving five minutes
                // later, and a window from 09:30 to 11:00. Terminal 3 is the first and terminal 4
                // the last, so the range is 3 and 4.
                terminaisRange = todosOrdenadosPeloCodigo.FindAll(x => x.codigo >= primeiroCodigo && x.codigo <= ultimoCodigo);

                return terminaisRange;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Clona os registros de motorista do range de troca em uma nova lista.
        /// </summary>
        /// <param name="fcvNova"></param>
        /// <param name="atual"></param>
        /// <returns></returns>
        private List<TabelaFisicaLinhasMotorista> ClonarMotoristasRange(TabelaFisicaLinhasTabelas fcvNova, List<TabelaFisicaLinhasMotorista> atual)
        {
            // Keeps the drivers whose planned shift overlaps the new FCV's times and copies them
            // to it. The codigo values are negative and decrease across every call on this
            // instance.
            atual = atual.FindAll(x => x.saida_prevista > fcvNova.data_hora_inicio && x.entrada_prevista < fcvNova.data_hora_fim_previsto);

            List<TabelaFisicaLinhasMotorista> motoristasNovos = new List<TabelaFisicaLinhasMotorista>(atual.Count);

            foreach (TabelaFisicaLinhasMotorista an in atual)
            {
                motoristasNovos.Add(new TabelaFisicaLinhasMotorista()
                {
                    codigo = codigoMotorista--,
                    codigo_linhas_tabelas = fcvNova.codigo,
                    descricao_motorista = an.descricao_motorista,
                    entrada_prevista = an.entrada_prevista,
                    identificador_motorista = an.identificador_motorista,
                    saida_prevista = an.saida_prevista
                });
            }

            return motoristasNovos;
        }

        /// <summary>
        /// Same filtering and copying as ClonarMotoristasRange, for conductors and their own
        /// negative counter.
        /// </summary>
        private List<TabelaFisicaLinhasCobradores> ClonarCobradoresRange(TabelaFisicaLinhasTabelas fcvNova, List<TabelaFisicaLinhasCobradores> atual)
        {
            atual = atual.FindAll(x => x.saida_prevista > fcvNova.data_hora_inicio && x.entrada_prevista < fcvNova.data_hora_fim_previsto);

            List<TabelaFisicaLinhasCobradores> cobradoresNovos = new List<TabelaFisicaLinhasCobradores>(atual.Count);

            foreach (TabelaFisicaLinhasCobradores an in atual)
            {
                cobradoresNovos.Add(new TabelaFisicaLinhasCobradores()
                {
                    codigo = codigoCobrador--,
                    codigo_linhas_tabelas = fcvNova.codigo,
                    descricao_cobrador = an.descricao_cobrador,
                    entrada_prevista = an.entrada_prevista,
                    identificador_cobrador = an.identificador_cobrador,
                    saida_prevista = an.saida_prevista
                });
            }

            return cobradoresNovos;
        }
        

        /// <summary>
        /// Carrega o veículo informado na troca.
        /// </summary>
        /// <param name="registro"></param>
        /// <returns></returns>
        private TabelaFisicaVeiculoIdentificador CarregarVeiculo(RegistroHorizontalEntity registro)
        {
            // Goes to the DAO by identificador rather than to the vehicle index.
            return m_DAO.CarregarVeiculo(registro.ValoresNome["CODIGOVEICULO"]);
        }

        /// <summary>
        /// Carrega todas as FCV atuais (independentes de terem sido modificadas) no período de troca.
        /// </summary>
        /// <param name="registro"></param>
        /// <returns></returns>
        private List<TabelaFisicaLinhasTabelas> CarregarFCVAtual(RegistroHorizontalEntity registro)
        {
            // Builds a probe entity with the company, the padded line and table codes, the jornada
            // and the execution date, from which CarregarFCV returns the matching FCVs.
            TabelaFisicaLinhasTabelas linha = new TabelaFisicaLinhasTabelas()
            {
                codigo_empresa = Configuracao.CodigoEmpresa,
                identificador_linha = registro.ValoresNome["CODIGOLINHA"],
                identificador_tabela = registro.ValoresNome["CODIGOTABELA"],
                identificador_jornada = registro.ValoresNome["CODIGOJORNADA"],
                data_execucao = DateTime.Parse(registro.ValoresNome["DATAEXECUCAO"]),
            };

            return m_DAO.CarregarFCV(linha); //caso não encontre FCV, não deixa efetuar a troca
        }

        /// <summary>
        /// Never reset, so each cloned driver or conductor row handled by this instance gets a
        /// different negative code: -1, -2 and so on.
        /// </summary>
        private int codigoMotorista = -1;
        private int codigoCobrador = -1;
    }
}
