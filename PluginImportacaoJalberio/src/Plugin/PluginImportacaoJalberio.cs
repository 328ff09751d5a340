/*
 * Entry point the host calls through IPluginImportacao; batch import is the one operation that
 * does work. ProcessarLoteImportado copies the batch code, and the company code from the host's
 * shared session, into Configuracao, then runs a new ImportacaoController and returns its result
 * and message. The other three operations set "Não implementado." and return false. Nome and
 * Descricao are empty, and Iniciar returns true.
 */
using PluginImportacaoJalberio.Controller;
using PluginImportacaoJalberio.Entity;
using PluginImportacaoJalberio.Model;
using System;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoJalberio.Plugin
{
    public class PluginImportacaoJalberio
        : IPluginImportacao, IDisposable
    {
        #region IPluginImportacao Members

        public string Nome
        {
            get { return ""; }
        }

        public string Descricao
        {
            get { return ""; }
        }

        public bool Iniciar()
        {
            return true;
        }

        private volatile bool m_Disposed = false;

        /// <summary>
        /// Only sets the flag; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed) return;

            m_Disposed = true;
        }

        public bool ProcessarLoteImportado(
            LoteEntity lote, out string mensagem, string json)
        {
            Config.Configuracao.CodigoLote = lote.Codigo;

            // Must be set before processing, because DAWrapper's lookups filter by this value. The
            // unboxing cast throws unless the session entry holds a boxed int.
            Config.Configuracao.CodigoEmpresa =
                (int)PluginSharedMemory.Session["CodigoEmpresa"];

            ImportacaoController imp = new ImportacaoController();

            // Passes on the controller's result, which is true even when individual vehicles
            // failed.
            return imp.ProcessarLote(lote.Codigo, out mensagem);
        }

        public bool ProcessarRegistrosImportados(
            int[] registros, out string mensagem)
        {
            mensagem = "Não implementado.";

            return false;
        }

        public bool ProcessarLoteExportado(
            LoteEntity lote, out string mensagem)
        {
            mensagem = "Não implementado.";

            return false;
        }

        public bool ProcessarRegistrosExportados(
            int[] registros, out string mensagem)
        {
            mensagem = "Não implementado.";

            return false;
        }

        #endregion
    }
}
