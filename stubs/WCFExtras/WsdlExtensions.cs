// Stand-in for WCFExtras.Wsdl.WsdlExtensions, a third-party WCF extension that NuGet does not
// serve. Written from its one caller (ServicoController.AdicionarSingleFile): an endpoint
// behaviour whose SingleFile puts the XSD schemas inside the one WSDL document.
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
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
            if (!SingleFile)
                return;
            XmlSchemaSet esquemas = exporter.GeneratedXmlSchemas;
            foreach (System.Web.Services.Description.ServiceDescription wsdl in exporter.GeneratedWsdlDocuments)
            {
                var incluidos = new List<XmlSchema>();
                foreach (XmlSchema esquema in wsdl.Types.Schemas)
                    Incluir(esquema, esquemas, incluidos);
                wsdl.Types.Schemas.Clear();
                foreach (XmlSchema esquema in incluidos)
                {
                    for (int i = esquema.Includes.Count - 1; i >= 0; i--)
                    {
                        var import = esquema.Includes[i] as XmlSchemaImport;
                        if (import != null)
                            import.SchemaLocation = null;
                    }
                    wsdl.Types.Schemas.Add(esquema);
                }
            }
        }

        /// <summary>
        /// The schema and, depth first, every schema it imports from the set.
        /// </summary>
        private static void Incluir(XmlSchema esquema, XmlSchemaSet esquemas, List<XmlSchema> incluidos)
        {
            if (incluidos.Contains(esquema))
                return;
            incluidos.Add(esquema);
            foreach (XmlSchemaObject item in esquema.Includes)
            {
                var import = item as XmlSchemaImport;
                if (import == null)
                    continue;
                foreach (XmlSchema importado in esquemas.Schemas(import.Namespace))
                    Incluir(importado, esquemas, incluidos);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
