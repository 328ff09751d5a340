/*
 * Hosts three HTTP services. Iniciar opens them in order. The Basic and Flat hosts serve
 * ImportadorHorizontal on the IServicoImportadorHorizontal contract, and the RPC host serves
 * ServicoImportadorRPC. All three share the same basic HTTP binding, serializer limits, metadata
 * publishing and debug behaviour, and only Flat and RPC add the single-file WSDL extension.
 * Dispose closes the hosts and then stops the replication singleton.
 */
using System;
using System.ServiceModel;
using ImportadorDA.Config;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using TabelasVerticais.API;
using System.Threading;

namespace ImportadorDA.Controller
{
    public class ServicoController : IDisposable
    {
        private static ServicoController s_Instancia;

        public static ServicoController Instancia
        {
            get
            {
                if (s_Instancia == null)
                    s_Instancia = new ServicoController();
                return s_Instancia;
            }
        }

        private ServiceHost m_HostBasic;
        private ServiceHost m_HostFlat;
        private ServiceHost m_HostRPC;
        private volatile bool m_Disposed = false;

        private ServicoController()
        {
        }

        /// <summary>
        /// The finalizer only marks the object disposed, and only an explicit Dispose closes the
        /// hosts.
        /// </summary>
        ~ServicoController()
        {
            Dispose(false);
        }
        
        /// <summary>
        /// Blocks until all three hosts are open, because each start method retries without limit.
        /// If one URL can never be opened, Iniciar never returns and the hosts after it are not
        /// started.
        /// </summary>
        public void Iniciar()
        {
            IniciarBasic();
            IniciarFlat();
            IniciarRPC();
        }

        private void IniciarRPC()
        {
            // Retries every 500 ms with no limit. The catch aborts the failed host and nulls the
            // field, which keeps the loop going.
            do
            {
                try
                {
                    m_HostRPC = new ServiceHost(typeof(ImportadorDA.Service.ServicoImportadorRPC), new Uri(Configuracao.UrlServicoRPC));
                    m_HostRPC.AddServiceEndpoint(typeof(ImportadorDA.Contract.IServicoImportadorRPC), CriarBinding(), "");
                    ConfigurarLimites(m_HostRPC);
                    AdicionarMetadata(m_HostRPC);
                    AdicionarDebug(m_HostRPC);
                    AdicionarSingleFile(m_HostRPC);
                    m_HostRPC.Open();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    m_HostRPC?.Abort();
                    m_HostRPC = null;
                    Thread.Sleep(500);
                }
            }
            while (m_HostRPC == null);
        }

        /// <summary>
        /// The same retry loop as IniciarRPC, every 500 ms until Open succeeds.
        /// </summary>
        private void IniciarFlat()
        {
            do
            {
                try
                {
                    m_HostFlat = new ServiceHost(typeof(ImportadorDA.Service.ImportadorHorizontal), new Uri(Configuracao.UrlServicoFlat));
                    m_HostFlat.AddServiceEndpoint(typeof(ImportadorDA.Contract.IServicoImportadorHorizontal), CriarBinding(), "");
                    ConfigurarLimites(m_HostFlat);
                    AdicionarMetadata(m_HostFlat);
                    AdicionarDebug(m_HostFlat);
                    AdicionarSingleFile(m_HostFlat);
                    m_HostFlat.Open();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    m_HostFlat?.Abort();
                    m_HostFlat = null;
                    Thread.Sleep(500);
                }
            }
            while (m_HostFlat == null);
        }

        /// <summary>
        /// The same retry loop, but this host does not get the single-file WSDL extension.
        /// </summary>
        private void IniciarBasic()
        {
            do
            {
                try
                {
                    m_HostBasic = new ServiceHost(typeof(ImportadorDA.Service.ImportadorHorizontal), new Uri(Configuracao.UrlServicoBasic));
                    m_HostBasic.AddServiceEndpoint(typeof(ImportadorDA.Contract.IServicoImportadorHorizontal), CriarBinding(), "");
                    ConfigurarLimites(m_HostBasic);
                    AdicionarMetadata(m_HostBasic);
                    AdicionarDebug(m_HostBasic);
                    m_HostBasic.Open();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    m_HostBasic?.Abort();
                    m_HostBasic = null;
                    Thread.Sleep(500);
                }
            }
            while (m_HostBasic == null);
        }

        private void AdicionarSingleFile(ServiceHost host)
        {
            WCFExtras.Wsdl.WsdlExtensions ext = new WCFExtras.Wsdl.WsdlExtensions();
            ext.SingleFile = true;
            // Uses Endpoints[0], so it has to run after AddServiceEndpoint. Each host here has
            // only that one endpoint.
            host.Description.Endpoints[0].Behaviors.Add(ext);
        }

        private void AdicionarDebug(ServiceHost host)
        {
            // Reuses a debug behaviour already on the description, so a duplicate is never added.
            ServiceDebugBehavior debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                debug = new ServiceDebugBehavior();
                host.Description.Behaviors.Add(debug);
            }
            // Exception details stay in the log; clients get faults without them.
            debug.IncludeExceptionDetailInFaults = false;            
        }

        private void AdicionarMetadata(ServiceHost host)
        {
            ServiceMetadataBehavior metadata = new ServiceMetadataBehavior();
            // Publishes the service metadata (WSDL) over HTTP GET at the host's base address.
            metadata.HttpGetEnabled = true;
            host.Description.Behaviors.Add(metadata);            
        }

        private Binding CriarBinding()
        {
            BasicHttpBinding basic = new BasicHttpBinding();
            basic.Namespace = "http://fornecedor.example";
            // 100 * 1024 * 1024 = 104,857,600 bytes, the largest message the binding accepts.
            basic.MaxReceivedMessageSize = 100 * 1024 * 1024;            
            // The same setting also caps MaxItemsInObjectGraph through ConfigurarLimites, so one
            // value governs both limits.
            basic.ReaderQuotas.MaxArrayLength = Configuracao.MaxArrayLength;
            return basic;
        }
                
        private void ConfigurarLimites(ServiceHost host)
        {
            // Walks only the endpoints already added, so it runs after AddServiceEndpoint.
            // Operations without a DataContractSerializerOperationBehavior keep their defaults.
            foreach (var endpoint in host.Description.Endpoints)
            {
                foreach (var operation in endpoint.Contract.Operations)
                {
                    DataContractSerializerOperationBehavior dcs = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                    if (dcs != null)
                    {
                        dcs.MaxItemsInObjectGraph = Configuracao.MaxArrayLength;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            // When this comes from the finalizer, disposing is false and the managed hosts are
            // left untouched.
            if (disposing)
            {
                Fechar();
            }
        }

        private void Fechar()
        {
            // Close shuts the host down gracefully, and if it throws, Abort stops it at once. The
            // field is set to null either way, and the same pattern applies to each host.
            if (m_HostBasic != null)
            {
                try
                {
                    m_HostBasic.Close();
                }
                catch { m_HostBasic.Abort(); }
                m_HostBasic = null;
            }

            if (m_HostFlat != null)
            {
                try
                {
                    m_HostFlat.Close();
                }
                catch { m_HostFlat.Abort(); }
                m_HostFlat = null;
            }

            if (m_HostRPC != null)
            {
                try
                {
                    m_HostRPC.Close();
                }
                catch { m_HostRPC.Abort(); }
                m_HostRPC = null;
            }
            // Runs after the hosts are closed. If the replicator was never created, Instancia
            // creates it here, so its thread starts just before Dispose tells it to stop.
            ReplicadorController.Instancia.Dispose();
        }        
    }
}
