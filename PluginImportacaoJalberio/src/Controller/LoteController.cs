/*
 * Loads the rows of a batch for the configured vertical table through the DAO and keeps them in
 * AGENDAMENTOCOLETA, where ImportacaoController groups them by vehicle.
 */
using System;
using System.Collections.Generic;
using PluginImportacaoJalberio.Config;
using PluginImportacaoJalberio.Model;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoJalberio.Controller
{
    class LoteController
    {
        private IProvedorDAO m_DAO = null;

        /// <summary>
        /// Null until CarregarDadosLote succeeds; each later call replaces the list.
        /// </summary>
        public List<RegistroHorizontalEntity> AGENDAMENTOCOLETA
        {
            get;
            private set;
        }

        public LoteController(IProvedorDAO dao)
        {
            m_DAO = dao;
        }

        public void CarregarDadosLote(int codigoLote)
        {
            Logger.Start(this, "CarregarDadosLote(" + codigoLote.ToString() + ")");

            try
            {
                Logger.Log("Carregando os dados das tabelas verticais.");

                AGENDAMENTOCOLETA = m_DAO.CarregarRegistros(TabelasVerticais.Entity.TabelaEntity.Cache[Configuracao.CodigoTabelaAGENDAMENTOCOLETA], codigoLote);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Rethrown after logging, so ProcessarLote's outer catch reports the whole batch
                // as failed.
                throw e;
            }
            finally
            {
                Logger.End();
            }
        }
    }
}
