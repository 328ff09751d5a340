/*
 * Plugs the vehicle-change import into the host's IPluginImportacao contract.
 * ProcessarLoteImportado copies the company code from PluginSharedMemory.Session into the static
 * Configuracao and passes the batch to a new TrocaVeiculoController, whose boolean result and
 * message go back to the host as is. The json argument is ignored, the other processing methods
 * always return false, and Iniciar and Dispose hold no resources.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Controller;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Plugin
{
    public class PluginTrocaVeiculo : IPluginImportacao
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

        /// <summary>
        /// Only marks that Dispose ran; volatile keeps the flag visible across threads.
        /// </summary>
        private volatile bool m_Disposed = false;

        public void Dispose()
        {
            if (m_Disposed) return;

            m_Disposed = true;
        }

        public bool ProcessarLoteImportado(LoteEntity lote, out string mensagem, string json)
        {
            // Configuracao is static, so the code must be set before the controller runs, and each
            // batch overwrites the value.
            Configuracao.CodigoEmpresa = (int)PluginSharedMemory.Session["CodigoEmpresa"];
            TrocaVeiculoController controller = new TrocaVeiculoController();
            
            return controller.ProcessarLote(lote, out mensagem);
        }

        /// <summary>
        /// Per-record and export processing report failure with "Não implementado.".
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
