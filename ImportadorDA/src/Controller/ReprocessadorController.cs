/*
 * Runs the import scripts again for batches already imported: either one batch found by code or
 * every batch of a date. Each Reprocessar call holds DAWrapperImportador.Sync and one DAO for the
 * whole run. It loads table and script metadata first, then loads each batch's tables and passes
 * them to ExecutarScripts. ExecutarScripts registers this object as the plug-in host, so plug-ins
 * can call CarregarTabelaFisica while they run.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using ImportadorDA.Model;
using ImportadorDA.Config;

namespace ImportadorDA.Controller
{
    public class ReprocessadorController : IPluginHost
    {
        private List<TabelaEntity> m_Tabelas;
        private List<ScriptEntity> m_Scripts;

        /// <summary>
        /// codigoInterno goes unchanged to CarregarLote. Exceptions are logged and not rethrown, so
        /// the caller gets no sign of failure.
        /// </summary>
        public void Reprocessar(int codigoLote, bool codigoInterno)
        {
            Logger.Start(this, "Reprocessar(" + codigoLote.ToString()+ ", " + codigoInterno.ToString() + ")");
            lock (DAWrapperImportador.Sync)
            {
                using (var DAO = DAWrapperImportador.Instancia)
                {
                    try
                    {
                        // On a metadata failure the method returns early. The finally still closes
                        // the log scope and the using still disposes the DAO.
                        if (!CarregarMetadados(DAO))
                            return;
                        var lote = DAO.CarregarLote(codigoLote, codigoInterno);
                        var tabelas = DAO.CarregarTabelas(lote);
                        ExecutarScripts(DAO, lote, tabelas, string.Empty);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    finally
                    {
                        Logger.End();
                    }

                }
            }
        }

        public void Reprocessar(DateTime data)
        {
            Logger.Start(this, "Reprocessar(" + data.ToShortDateString() + ")");
            lock (DAWrapperImportador.Sync)
            {
                using (var DAO = DAWrapperImportador.Instancia)
                {
                    try
                    {
                        if (!CarregarMetadados(DAO))
                            return;
                        var lotes = DAO.CarregarLotes(data);
                        // An exception on one batch is caught outside the loop, so the remaining
                        // batches of that date are skipped.
                        foreach (var lote in lotes)
                        {
                            var tabelas = DAO.CarregarTabelas(lote);
                            ExecutarScripts(DAO, lote, tabelas, string.Empty);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    finally
                    {
                        Logger.End();
                    }
                }
            }
        }

        /// <summary>
        /// json goes to every plug-in, and both callers here pass an empty string. Each script runs
        /// in its own ScriptController, which is disposed right after use. A script whose Iniciar
        /// fails is skipped while the others still run, and all messages are logged after the last
        /// one.
        /// </summary>
        private void ExecutarScripts(IProvedorDAO DAO, LoteEntity lote, List<TabelaEntity> tabelas, string json)
        {
            //Conecta a base física
            DAO.ConectarBaseFisica(Configuracao.ConexaoFisica);
            // Plug-ins reach this instance through PluginHost.Host, so it has to be set before any
            // script starts.
            PluginHost.Host = this;
            // As in ReceberLote, the batch's tables map to this batch, so plug-ins that look the
            // batch of a table up in TABELAS_LOTE read this batch and not the last one imported.
            object tabelasLote;
            if (PluginSharedMemory.Session.TryGetValue("TABELAS_LOTE", out tabelasLote) && tabelasLote is Dictionary<int, LoteEntity>)
                tabelas.ForEach(x => ((Dictionary<int, LoteEntity>)tabelasLote)[x.Codigo] = lote);
            List<string> erros = new List<string>();
            foreach (var tabela in tabelas)
            {
                foreach (var script in tabela.Scripts)
                {
                    Logger.Start(this, "ExecutarScripts(" + lote.Codigo.ToString() + ", " + lote.ChaveEstrangeira.ToString() + ", " + tabela.Descricao + ")");
                    using (ScriptController sc = new ScriptController(script))
                    {
                        if (sc.Iniciar(erros))
                        {
                            sc.ProcessarLoteImportado(lote, erros, json);
                        }
                    }
                    Logger.End();
                }
            }
            erros.ForEach(x => Logger.Error(x));
            DAO.DesconectarBaseFisica();
        }

        /// <summary>
        /// Both lists are loaded for Configuracao.CodigoEmpresa_Planejamento. A failure becomes
        /// false, and the callers then stop before touching any batch.
        /// </summary>
        private bool CarregarMetadados(IProvedorDAO DAO)
        {
            Logger.Start(this, "CarregarMetadados");
            try
            {
                Logger.Debug("Carregando as tabelas.");
                m_Tabelas = DAO.CarregarTabelas(Configuracao.CodigoEmpresa_Planejamento);
                Logger.Debug("Carregando os scripts.");
                m_Scripts = DAO.CarregarScripts(Configuracao.CodigoEmpresa_Planejamento);
                return true;
            }
            catch(Exception e)
            {
                Logger.Error(e, "Falha ao comunicar com o banco de dados.");
                return false;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Plug-ins call this through IPluginHost. It goes through DAWrapperImportador.Instancia
        /// directly, not through the DAO given to ExecutarScripts.
        /// </summary>
        public List<RegistroHorizontalEntity> CarregarTabelaFisica(TabelaEntity tabela, LoteEntity lote)
        {
            return DAWrapperImportador.Instancia.CarregarTabelaFisica(tabela, lote);
        }

    }
}
