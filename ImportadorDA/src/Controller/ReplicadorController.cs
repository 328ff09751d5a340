/*
 * Queues imported batches and sends each one, on a single background thread, to a second import
 * service through a service client. Enfileirar is the producer: under m_LockLote it adds a
 * LoteReplicar, but only when replication is on in the configuration, and pulses the monitor.
 * Replicador is the consumer loop that the private constructor starts. It takes one batch at a
 * time, and outside the lock Replicar converts the received contract batch into the client's types
 * through the Projetar methods and sends it. Dispose sets the stop flag under the same lock and
 * pulses, so the consumer wakes up and ends.
 */
using ImportadorDA.Contract;
using ImportadorDA.Config;
using ImportadorDA.ServicoReplicacao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace ImportadorDA.Controller
{
    /// <summary>
    /// A process-wide singleton, so there is one queue and one consumer thread for the whole
    /// program. Batches are sent one at a time, in the order they were queued.
    /// </summary>
    internal class ReplicadorController : IDisposable
    {
        private static ReplicadorController s_Instancia;
        private static object s_LockInstancia = new object();
        private static Thread s_Thread;

        private bool m_IsDisposed = false;
        /// <summary>
        /// Shared between the threads that call Enfileirar and the consumer thread, and every
        /// access to it holds m_LockLote.
        /// </summary>
        private Queue<LoteReplicar> m_Lotes = new Queue<LoteReplicar>();
        private object m_LockLote = new object();

        /// <summary>
        /// Created lazily by Client and used only on the consumer thread, so it needs no lock. Null
        /// means the next send builds a new client.
        /// </summary>
        private ServicoImportadorHorizontalClient m_Client;

        public static ReplicadorController Instancia
        {
            get
            {
                // The lock makes the lazy creation happen once even under concurrent first calls,
                // so no second consumer thread is started.
                lock (s_LockInstancia)
                {
                    if (s_Instancia == null)
                        s_Instancia = new ReplicadorController();
                    return s_Instancia;
                }
            }
        }


        private ReplicadorController()
        {
            s_Thread = new Thread(Replicador);
            // Background, so a send still waiting on the second service does not hold the
            // program open after Ctrl+C.
            s_Thread.IsBackground = true;
            s_Thread.Start();
        }

        private bool AtivarReplicacao
        {
            get
            {
                return Configuracao.AtivarReplicacao;
            }
        }

        private void Replicador()
        {
            Logger.Init("Replicador");
            Logger.Start(this, "Replicador");
            try
            {
                // Each pass handles at most one batch. The inner try logs an exception from a
                // batch and keeps the thread running.
                while (!m_IsDisposed)
                {
                    try
                    {
                        LoteReplicar l = null;
                        lock (m_LockLote)
                        {
                            // Monitor.Wait releases the lock while it waits, so Enfileirar can add
                            // batches meanwhile. The 5000 ms timeout makes the thread recheck the
                            // queue and the stop flag every 5 seconds. After m_IsDisposed is set,
                            // a batch already dequeued is still sent, and any other batches left
                            // in the queue are not sent.
                            do
                            {
                                if (m_Lotes.Count > 0)
                                    l = m_Lotes.Dequeue();
                                else
                                    Monitor.Wait(m_LockLote, 5000);
                            }
                            while (l == null && !m_IsDisposed);
                        }
                        // The send runs outside the lock, so a slow service does not block callers
                        // of Enfileirar.
                        if (l != null)
                            Replicar(l);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }
            }
            finally
            {
                // The consumer thread owns the client, so it releases it when it ends.
                m_Client?.Abort();
                Logger.End();
            }
        }

        private void Replicar(LoteReplicar lote)
        {
            Logger.Start(this, string.Format("Replicar({0}, {1})", lote.LoteInterno.Codigo, lote.LoteInterno.ChaveEstrangeira));
            try
            {
                try
                {
                    // Projection runs inside the same try as the send. An exception while copying,
                    // for example from a null Tabelas list, is logged like a failed send and also
                    // drops the client. A failed batch is not queued again.
                    Client.EnviarLote(ProjetarLote(lote.LoteRecebido));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // The client is aborted and dropped after a failure so the next batch builds a
                    // new proxy instead of reusing one that may be faulted.
                    m_Client?.Abort();
                    m_Client = null;
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Does not wait for the thread or for a send in progress. It only sets the flag and wakes
        /// the consumer.
        /// </summary>
        public void Dispose()
        {
            Logger.Start(this, "Dispose");
            try
            {
                lock (m_LockLote)
                {
                    m_IsDisposed = true;
                    Monitor.Pulse(m_LockLote);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        public void Enfileirar(LoteEntity interno, Contract.LoteExportacao recebido)
        {
            Logger.Start(this, string.Format("Enfileirar({0}, {1})", interno.Codigo, interno.ChaveEstrangeira));
            try
            {
                lock (m_LockLote)
                {
                    // With replication off the batch is discarded here. The pulse still runs and
                    // only wakes the consumer to find the queue empty.
                    if (AtivarReplicacao)
                        m_Lotes.Enqueue(new LoteReplicar(interno, recebido));
                    Monitor.Pulse(m_LockLote);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private ServicoImportadorHorizontalClient Client
        {
            get
            {
                if (m_Client == null)
                    m_Client = new ServicoImportadorHorizontalClient();
                return m_Client;
            }
        }

        /// <summary>
        /// Copies CodigoLote and rebuilds each table, record and value with the methods below.
        /// Lists become arrays in their original order.
        /// </summary>
        private ServicoReplicacao.LoteExportacao ProjetarLote(ImportadorDA.Contract.LoteExportacao lote)
        {
            ServicoReplicacao.LoteExportacao destino = new ServicoReplicacao.LoteExportacao();
            destino.CodigoLote = lote.CodigoLote;
            destino.Tabelas = ProjetarTabelas(lote.Tabelas);
            return destino;
        }

        private ImportadorDA.ServicoReplicacao.TabelaExportacao[] ProjetarTabelas(List<ImportadorDA.Contract.TabelaExportacao> tabelas)
        {
            List<ServicoReplicacao.TabelaExportacao> saida = new List<ServicoReplicacao.TabelaExportacao>();
            tabelas.ForEach(x => saida.Add(ProjetarTabela(x)));
            return saida.ToArray();
        }

        private ImportadorDA.ServicoReplicacao.TabelaExportacao ProjetarTabela(ImportadorDA.Contract.TabelaExportacao tab)
        {
            ImportadorDA.ServicoReplicacao.TabelaExportacao t = new ServicoReplicacao.TabelaExportacao();
            t.Campos = tab.Campos.ToArray();
            t.Descricao = tab.Descricao;
            t.Registros = ProjetarRegistros(tab.Registros);
            return t;
        }

        private ImportadorDA.ServicoReplicacao.RegistroTabela[] ProjetarRegistros(List<ImportadorDA.Contract.RegistroTabela> registros)
        {
            List<ServicoReplicacao.RegistroTabela> saida = new List<ServicoReplicacao.RegistroTabela>();
            registros.ForEach(x => saida.Add(ProjetarRegistro(x)));
            return saida.ToArray();
        }

        private ImportadorDA.ServicoReplicacao.RegistroTabela ProjetarRegistro(ImportadorDA.Contract.RegistroTabela registro)
        {
            ImportadorDA.ServicoReplicacao.RegistroTabela r = new ServicoReplicacao.RegistroTabela();
            r.Valores = ProjetarValores(registro.Valores);
            return r;
        }

        private ServicoReplicacao.ValorCampo[] ProjetarValores(System.Collections.Generic.List<Contract.ValorCampo> valores)
        {
            List<ServicoReplicacao.ValorCampo> saida = new List<ServicoReplicacao.ValorCampo>();
            valores.ForEach(x => saida.Add(ProjetarValor(x)));
            return saida.ToArray();
        }

        private ServicoReplicacao.ValorCampo ProjetarValor(Contract.ValorCampo x)
        {
            ServicoReplicacao.ValorCampo v = new ServicoReplicacao.ValorCampo();
            v.Sequencia = x.Sequencia;
            v.Valor = x.Valor;
            return v;
        }

        /// <summary>
        /// Pairs the stored batch entity, which is only used for logging, with the batch as
        /// received, which is the data that gets sent.
        /// </summary>
        private class LoteReplicar
        {
            public LoteEntity LoteInterno;
            public Contract.LoteExportacao LoteRecebido;

            public LoteReplicar(LoteEntity interno, Contract.LoteExportacao recebido)
            {
                LoteInterno = interno;
                LoteRecebido = recebido;
            }
        }

    }
}
