// Stand-in for WCFExtras.Wsdl.WsdlExtensions, a third-party WCF extension that NuGet does not
// serve. Written from its one caller (ServicoController.AdicionarSingleFile): an endpoint
// behaviour whose SingleFile puts the XSD schemas inside the one WSDL document.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using ServiceDescription = System.Web.Services.Description.ServiceDescription;
using System.ServiceModel.Dispatcher;
using System.Web.Services.Description;
using System.Xml.Schema;

namespace WCFExtras.Wsdl
{
    public class WsdlExtensions : IEndpointBehavior, IWsdlExportExtension
    {
        /// <summary>
        /// True: the schemas go inside the WSDL document, with no xsd:import to fetch.
        /// </summary>
        public bool SingleFile { get; set; }

        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
        {
        }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            if (SingleFile)
                Achatar(exporter.GeneratedWsdlDocuments.Cast<ServiceDescription>(), exporter.GeneratedXmlSchemas.Schemas().Cast<XmlSchema>());
        }

        /// <summary>
        /// Mono builds the metadata when the host opens and does not call ExportEndpoint, so the
        /// documents are flattened here, once they exist.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            var host = endpointDispatcher.ChannelDispatcher.Host;
            var metadados = host == null ? null : host.Extensions.Find<ServiceMetadataExtension>();
            if (!SingleFile || metadados == null || metadados.Metadata == null)
                return;
            var secoes = metadados.Metadata.MetadataSections.Select(x => x.Metadata).ToList();
            Achatar(secoes.OfType<ServiceDescription>(), secoes.OfType<XmlSchema>());
        }

        /// <summary>
        /// Each WSDL document gets, in its types, the schemas it imports (and theirs), with no
        /// xsd:import left to fetch.
        /// </summary>
        private static void Achatar(IEnumerable<ServiceDescription> documentos, IEnumerable<XmlSchema> esquemas)
        {
            var todos = esquemas.ToList();
            foreach (ServiceDescription wsdl in documentos.ToList())
            {
                var incluidos = new List<XmlSchema>();
                foreach (XmlSchema esquema in wsdl.Types.Schemas)
                    Incluir(esquema, todos, incluidos);
                wsdl.Types.Schemas.Clear();
                foreach (XmlSchema esquema in incluidos)
                {
                    for (int i = esquema.Includes.Count - 1; i >= 0; i--)
                        if (esquema.Includes[i] is XmlSchemaImport)
                            esquema.Includes.RemoveAt(i);
                    // The wrapper that only imported the others is left out.
                    if (esquema.Items.Count > 0)
                        wsdl.Types.Schemas.Add(esquema);
                }
            }
        }

        /// <summary>
        /// The schema and, depth first, every schema it imports.
        /// </summary>
        private static void Incluir(XmlSchema esquema, List<XmlSchema> todos, List<XmlSchema> incluidos)
        {
            if (incluidos.Contains(esquema))
                return;
            incluidos.Add(esquema);
            foreach (XmlSchemaObject item in esquema.Includes)
            {
                var import = item as XmlSchemaImport;
                if (import == null)
                    continue;
                foreach (XmlSchema importado in todos.Where(x => x.TargetNamespace == import.Namespace))
                    Incluir(importado, todos, incluidos);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
