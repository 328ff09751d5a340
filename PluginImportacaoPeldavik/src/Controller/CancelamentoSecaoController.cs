/*
 * Applies each section-cancellation record of a batch to the matching FCV rows
 * (TabelaFisicaLinhasTabelas) and their terminal stops, then persists the changes. ProcessarLote
 * reads the records from a cached vertical table. For each record it loads the FCVs by line,
 * table, journey and execution date. Each FCV is shortened, cancelled or left as it is according
 * to the cancellation window, its in-window terminals are annulled, and alarm rows are gathered.
 * The updates of one record are written inside one DAO transaction; an exception stops the batch,
 * cancels the open transaction and returns false with a message.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Controller
{
    public class CancelamentoSecaoController
    {
        /// <summary>
        /// Cancellation records of the batch, filled from the DAO when the cancellation table is in
        /// the cache; set to an empty list when still null.
        /// </summary>
        private List<RegistroHorizontalEntity> m_CancelamentosLote { get; set; }
        private IProvedorDAO m_DAO;
        /// <summary>
        /// Code of the cancellation vertical table, read from configuration when the controller is
        /// constructed.
        /// </summary>
        private readonly int CodigoTabelaCancelamento = Configuracao.TabelasVerticais.SupressaoEnlace.Tabela;
        
        /// <summary>
        /// Returns true with an empty message once every record is processed. For each record, FCV,
        /// terminal and alarm updates are collected first and written only after all FCVs of that
        /// record have been evaluated.
        /// </summary>
        public bool ProcessarLote(LoteEntity lote, out string mensagem)
        {
            Logger.Start(this, "ProcessarLote");

            try
            {
                m_DAO = DAWrapperPluginImpPeldavik.Instancia;

                TabelaEntity tabelaCancelamento = null;
                // If the table code is not in the cache, CarregarRegistros is not called for this
                // batch.
                TabelaEntity.Cache.TryGetValue(CodigoTabelaCancelamento, out tabelaCancelamento);
                if (tabelaCancelamento != null)
                    m_CancelamentosLote = m_DAO.CarregarRegistros(tabelaCancelamento, lote);
                if (m_CancelamentosLote == null)
                    m_CancelamentosLote = new List<RegistroHorizontalEntity>();

                foreach (var cancelamento in m_CancelamentosLote)
                {
                    try
                    {
                        // Opens a log scope named after the record's keys and the date part of
                        // DATAEXECUCAO (the text before the first space). The finally block below
                        // closes it, also when continue skips the record.
                        Logger.Start(string.Format("CancelarSecao({0}/{1}/{2} -> {3})", cancelamento.ValoresNome["CODIGOLINHA"], cancelamento.ValoresNome["CODIGOTABELA"], cancelamento.ValoresNome["CODIGOJORNADA"], cancelamento.ValoresNome["DATAEXECUCAO"].Split(' ')[0]));

                        List<TabelaFisicaLinhasTabelas> fcvsAtuais = CarregarFCVsAtuais(cancelamento);
                        // A null FCV list skips the record with nothing written. An empty list
                        // still opens and applies an empty transaction.
                        if (fcvsAtuais == null) { Logger.Debug("Sem FCV atual."); continue; }

                        List<TabelaFisicaLinhasTabelas> alteradas = new List<TabelaFisicaLinhasTabelas>();
                        List<TabelaFisicaLinhasTerminais> terminaisSuprimidos = new List<TabelaFisicaLinhasTerminais>();
                        List<TabelaFisicaLinhasTerminais> terminaisAtual = null;
                        List<TabelaFisicaVeiculosAlarmes> veiculosAlarmes = new List<TabelaFisicaVeiculosAlarmes>();
                        List<TabelaFisicaVeiculosAlarmes_Inf_Din> veiculosAlarmesInfDin = new List<TabelaFisicaVeiculosAlarmes_Inf_Din>();
                        int totalTerminaisSuprimidos = 0;


                        foreach (var fcvAtual in fcvsAtuais)
                        {
                            bool suprimirPrimeiro = false;
                            bool suprimirUltimo = false;
                            bool alterada = false;

                            // The window is parsed again for every FCV. A bad HORAINICIO throws
                            // and fails the whole batch. An unparseable HORATERMINO, one below the
                            // year-1900 floor, or one earlier than HORAINICIO becomes
                            // DateTime.MaxValue, so the window has no end. CarregarTerminaisRange
                            // applies the same rules, so both see the same window.
                            DateTime horaInicio = DateTime.Parse(cancelamento.ValoresNome["HORAINICIO"]);
                            DateTime horaTermino;
                            if (!DateTime.TryParse(cancelamento.ValoresNome["HORATERMINO"], out horaTermino))
                                horaTermino = DateTime.MaxValue;
                            if (horaTermino < new DateTime(1900, 1, 1) || horaInicio > horaTermino)
                                horaTermino = DateTime.MaxValue;

                            int totalTerminais;
                            terminaisAtual = CarregarTerminaisRange(fcvAtual, cancelamento, out totalTerminais);

                            Logger.Debug("FCV código " + fcvAtual.codigo);
                            Logger.Debug("Início: " + fcvAtual.data_hora_inicio + ", término: " + fcvAtual.data_hora_fim_previsto);

                            // Cases are tested in order. With a window of 10:00–12:00, an FCV of
                            // 10:00–14:00 starts exactly at the window and runs past it, so its
                            // start moves to 12:00.
                            if (fcvAtual.data_hora_inicio.Value == horaInicio && fcvAtual.data_hora_fim_previsto > horaTermino)
                            {
                                Logger.Debug("Alterando a hora de início para " + horaTermino);
                                fcvAtual.data_hora_inicio = horaTermino;
                                alterada = true;
                            }
                            else if (fcvAtual.data_hora_inicio.Value >= horaInicio && fcvAtual.data_hora_fim_previsto <= horaTermino)
                            {
                                // An FCV lying wholly inside the window, e.g. 10:30–11:30, is
                                // marked cancelled, with end type 3 and the current time as its
                                // realized end. An FCV of exactly 10:00–12:00 also lands here,
                                // because it fails the first case. Every in-window terminal of
                                // such an FCV is annulled.
                                Logger.Debug("Suprimindo a FCV por completo. - codigo = " + fcvAtual.codigo);
                                fcvAtual.data_hora_fim_realizado = DateTime.Now;
                                fcvAtual.tipo_fim_realizado = 3;
                                fcvAtual.cancelado = "T";
                                alterada = true;
                                suprimirPrimeiro = suprimirUltimo = true;
                            }
                            else if (fcvAtual.data_hora_fim_previsto.Value.Between(horaInicio, horaTermino))
                            {
                                // An FCV whose planned end falls in the window, e.g. 08:00–11:00,
                                // is cut to end at 10:00. An FCV of 08:00–14:00 matches no case,
                                // so it is not saved, but its in-window terminals are still
                                // annulled below.
                                Logger.Debug("Alterando a hora de término para " + horaInicio);
                                fcvAtual.data_hora_fim_previsto = horaInicio;
                                alterada = true;
                                suprimirUltimo = true;
                                // When the first in-window terminal already has an actual arrival,
                                // that arrival becomes the realized end.
                                if (terminaisAtual.Count > 0 && terminaisAtual[0].hora_realizada_chegada != null)
                                {
                                    fcvAtual.tipo_fim_realizado = 3;
                                    fcvAtual.data_hora_fim_realizado = terminaisAtual[0].hora_realizada_chegada;
                                }
                            }

                            // Every in-window terminal is queued for saving, whether or not the
                            // FCV itself changed.
                            terminaisSuprimidos.AddRange(terminaisAtual);
                            totalTerminaisSuprimidos += totalTerminais;

                            // The flags decide whether the first terminal keeps its arrival and
                            // the last keeps its departure.
                            SuprimirTerminaisAtual(terminaisAtual, suprimirPrimeiro, suprimirUltimo);

                            var codigosTerminaisAtual = terminaisAtual.Select(t => t.codigo).ToList();

                            if (terminaisAtual.Count > 0)
                            {
                                // The alarm lists are passed by ref, and they are the lists
                                // persisted after the loop. The linha-tabela code comes from the
                                // first in-window terminal. Nothing is called when no terminal is
                                // in the window.
                                ManipulaAlarmesController.ValidarAlarmes(m_DAO, terminaisAtual[0].codigo_linhas_tabelas, codigosTerminaisAtual, suprimirPrimeiro, suprimirUltimo, ref veiculosAlarmes, ref veiculosAlarmesInfDin);
                            }

                            if (alterada)
                            {
                                Logger.Log("Atualizando FCV " + fcvAtual.codigo);
                                // Sets the atualizado flag before queueing, so each saved FCV
                                // carries it.
                                fcvAtual.atualizado = "T";
                                alteradas.Add(fcvAtual);
                            }
                        }

                        // The record's updates are written in a fixed order (FCVs, terminals,
                        // alarms, then dynamic alarm info) and applied together. A failure here
                        // goes to the catch below, and the remaining records are not processed.
                        m_DAO.IniciarTransacao();

                        foreach (var linha in alteradas)
                            m_DAO.AtualizarLinha(linha);
                        foreach (var terminal in terminaisSuprimidos)
                            m_DAO.AtualizarTerminal(terminal);
                        foreach (var alarme in veiculosAlarmes)
                            m_DAO.AtualizarVeiculosAlarmes(alarme);
                        foreach (var alarmeInfDin in veiculosAlarmesInfDin)
                            m_DAO.AtualizarVeiculosAlarmesInfDin(alarmeInfDin);

                        m_DAO.AplicarTransacao();
                    }
                    finally
                    {
                        Logger.End();
                    }
                }
                mensagem = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                mensagem = "Erro ao processar lote: " + Logger.ErrorMessage(ex);
                Logger.Error(ex);
                Logger.Log("Cancelando a transação.");
                // Cancels the transaction open for the failing record.
                m_DAO.CancelarTransacao();
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Builds a search row from the record's line, table, journey and execution date plus the
        /// configured company code, and lets the DAO return the matching FCVs. A malformed
        /// DATAEXECUCAO throws from DateTime.Parse.
        /// </summary>
        private List<TabelaFisicaLinhasTabelas> CarregarFCVsAtuais(RegistroHorizontalEntity registro)
        {
            TabelaFisicaLinhasTabelas fcvBusca = new TabelaFisicaLinhasTabelas()
            {
                codigo_empresa = Configuracao.CodigoEmpresa,
                identificador_linha = registro.ValoresNome["CODIGOLINHA"],
                identificador_tabela = registro.ValoresNome["CODIGOTABELA"],
                identificador_jornada = registro.ValoresNome["CODIGOJORNADA"],
                data_execucao = DateTime.Parse(registro.ValoresNome["DATAEXECUCAO"]),
            };

            return m_DAO.CarregarFCV(fcvBusca);
        }

        /// <summary>
        /// Returns the FCV's terminals whose planned arrival is at or after the window start and
        /// whose planned departure is at or before the window end. totalTerminais is the count
        /// before filtering.
        /// </summary>
        private List<TabelaFisicaLinhasTerminais> CarregarTerminaisRange(TabelaFisicaLinhasTabelas fcvAtual, RegistroHorizontalEntity registro, out int totalTerminais)
        {
            var terminais = m_DAO.CarregarLinhasTerminais(fcvAtual);

            totalTerminais = terminais.Count;

            DateTime horaInicio = DateTime.Parse(registro.ValoresNome["HORAINICIO"]);
            DateTime horaTermino;
            if (!DateTime.TryParse(registro.ValoresNome["HORATERMINO"], out horaTermino))
                horaTermino = DateTime.MaxValue;
            if (horaTermino < new DateTime(1900, 1, 1) || horaInicio > horaTermino)
                horaTermino = DateTime.MaxValue;

            return terminais.FindAll(x => x.hora_prevista_chegada >= horaInicio && x.hora_prevista_saida <= horaTermino);
        }

        /// <summary>
        /// Annuls arrivals and departures of the in-window terminals. The first terminal keeps its
        /// arrival and the last keeps its departure unless the matching flag is set.
        /// </summary>
        private void SuprimirTerminaisAtual(List<TabelaFisicaLinhasTerminais> terminaisAtual, bool suprimirPrimeiro, bool suprimirUltimo)
        {
            if (terminaisAtual.Count == 0)
                return;

            // Example with four terminals and both flags false: index 0 gets only saida_anulada,
            // index 3 gets only chegada_anulada, and the loop annuls both at indices 1 and 2. With
            // both flags true, the loop covers indices 0 to 3. With a single terminal and both
            // flags false, the loop is empty and that terminal gets both marks from the two else
            // branches.
            int comeco = 1;
            int final = terminaisAtual.Count - 1;

            if (suprimirPrimeiro)
            {
                comeco = 0;
            }
            else
            {
                Logger.Debug("Anulando saída do terminal " + terminaisAtual[0].codigo);
                terminaisAtual[0].saida_anulada = "T";
            }


            if (suprimirUltimo)
            {
                final = terminaisAtual.Count;
            }
            else
            {
                Logger.Debug("Anulando chegada no terminal " + terminaisAtual[terminaisAtual.Count - 1].codigo);
                terminaisAtual[terminaisAtual.Count - 1].chegada_anulada = "T";
            }

            for (int i = comeco; i < final; i++)
            {
                Logger.Debug("Anulando chegada e saída no terminal " + terminaisAtual[i].codigo);
                terminaisAtual[i].chegada_anulada = "T";
                terminaisAtual[i].saida_anulada = "T";
            }
        }
    }
}
