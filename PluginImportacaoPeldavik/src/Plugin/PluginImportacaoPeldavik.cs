/*
 * Plugs the planned-data import into the host's IPluginImportacao contract. ProcessarLoteImportado
 * copies two company codes from PluginSharedMemory.Session into the static Configuracao and then
 * runs a new PlanejadoController on the batch together with its json text. It is the only plugin
 * here that uses both codes and forwards json. The other processing methods always report failure,
 * and Iniciar and Dispose hold no resources.
 */
using PluginImportacaoPeldavik.NHibernateConfig;
using PluginImportacaoPeldavik.Config;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using PluginImportacaoPeldavik.Controller;

namespace PluginImportacaoPeldavik.Plugin
{
    public class PluginImportacaoPeldavik : IPluginImportacao
    {
        public string Nome
        {
            get
            {
                return "";
            }
        }

        public string Descricao
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// The try block can only return true, so startup always succeeds.
        /// </summary>
        public bool Iniciar()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }

        private volatile bool m_Disposed = false;

        public void Dispose()
        {
            if (m_Disposed) return;

            m_Disposed = true;
        }

        public bool ProcessarLoteImportado(LoteEntity lote, out string mensagem, string json)
        {
            // Both codes must be in place before the controller is created, because Configuracao
            // is static state read elsewhere; each batch overwrites the values.
            Configuracao.CodigoEmpresa = (int)PluginSharedMemory.Session["CodigoEmpresa"];
            // Planning uses its own company code, stored under its own key, which may differ from
            // CodigoEmpresa.
            Configuracao.CodigoEmpresa_Planejamento = (int)PluginSharedMemory.Session["CodigoEmpresa_Planejamento"];
            PlanejadoController controller = new PlanejadoController();

            // The json string travels unchanged to the controller along with the batch.
            return controller.ProcessarLote(lote, out mensagem, json);
        }

        /// <summary>
        /// Per-record and export paths return false with "Não implementado.", so callers treat them
        /// as failed.
        /// </summary>
        public bool ProcessarRegistrosImportados(int[] registros, out string mensagem)
        {
            mensagem = "Não implementado.";
            return false;
        }

        public bool ProcessarLoteExportado(LoteEntity lote, out string mensagem)
        {
            mensagem = "Não implementado.";
            return false;
        }

        public bool ProcessarRegistrosExportados(int[] registros, out string mensagem) 
        {
            mensagem = "Não implementado.";
            return false;
        }
    }
}
