/*
 * Applies a batch of imported conductor changes to the stored schedule records (FCVs). Each
 * imported row is looked up by company, line, table, journey and execution date. For each FCV
 * found, a new conductor is built from the row and each stored conductor is tested against it with
 * three time rules. All stored conductors are then deleted and reinserted, either trimmed,
 * unchanged or dropped, together with the new one. Each row is written in its own DAO transaction,
 * and m_DAO is shared by the helpers and lives only for one ProcessarLote call.
 */
namespace PluginImportacaoPeldavik.Controller
{
    using System;
    using System.Collections.Generic;


    using PluginImportacaoPeldavik.Config;
    using TabelasVerticais.API;
    using TabelasVerticais.Entity;

    using PluginImportacaoPeldavik.Model;
    using PluginImportacaoPeldavik.Model.Entity;

    public class TrocaCobradorController
    {
        /// <summary>
        /// Rows of the batch's import table, loaded at the start of ProcessarLote and walked one by
        /// one.
        /// </summary>
        private List<RegistroHorizontalEntity> m_LinhasCobrador
        {
            get; set;
        }

        /// <summary>
        /// Assigned at the start of ProcessarLote and disposed in its finally, so the helper
        /// methods below only work while that call is running.
        /// </summary>
        private IProvedorDAO m_DAO;

        /// <summary>
        /// Returns true with an empty message once every row has been handled. A row that throws is
        /// only logged, so the batch can still return true. An error outside the per-row handler
        /// returns false with the error text.
        /// </summary>
        public bool ProcessarLote(LoteEntity lote, out string mensagem)
        {
            Logger.Start(this, "ProcessarLote");

            try
            {
                m_DAO = DAWrapperPluginImpPeldavik.Instancia;

                // carregar os cobradores do lote
                Logger.Log("Carregando os dados do lote (" + lote.Codigo + "," + Configuracao.CodigoTabelaLINHASCOBRADORIMP + ")...");
                m_LinhasCobrador = m_DAO.CarregarRegistros(TabelaEntity.Cache[Configuracao.CodigoTabelaLINHASCOBRADORIMP], lote);
                
                //Lista de cobradores que serão criados(tabelas processadas).
                List<TabelaFisicaLinhasCobradores> listaNovosCobradores = new List<TabelaFisicaLinhasCobradores>();
                //Lista de cobradores que serão removidos(tabelas verticais - quebradas).
                List<TabelaFisicaLinhasCobradores> listaRemovidosCobradores = new List<TabelaFisicaLinhasCobradores>();
                // Reassigned for each FCV, and holds the conductors currently stored under it.
                List<TabelaFisicaLinhasCobradores> listaCobradoresRange = new List<TabelaFisicaLinhasCobradores>();

                foreach (var registro in m_LinhasCobrador)
                {
                    try
                    {
                        Logger.Start(string.Format("EfetuarTroca({0}/{1}/{2} - {3:dd/MM/yyyy} -> {4})",
                        registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_CDLINHA],
                        registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_CDTABELA],
                        registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_CDJORNADA],
                        registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_DTEXECUCAO],
                        registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_CDCOBRADOR]));

                        //Carrega os Fcvs atuais
                        List<TabelaFisicaLinhasTabelas> fcvsAtuais = CarregarFCVsAtuais(registro);

                        // With no FCV found, the loop below does nothing and the row's transaction
                        // commits no changes.
                        if (fcvsAtuais.Count == 0)
                            Logger.Log("Não encontrou fcv para realizar a troca");

                        //Itera sobre os fcvs
                        foreach (TabelaFisicaLinhasTabelas fcvAtual in fcvsAtuais)
                        {
                            //Cria o novo Cobrador
                            TabelaFisicaLinhasCobradores novoItem = CriarNovoCobrador(fcvAtual, registro);
                            //Carrega os cobradores do fcv
                            listaCobradoresRange = CarregarCobradoresRange(fcvAtual, registro);
                            //Preenche lista de remoção
                            listaRemovidosCobradores.AddRange(listaCobradoresRange);

                            bool sucessoValidacao = false;
                            // Rules are tried in order 1, 3, 2. Example: stored 08:00-12:00 and
                            // new 10:00-14:00 fail rule 1, then match rule 3, because 10:00 lies
                            // inside the stored span.
                            foreach (var cobradorRange in listaCobradoresRange)
                            {
                                sucessoValidacao = false;
                                //Valida se os valores passados são iguais a já registrados.
                                if (validarRegra1(novoItem, cobradorRange.entrada_prevista.Value, cobradorRange.saida_prevista.Value))
                                {
                                    sucessoValidacao = true;
                                    Logger.Log("Validou regra 1.");
                                }
                                //Valida se saida é incoerente e faz ajustes pontuais.
                                else if (validarRegra3(novoItem, cobradorRange.entrada_prevista.Value, cobradorRange.saida_prevista.Value))
                                {
                                    // The stored span is cut to end where the new one starts, so
                                    // 08:00-12:00 becomes 08:00-10:00. The copy takes the link,
                                    // identifier, description and times, but not codigo.
                                    cobradorRange.saida_prevista = novoItem.entrada_prevista.Value;
                                    TabelaFisicaLinhasCobradores cobrador = new TabelaFisicaLinhasCobradores();
                                    cobrador.codigo_linhas_tabelas = cobradorRange.codigo_linhas_tabelas;
                                    cobrador.identificador_cobrador = cobradorRange.identificador_cobrador;
                                    cobrador.descricao_cobrador = cobradorRange.descricao_cobrador;
                                    cobrador.entrada_prevista = cobradorRange.entrada_prevista;
                                    cobrador.saida_prevista = cobradorRange.saida_prevista;

                                    listaNovosCobradores.Add(cobrador);
                                    sucessoValidacao = true;
                                    Logger.Log("Validou regra 3.");
                                }
                                //Valida se entrada é incoerente e faz ajustes pontuais.
                                else if (validarRegra2(novoItem, cobradorRange.entrada_prevista.Value, cobradorRange.saida_prevista.Value))
                                {
                                    // The stored span is moved to start where the new one ends.
                                    // Example: stored 12:00-16:00 and new 10:00-14:00 become
                                    // 14:00-16:00.
                                    cobradorRange.entrada_prevista = novoItem.saida_prevista.Value;
                                    TabelaFisicaLinhasCobradores cobrador = new TabelaFisicaLinhasCobradores();
                                    cobrador.codigo_linhas_tabelas = cobradorRange.codigo_linhas_tabelas;
                                    cobrador.identificador_cobrador = cobradorRange.identificador_cobrador;
                                    cobrador.descricao_cobrador = cobradorRange.descricao_cobrador;
                                    cobrador.entrada_prevista = cobradorRange.entrada_prevista;
                                    cobrador.saida_prevista = cobradorRange.saida_prevista;

                                    listaNovosCobradores.Add(cobrador);
                                    sucessoValidacao = true;
                                    Logger.Log("Validou regra 2.");
                                }
                                
                                // This covers spans with no overlap, such as stored 14:00-16:00
                                // against new 08:00-12:00. Because the checks are strict, it also
                                // covers spans that only touch at a boundary, such as 12:00-16:00
                                // against 08:00-12:00.
                                if(!sucessoValidacao)
                                {
                                    Logger.Log("Não validou nenhuma regra.");
                                    //Popula lista de novos cobradores com os cobradores antigos, pois eles são removidos e devem ser reinseridos sem modificação.
                                    listaNovosCobradores.Add(cobradorRange);
                                }
                            }

                            // The new conductor is added once per FCV, after that FCV's kept and
                            // trimmed conductors.
                            listaNovosCobradores.Add(novoItem);
                        }
                    }
                    catch (Exception error)
                    {
                        Logger.ErrorInner(error);
                        // A failed record writes nothing: its removals would go without their
                        // reinsertions.
                        listaRemovidosCobradores.Clear();
                        listaNovosCobradores.Clear();
                    }
                    finally
                    {
                        Logger.End();
                    }

                    // Removals and insertions share one transaction, so a failed insert keeps the
                    // old conductors.
                    m_DAO.IniciarTransacao();
                    // Deletions are issued before any insertion of the same row.
                    foreach (TabelaFisicaLinhasCobradores registroCobrador in listaRemovidosCobradores)
                    {
                        m_DAO.ApagarCobrador(registroCobrador);
                    }
                    // Clearing after each row keeps the next row from deleting or inserting this
                    // row's conductors again.
                    listaRemovidosCobradores.Clear();

                    foreach (TabelaFisicaLinhasCobradores newRegistroCobrador in listaNovosCobradores)
                    {
                        m_DAO.InserirCobrador(newRegistroCobrador);
                    }
                    listaNovosCobradores.Clear();
                    m_DAO.AplicarTransacao();
                }

                mensagem = string.Empty;
                return true;
            }
            catch (Exception error)
            {
                mensagem = "Erro ao processar lote: " + Logger.ErrorMessage(error);
                Logger.Error(error);

                Logger.Log("Cancelando a transação.");
                // Only the row in progress is rolled back, and rows committed earlier stay
                // written.
                m_DAO.CancelarTransacao();

                return false;
            }
            finally
            {
                // Runs on success and on failure, which is why the DAO is fetched again at the
                // start of every call.
                m_DAO.Dispose();

                Logger.End();
            }
        }

        /// <summary>
        /// The new conductor gets codigo -1, is linked to the FCV's codigo and takes its name,
        /// identifier and times from the row. DateTime.Parse follows the current culture and throws
        /// on bad text, and the per-row handler catches that exception.
        /// </summary>
        private TabelaFisicaLinhasCobradores CriarNovoCobrador(TabelaFisicaLinhasTabelas fcvAtual, RegistroHorizontalEntity registro)
        {
            TabelaFisicaLinhasCobradores novoCobrador = new TabelaFisicaLinhasCobradores();
            novoCobrador.codigo = -1;
            novoCobrador.codigo_linhas_tabelas = fcvAtual.codigo;
            novoCobrador.descricao_cobrador = registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_APELIDOCOBRADOR];
            novoCobrador.entrada_prevista = DateTime.Parse(registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_ENTRADAPREVISTA]);
            novoCobrador.saida_prevista = DateTime.Parse(registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_SAIDAPREVISTA]);
            novoCobrador.identificador_cobrador = registro.ValoresNome[Configuracao.TabelaLINHASCOBRADORIMP.NM_CAMPO_CDCOBRADOR];

            return novoCobrador;
        }

        //Carrega os cobradores do fcv
        private List<TabelaFisicaLinhasCobradores> CarregarCobradoresRange(TabelaFisicaLinhasTabelas fcvAtual, RegistroHorizontalEntity registro)
        {
            // Every conductor stored under the FCV's codigo is returned, whatever the row holds.
            return m_DAO.CarregarCobradores(fcvAtual.codigo);
        }

        private TabelaFisicaLinhasTabelas CarregarFCVAtual(RegistroHorizontalEntity registro)
        {
            TabelaFisicaLinhasTabelas fcvAtual = new TabelaFisicaLinhasTabelas
            {
                codigo_empresa = Configuracao.CodigoEmpresa,
                identificador_linha = registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDLINHA],
                identificador_tabela = registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDTABELA],
                identificador_jornada = registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDJORNADA],
                data_execucao = DateTime.Parse(registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_DTEXECUCAO])
            };

            return m_DAO.CarregarFCV(fcvAtual)[0];
        }

        /// <summary>
        /// The lookup key is the configured company plus the line, table, journey and execution
        /// date read from the row. A null DAO result becomes an empty list, so the caller can loop
        /// over it without checking.
        /// </summary>
        private List<TabelaFisicaLinhasTabelas> CarregarFCVsAtuais(RegistroHorizontalEntity registro)
        {
            TabelaFisicaLinhasTabelas fcvAtual = new TabelaFisicaLinhasTabelas
            {
                codigo_empresa = Configuracao.CodigoEmpresa,
                identificador_linha = registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDLINHA],
                identificador_tabela = registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDTABELA],
                identificador_jornada = registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDJORNADA],
                data_execucao = DateTime.Parse(registro.ValoresNome[Configuracao.TabelaLINHASMOTORISTAIMP.NM_CAMPO_DTEXECUCAO]),
            };

            List<TabelaFisicaLinhasTabelas> listaFcv = m_DAO.CarregarFCV(fcvAtual);

            return listaFcv == null ? new List<TabelaFisicaLinhasTabelas>() : listaFcv;
        }
        #region RegrasDeValidação

        //Regra: Se entrada e Saida forem iguais ao novo item, será um update.
        //  Obsevacao: Ou se o novo item começar antes do inicio e terminar depois do termino do range.
        private bool validarRegra1(TabelaFisicaLinhasCobradores novoItem, DateTime horaInicio, DateTime horaTermino)
        {
            // && binds tighter than ||, so this reads as equal spans or a new span that strictly
            // encloses the stored one. A null entrada or saida fails the equality test.
            if (novoItem.entrada_prevista == horaInicio && novoItem.saida_prevista == horaTermino ||
               novoItem.entrada_prevista.Value < horaInicio && novoItem.saida_prevista.Value > horaTermino)
                return true;
            else
                return false;
        }

        //Regra: Verifica se há uma saida contida no range de inicio e termino.
        private bool validarRegra2(TabelaFisicaLinhasCobradores novoItem, DateTime horaInicio, DateTime horaTermino)
        {
            // Both bounds are strict. Against a stored 12:00-16:00, a new saida of 14:00 matches,
            // but 12:00 or 16:00 does not.
            if (novoItem.saida_prevista > horaInicio && novoItem.saida_prevista < horaTermino)
            {
                return true;
            }
            else
                return false;
        }

        //Regra: Verifica se há uma entrada contida no range de inicio e termino.
        private bool validarRegra3(TabelaFisicaLinhasCobradores novoItem, DateTime horaInicio, DateTime horaTermino)
        {
            // Both bounds are strict. Against a stored 08:00-12:00, a new entrada of 10:00
            // matches, but 08:00 or 12:00 does not.
            if (novoItem.entrada_prevista.Value > horaInicio && novoItem.entrada_prevista.Value < horaTermino)
            {
                return true;
            }
            else
                return false;
        }

        #endregion
    }
}
