/*
 * Applies a batch of imported driver changes to scheduled trips. ProcessarLote loads the batch
 * rows and, for each row, finds the matching trips through CarregarFCVsAtuais and builds the
 * incoming driver period with CriarNovoMotorista. It compares that period against every driver
 * period already on the trip using the validarRegra checks, and queues trimmed or replaced periods
 * as delete-plus-insert pairs. It then reassigns the trip's terminals that fall inside the new
 * period, deciding which driver arrives and which leaves at pass-through stops. After each row,
 * the queued deletes and inserts are written inside one transaction, followed by the terminal
 * updates. m_DAO is fetched at the start of ProcessarLote and disposed at its end, so the helper
 * methods work only while that call is running.
 */
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Controller
{
    /// <summary>
    /// Holds per-call state in its fields, which each ProcessarLote call overwrites.
    /// </summary>
    public class TrocaMotoristaController
    {
        /// <summary>
        /// Set from DAWrapperPluginImpPeldavik.Instancia at the start of ProcessarLote and disposed
        /// in its finally block. Every helper below reads it, so they are usable only during that
        /// call.
        /// </summary>
        private IProvedorDAO m_DAO;
        /// <summary>
        /// Batch rows of the import table for the lot being processed, replaced on each call.
        /// </summary>
        private List<RegistroHorizontalEntity> m_LinhasMotorista { get; set; }

        /// <summary>
        /// Returns true with an empty mensagem when the loop finishes. A failure outside the
        /// per-row handling returns false, puts the error text in mensagem and cancels the
        /// transaction. Errors inside one row are logged and the loop moves on to the next row.
        /// </summary>
        public bool ProcessarLote(LoteEntity lote, out string mensagem)
        {
            TabelasVerticais.API.Logger.Start(this, "ProcessarLote");
            try
            {
                m_DAO = DAWrapperPluginImpPeldavik.Instancia;
                TabelasVerticais.API.Logger.Log("Carregando os dados do lote (" + lote.Codigo + "," + Config.Configuracao.CodigoTabelaLINHASMOTORISTAIMP + ")...");
                // The table is looked up in TabelaEntity.Cache by its configured code. A loading
                // error lands in the outer catch and fails the whole batch.
                m_LinhasMotorista = m_DAO.CarregarRegistros(TabelaEntity.Cache[Config.Configuracao.CodigoTabelaLINHASMOTORISTAIMP], lote);
                TabelasVerticais.API.Logger.Log("Carregou " + m_LinhasMotorista.Count + " trocas.");
                // These queues live across rows but are emptied after each row's save, so each
                // save writes only that row's changes.
                var motoristaInserir = new List<TabelaFisicaLinhasMotorista>();
                var motoristaExcluir = new List<TabelaFisicaLinhasMotorista>();
                var ListaMotoristasRange = new List<TabelaFisicaLinhasMotorista>();
                var ListaTerminais = new List<TabelaFisicaLinhasTerminais>();
                List<TabelaFisicaLinhasTerminais> ListaTerm = null;
                foreach (var registro in m_LinhasMotorista)
                {
                    // Any exception while computing one row is caught below and only logged. The
                    // save that follows still writes whatever the row had queued before the
                    // failure.
                    try
                    {
                        TabelasVerticais.API.Logger.Start("Processando o registro:");
                        try
                        {
                            foreach (var valor in registro.ValoresNome)
                            {
                                TabelasVerticais.API.Logger.Log(valor.Key + ": " + valor.Value);
                            }
                        }
                        finally { TabelasVerticais.API.Logger.End(); }

                        // Opens a log scope that the finally block at the end of the row closes. A
                        // key missing from ValoresNome throws here and is handled by the per-row
                        // catch.
                        TabelasVerticais.API.Logger.Start(string.Format("EfetuarTroca({0}/{1}/{2} - {3:dd/MM/yyyy} -> {4})", registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDLINHA],
                        registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDTABELA],
                        registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDJORNADA],
                        registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_DTEXECUCAO],
                        registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDMOTORISTA]));

                        // An empty result, which is also what CarregarFCVsAtuais returns when the
                        // DAO gives null, means the row changes nothing.
                        var fcvs = CarregarFCVsAtuais(registro);
                        if (fcvs.Count == 0)
                            TabelasVerticais.API.Logger.Log("Não encontrou fcv para realizar a troca");
                        foreach (var fcv in fcvs)
                        {
                            var novoMotorista = CriarNovoMotorista(fcv, registro);
                            // Existing periods are compared one by one. Each continue lets at most
                            // one rule act on a given period, so the order of the checks decides
                            // which rule applies.
                            ListaMotoristasRange = CarregarMotoristasRange(fcv, registro);
                            foreach (var motoristaVelho in ListaMotoristasRange)
                            {
                                //REGRA 1 -  O ITEM ATUAL É IGUAL O NOVO ITEM
                                if (validarRegra1(novoMotorista, (DateTime)motoristaVelho.entrada_prevista, (DateTime)motoristaVelho.saida_prevista, motoristaVelho.identificador_motorista))
                                {
                                    // Same window and same driver, or a new window that strictly
                                    // contains the old one: the existing period is left as it is.
                                    continue;
                                }
                                //REGRA 2 -  O ITEM ATUAL COMEÇA ANTES UM NOVO ITEM E TERMINA DENTRO DO NOVO ITEM
                                if (validarRegra3(novoMotorista, (DateTime)motoristaVelho.entrada_prevista, (DateTime)motoristaVelho.saida_prevista))
                                {
                                    // The new start falls strictly inside the old period, so the
                                    // old period is cut to end there. Example: old 08:00–12:00 and
                                    // new 10:00–14:00 give a copy of 08:00–10:00. With old
                                    // 08:00–16:00 and new 10:00–12:00, this check also matches
                                    // first, so the period becomes 08:00–10:00 and validarRegra2
                                    // is not reached.
                                    motoristaVelho.saida_prevista = novoMotorista.entrada_prevista;
                                    // The trimmed values go into a fresh object whose codigo is
                                    // left at its default, and the edited original is queued for
                                    // deletion. The change is therefore saved as a delete plus an
                                    // insert.
                                    TabelaFisicaLinhasMotorista ItemNovo = new TabelaFisicaLinhasMotorista();
                                    ItemNovo.codigo_linhas_tabelas = motoristaVelho.codigo_linhas_tabelas;
                                    ItemNovo.identificador_motorista = motoristaVelho.identificador_motorista;
                                    ItemNovo.descricao_motorista = motoristaVelho.descricao_motorista;
                                    ItemNovo.entrada_prevista = motoristaVelho.entrada_prevista;
                                    ItemNovo.saida_prevista = motoristaVelho.saida_prevista;
                                    motoristaInserir.Add(ItemNovo);
                                    // Deletes and inserts are saved together further down, so a
                                    // failed insert keeps the original.
                                    motoristaExcluir.Add(motoristaVelho);
                                    continue;
                                }
                                //REGRA 3 -  O ITEM ATUAL COMEÇA DENTRO O NOVO ITEM E TERMINA DEPOIS DO NOVO ITEM
                                if (validarRegra2(novoMotorista, (DateTime)motoristaVelho.entrada_prevista, (DateTime)motoristaVelho.saida_prevista))
                                {
                                    // The new end falls strictly inside the old period, so the old
                                    // period now starts there. Example: old 10:00–16:00 and new
                                    // 08:00–12:00 give a copy of 12:00–16:00.
                                    motoristaVelho.entrada_prevista = novoMotorista.saida_prevista;
                                    var ItemNovo = new TabelaFisicaLinhasMotorista();
                                    ItemNovo.codigo_linhas_tabelas = motoristaVelho.codigo_linhas_tabelas;
                                    ItemNovo.identificador_motorista = motoristaVelho.identificador_motorista;
                                    ItemNovo.descricao_motorista = motoristaVelho.descricao_motorista;
                                    ItemNovo.entrada_prevista = motoristaVelho.entrada_prevista;
                                    ItemNovo.saida_prevista = motoristaVelho.saida_prevista;
                                    motoristaInserir.Add(ItemNovo);
                                    motoristaExcluir.Add(motoristaVelho);
                                    continue;
                                }
                                //REGRA 4 -  O ITEM ATUAL TEM O MESMO PERÍODO DO NOVO ITEM COM OUTRO MOTORISTA
                                if (validarRegra4(novoMotorista, (DateTime)motoristaVelho.entrada_prevista, (DateTime)motoristaVelho.saida_prevista, motoristaVelho.identificador_motorista))
                                {
                                    // Identical window with a different driver: the old period is
                                    // replaced by one carrying the new driver's code, nickname and
                                    // times. Only this branch writes the incoming driver;
                                    // novoMotorista itself is never queued.
                                    var ItemNovo = new TabelaFisicaLinhasMotorista();
                                    ItemNovo.codigo_linhas_tabelas = motoristaVelho.codigo_linhas_tabelas;
                                    ItemNovo.identificador_motorista = novoMotorista.identificador_motorista;
                                    ItemNovo.descricao_motorista = novoMotorista.descricao_motorista;
                                    ItemNovo.entrada_prevista = novoMotorista.entrada_prevista;
                                    ItemNovo.saida_prevista = novoMotorista.saida_prevista;
                                    motoristaInserir.Add(ItemNovo);
                                    motoristaExcluir.Add(motoristaVelho);
                                    continue;
                                }
                            }

                            // Only codigo is filled in, as the key for loading this trip's
                            // terminals.
                            var fcv_novo = new TabelaFisicaLinhasTabelas { codigo = fcv.codigo };
                            ListaTerm = m_DAO.CarregarLinhasTerminais(fcv_novo);
                            int primeiroTerminal = 0;
                            if (ListaTerm != null)
                            {
                                // The first terminal is taken from the list as it is returned,
                                // before the sort below (0 when the trip has none). Its code is
                                // excluded from the handover logic further down.
                                primeiroTerminal = ListaTerm.Select((x) => x.codigo).FirstOrDefault();
                            }
                            // Sorted by arrival, so ListaTermRange, which filters this list,
                            // visits terminals in time order. The handover flag below depends on
                            // that order.
                            ListaTerm = ListaTerm.OrderBy((x) => x.hora_prevista_chegada).ToList();
                            // Keeps terminals whose whole stop lies within the new window, bounds
                            // included. Example: a window of 10:00–14:00 keeps a stop at
                            // 10:00–10:05 but not one at 09:58–10:02.
                            var ListaTermRange = ListaTerm.Where((x) => x.hora_prevista_chegada >= novoMotorista.entrada_prevista && x.hora_prevista_saida <= novoMotorista.saida_prevista).ToList();
                            ListaTermRange.ForEach((x) => TabelasVerticais.API.Logger.Log(" Alterações motoristas Terminais -  CODIGO = " + x.codigo + " - CODIGO_LINHAS_TABELAS = " + x.codigo_linhas_tabelas + " - HORA_PREVISTA_CHEGADA = " + x.hora_prevista_chegada + " - HORA_PREVISTA_SAIDA = " + x.hora_prevista_saida +
                                " - IDENTIFICADOR_MOTORISTA_OLD = " + x.identificador_motorista + " - IDENTIFICADOR_MOTORISTA_NEW = " + novoMotorista.identificador_motorista));
                            // Stays false until the first terminal in the range is reassigned.
                            // Example: a stop at 10:00–10:05 goes wholly to the new driver and
                            // sets it, so a later stop at 11:00–11:00 gets the new driver on both
                            // sides.
                            bool motorista_old_setado = false;
                            ListaTermRange.ForEach((x) =>
                            {
                                //ALTERAR MOTORISTA ENTRADA E SAIDA IGUAIS
                                if (x.hora_prevista_chegada == x.hora_prevista_saida && x.codigo != primeiroTerminal)
                                {
                                    if (!motorista_old_setado)
                                    {
                                        // The previous stop is the one whose codigo is one less.
                                        // It is searched in the full list, so it may lie outside
                                        // the window.
                                        var item_anterior = ListaTerm.Where((y) => y.codigo == x.codigo - 1).FirstOrDefault();
                                        // If that stop exists and its departing driver differs
                                        // from this stop's current driver, the arriving side takes
                                        // that departing driver. Otherwise it keeps this stop's
                                        // current driver.
                                        if (item_anterior != null && item_anterior.identificador_motorista_saida != x.identificador_motorista)
                                        {
                                            x.identificador_motorista_entrada = item_anterior.identificador_motorista_saida;
                                            x.identificador_motorista_saida = novoMotorista.identificador_motorista;
                                            x.identificador_motorista = novoMotorista.identificador_motorista; // PARA MOSTRAR A ALTERACAO
                                            motorista_old_setado = true;
                                            TabelasVerticais.API.Logger.Log("Terminais Alterados Motoristas -  CODIGO = " + x.codigo + " - CODIGO_LINHAS_TABELAS = " + x.codigo_linhas_tabelas + " - HORA_PREVISTA_CHEGADA = " + x.hora_prevista_chegada + " - HORA_PREVISTA_SAIDA = " + x.hora_prevista_saida +
                                                " - IDENTIFICADOR_MOTORISTA_ENTRADA = " + x.identificador_motorista_entrada + " - IDENTIFICADOR_MOTORISTA_SAIDA = " + x.identificador_motorista_saida);
                                        }
                                        else
                                        {
                                            x.identificador_motorista_entrada = x.identificador_motorista;
                                            x.identificador_motorista_saida = novoMotorista.identificador_motorista;
                                            x.identificador_motorista = novoMotorista.identificador_motorista; //PARA MOSTRAR A ALTERACAO
                                            motorista_old_setado = true;
                                            TabelasVerticais.API.Logger.Log("Terminais Alterados Motoristas -  CODIGO = " + x.codigo + " - CODIGO_LINHAS_TABELAS = " + x.codigo_linhas_tabelas + " - HORA_PREVISTA_CHEGADA = " + x.hora_prevista_chegada + " - HORA_PREVISTA_SAIDA = " + x.hora_prevista_saida +
                                                " - IDENTIFICADOR_MOTORISTA_ENTRADA = " + x.identificador_motorista_entrada + " - IDENTIFICADOR_MOTORISTA_SAIDA = " + x.identificador_motorista_saida);
                                        }
                                    }
                                    else
                                    {
                                        // Once the handover has been placed, later pass-through
                                        // stops inside the window belong wholly to the new driver.
                                        x.identificador_motorista_entrada = novoMotorista.identificador_motorista;
                                        x.identificador_motorista_saida = novoMotorista.identificador_motorista;
                                        x.identificador_motorista = novoMotorista.identificador_motorista;//PARA MOSTRAR A ALTERACAO
                                        TabelasVerticais.API.Logger.Log("Terminais Alterados Motoristas -  CODIGO = " + x.codigo + " - CODIGO_LINHAS_TABELAS = " + x.codigo_linhas_tabelas + " - HORA_PREVISTA_CHEGADA = " + x.hora_prevista_chegada + " - HORA_PREVISTA_SAIDA = " + x.hora_prevista_saida +
                                            " - IDENTIFICADOR_MOTORISTA_ENTRADA = " + x.identificador_motorista_entrada + " - IDENTIFICADOR_MOTORISTA_SAIDA = " + x.identificador_motorista_saida);
                                    }

                                }
                                else
                                {
                                    // Stops with a dwell time, and the first terminal, go wholly
                                    // to the new driver. This also counts as the handover having
                                    // been placed.
                                    x.identificador_motorista = novoMotorista.identificador_motorista;
                                    x.identificador_motorista_entrada = novoMotorista.identificador_motorista;
                                    x.identificador_motorista_saida = novoMotorista.identificador_motorista;
                                    motorista_old_setado = true;
                                }
                            });
                            // The whole sorted list is queued, including terminals outside the
                            // window, which this pass leaves unchanged.
                            ListaTerminais.AddRange(ListaTerm);
                        }
                    }
                    catch (Exception ex)
                    {
                        TabelasVerticais.API.Logger.ErrorInner(ex);
                    }
                    finally
                    {
                        TabelasVerticais.API.Logger.End();
                    }
                    // Deletes run before inserts inside one transaction. A failure here is not
                    // caught per row; it goes to the outer catch, which cancels the transaction
                    // and stops the batch.
                    m_DAO.IniciarTransacao();
                    motoristaExcluir.ForEach(z => TabelasVerticais.API.Logger.Log(" motoristaExcluir -  CODIGO = " + z.codigo + " - CODIGO_LINHAS_TABELAS = " + z.codigo_linhas_tabelas + " - IDENTIFICADOR_MOTORISTA = " + z.identificador_motorista + " - ENTRADA_PREVISTA = " + z.entrada_prevista + " - DESCRICAO_MOTORISTA = " + z.descricao_motorista + " - SAIDA_PREVISTA = " + z.saida_prevista));
                    foreach (var m in motoristaExcluir)
                    {
                        m_DAO.ApagarMotorista(m);
                    }
                    motoristaExcluir.Clear();
                    motoristaInserir.ForEach(z => TabelasVerticais.API.Logger.Log(" motoristaInserir -  CODIGO = " + z.codigo + " - CODIGO_LINHAS_TABELAS = " + z.codigo_linhas_tabelas + " - IDENTIFICADOR_MOTORISTA = " + z.identificador_motorista + " - ENTRADA_PREVISTA = " + z.entrada_prevista + " - DESCRICAO_MOTORISTA = " + z.descricao_motorista + " - SAIDA_PREVISTA = " + z.saida_prevista));
                    // Distinct() drops entries that are equal under the type's default equality
                    // before inserting.
                    foreach (var m in motoristaInserir.Distinct())
                    {
                        m_DAO.InserirMotorista(m);
                    }
                    motoristaInserir.Clear();
                    m_DAO.AplicarTransacao();
                    // Terminal updates run after the first AplicarTransacao, and a second
                    // AplicarTransacao call follows them.
                    ListaTerminais.ForEach((x) => m_DAO.AtualizarTerminal(x));
                    ListaTerminais.Clear();
                    m_DAO.AplicarTransacao();
                }
                mensagem = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                mensagem = "Erro ao processar lote: " + TabelasVerticais.API.Logger.ErrorMessage(ex);
                TabelasVerticais.API.Logger.Error(ex);
                TabelasVerticais.API.Logger.Log("Cancelando a transação.");
                m_DAO.CancelarTransacao();
                return false;
            }
            finally
            {
                // Runs on both success and failure, so each call must fetch the DAO again, as the
                // start of this method does.
                m_DAO.Dispose();
                TabelasVerticais.API.Logger.End();
            }

        }

        /// <summary>
        /// Sets codigo to -1 and fills in the trip code plus the row's nickname, driver code and
        /// parsed times. DateTime.Parse uses the current culture and throws on a malformed value,
        /// which the per-row catch logs.
        /// </summary>
        private TabelaFisicaLinhasMotorista CriarNovoMotorista(TabelaFisicaLinhasTabelas fcvAtual, RegistroHorizontalEntity registro)
        {
            TabelaFisicaLinhasMotorista novoMotorista = new TabelaFisicaLinhasMotorista();
            novoMotorista.codigo = -1;
            novoMotorista.codigo_linhas_tabelas = fcvAtual.codigo;
            novoMotorista.descricao_motorista = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_APELIDOMOTORISTA];
            novoMotorista.entrada_prevista = DateTime.Parse(registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_ENTRADAPREVISTA]);
            novoMotorista.saida_prevista = DateTime.Parse(registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_SAIDAPREVISTA]);
            novoMotorista.identificador_motorista = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDMOTORISTA];

            return novoMotorista;
        }

        /// <summary>
        /// Returns the list from CarregarMotoristas for the trip as it comes, so every period on
        /// the trip reaches the rule checks. A malformed time string still throws from the parses.
        /// </summary>
        private List<TabelaFisicaLinhasMotorista> CarregarMotoristasRange(TabelaFisicaLinhasTabelas fcvAtual, RegistroHorizontalEntity registro)
        {
            List<TabelaFisicaLinhasMotorista> motoristas = m_DAO.CarregarMotoristas(fcvAtual.codigo);
            DateTime horaInicio = DateTime.Parse(registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_ENTRADAPREVISTA]);
            DateTime horaTermino = DateTime.Parse(registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_SAIDAPREVISTA]);

            return motoristas;
        }

        /// <summary>
        /// True when the window and driver match exactly, or when the new window starts strictly
        /// before and ends strictly after the existing one. Example: new 08:00–16:00 against old
        /// 10:00–12:00 returns true for any drivers.
        /// </summary>
        private bool validarRegra1(TabelaFisicaLinhasMotorista novoItem, DateTime horaInicio, DateTime horaTermino, string identificador_motorista)
        {
            return (
                ((novoItem.entrada_prevista == horaInicio && novoItem.saida_prevista == horaTermino) && novoItem.identificador_motorista == identificador_motorista)
                ||
                ((novoItem.entrada_prevista < horaInicio && novoItem.saida_prevista > horaTermino))
                );
        }
        /// <summary>
        /// True when the new end lies strictly between the existing start and end. Touching a bound
        /// does not count, so a new period ending at 12:00 against old 12:00–16:00 gives false.
        /// </summary>
        private bool validarRegra2(TabelaFisicaLinhasMotorista novoItem, DateTime horaInicio, DateTime horaTermino)
        {
            return (
                (novoItem.saida_prevista > horaInicio && novoItem.saida_prevista < horaTermino)
                );
        }
        /// <summary>
        /// True when the new start lies strictly between the existing start and end. ProcessarLote
        /// calls it for the rule labelled 2.
        /// </summary>
        private bool validarRegra3(TabelaFisicaLinhasMotorista novoItem, DateTime horaInicio, DateTime horaTermino)
        {
            return (
                (novoItem.entrada_prevista > horaInicio && novoItem.entrada_prevista < horaTermino)
                );
        }
        /// <summary>
        /// True only for an exact window match with a different driver code. The string comparison
        /// is ordinal and case-sensitive.
        /// </summary>
        private bool validarRegra4(TabelaFisicaLinhasMotorista novoItem, DateTime horaInicio, DateTime horaTermino, string identificador_motorista)
        {
            return (
                ((novoItem.entrada_prevista == horaInicio && novoItem.saida_prevista == horaTermino) && novoItem.identificador_motorista != identificador_motorista)
                );
        }

        /// <summary>
        /// Builds the same lookup key as CarregarFCVsAtuais but returns only the first match. An
        /// empty list makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private TabelaFisicaLinhasTabelas CarregarFCVAtual(RegistroHorizontalEntity registro)
        {

            TabelaFisicaLinhasTabelas fcv = new TabelaFisicaLinhasTabelas
            {
                codigo_empresa = Config.Configuracao.CodigoEmpresa,
                identificador_linha = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDLINHA],
                identificador_tabela = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDTABELA],
                identificador_jornada = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDJORNADA],
                data_execucao = DateTime.Parse(registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_DTEXECUCAO])
            };
            return m_DAO.CarregarFCV(fcv)[0];
        }
        /// <summary>
        /// Looks up trips by company, line, table, journey and execution date taken from the row. A
        /// null from CarregarFCV becomes an empty list, so the caller can iterate without a check.
        /// </summary>
        private List<TabelaFisicaLinhasTabelas> CarregarFCVsAtuais(RegistroHorizontalEntity registro)
        {

            TabelaFisicaLinhasTabelas fcv = new TabelaFisicaLinhasTabelas
            {
                codigo_empresa = Config.Configuracao.CodigoEmpresa,
                identificador_linha = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDLINHA],
                identificador_tabela = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDTABELA],
                identificador_jornada = registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDJORNADA],
                data_execucao = DateTime.Parse(registro.ValoresNome[Config.Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_DTEXECUCAO])
            };
            var retorno = m_DAO.CarregarFCV(fcv);
            return retorno == null ? new List<TabelaFisicaLinhasTabelas>() : retorno;
        }

    }
}
