/*
 * Connects the section-cancellation import to the host's IPluginImportacao contract. Only
 * ProcessarLoteImportado does real work: it copies the company code from
 * PluginSharedMemory.Session into the static Configuracao and hands the batch to a new
 * CancelamentoSecaoController, whose result and message are passed back unchanged. The other
 * processing methods always answer false with "Não implementado.", and Iniciar and Dispose hold no
 * resources.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Controller;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Plugin
{
    public class PluginCancelamentoSecao : IPluginImportacao
    {
        public string Nome
        {
            get
            {
                return string.Empty;
            }
        }

        public string Descricao
        {
            get
            {
                return string.Empty;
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
        /// Only records that Dispose ran; volatile makes a write on one thread visible to reads on
        /// others.
        /// </summary>
        private volatile bool m_Disposed = false;

        public void Dispose()
        {
            if (m_Disposed) return;

            m_Disposed = true;
        }

        public bool ProcessarLoteImportado(LoteEntity lote, out string mensagem, string json)
        {
            // Configuracao is static, so this value must be set before the controller runs and is
            // overwritten by every batch, including batches handled by the sibling plugins.
            Configuracao.CodigoEmpresa = (int)PluginSharedMemory.Session["CodigoEmpresa"];
            CancelamentoSecaoController controller = new CancelamentoSecaoController();
            // The json argument is not passed on; the controller works from the batch alone.
            return controller.ProcessarLote(lote, out mensagem);
        }

        /// <summary>
        /// Per-record and export processing all return false with the same message, so the host
        /// sees them as failures.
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
