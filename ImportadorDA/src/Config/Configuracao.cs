/*
 * Exposes the service's settings as static read-only properties, each read from the application's
 * appSettings section through ConfigurationManager on every get, so the class itself keeps none of
 * these values. A missing or unparsable entry falls back to a fixed default, to another setting,
 * or, for string entries without a default, to null. Boolean flags accept only what bool.TryParse
 * accepts, such as "true" or "False", and read as false otherwise. The nested LoteController class
 * reads its table codes through the private Ler helper. ConexaoFisica alone lives in memory and
 * stays null until other code assigns it.
 */
using Importador.Common;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace ImportadorDA.Config
{
    public static class Configuracao
    {
        /// <summary>
        /// The ?? default applies only when the key is absent; a key that is present with an empty
        /// value yields the empty string, not the default.
        /// </summary>
        public static string NomeServico
        {
            get
            {
                return ConfigurationManager.AppSettings["NomeServico"] ?? "ImportadorTabelasVerticais";
            }
        }

        public static string AliasServico
        {
            get
            {
                return ConfigurationManager.AppSettings["AliasServico"] ?? "Grupo Dalnolia - Importador de Tabelas";
            }
        }        

        /// <summary>
        /// There is no default here, so an absent key makes this null; the same holds for
        /// CaminhoConnection, UrlApi and TokenRoutes.
        /// </summary>
        public static string CaminhoLog
        {
            get
            {
                return ConfigurationManager.AppSettings["CaminhoLog"];
            }
        }

        public static string CaminhoConnection
        {
            get
            {
                return ConfigurationManager.AppSettings["CaminhoConnection"];
            }
        }

        /// <summary>
        /// The three service addresses are independent keys, and this one reads the key
        /// "UrlServico", not "UrlServicoBasic".
        /// </summary>
        public static string UrlServicoBasic
        {
            get
            {
                return ConfigurationManager.AppSettings["UrlServico"]
                    ?? "http://localhost:8090/Services/Importador";
            }
        }

        public static string UrlServicoFlat
        {
            get
            {
                return ConfigurationManager.AppSettings["UrlServicoFlat"]
                    ?? "http://localhost:8090/Services/ImportadorWs";
            }
        }

        public static string UrlServicoRPC
        {
            get
            {
                return ConfigurationManager.AppSettings["UrlServicoRPC"]
                    ?? "http://localhost:8090/Services/ImportadorRPC";
            }
        }

        /// <summary>
        /// Any text int.TryParse rejects, including an absent key, gives 2; for example "7" gives 7
        /// and "abc" gives 2.
        /// </summary>
        public static int CodigoEmpresa
        {
            get
            {
                int codigoEmpresa;

                return int.TryParse(ConfigurationManager.AppSettings["Empresa"], out codigoEmpresa)
                    ? codigoEmpresa
                    : 2;
            }
        }
        /// <summary>
        /// Falls back to CodigoEmpresa rather than to a constant: with Empresa="7" and no
        /// Empresa_Planejamento this gives 7, and with neither key it gives 2.
        /// </summary>
        public static int CodigoEmpresa_Planejamento
        {
            get
            {
                int codigoEmpresa;

                return int.TryParse(ConfigurationManager.AppSettings["Empresa_Planejamento"], out codigoEmpresa)
                    ? codigoEmpresa
                    : CodigoEmpresa;
            }
        }

        /// <summary>
        /// Values such as "1" or "yes" fail bool.TryParse, so the &amp;&amp; makes them read as
        /// false, the same as an absent key.
        /// </summary>
        public static bool Utiliza_Garagens
        {
            get
            {
                var valor = false;
                return bool.TryParse(ConfigurationManager.AppSettings["Utiliza_Garagens"], out valor) && valor;
            }
        }

        public static bool Utiliza_ValorPadraoAcrescimoGaragens
        {
            get
            {
                var valor = false;
                return bool.TryParse(ConfigurationManager.AppSettings["Utiliza_ValorPadraoAcrescimoGaragens"], out valor) && valor;
            }
        }

        /// <summary>
        /// The initial 15 is overwritten by TryParse, which sets 0 on failure, so it is the ternary
        /// that supplies 15 for a missing or bad value.
        /// </summary>
        public static int GaragensValorAcrescimoPadrao
        {
            get
            {
                int valor = 15;

                return int.TryParse(ConfigurationManager.AppSettings["GaragensValorAcrescimoPadrao"], out valor) ? valor : 15;                
            }
        }

        public static int RaioMinimoFormasIntegracao
        {
            get
            {
                int e;

                return int.TryParse(ConfigurationManager.AppSettings["RaioMinimoFormasIntegracao"], out e) ? e : 30;
            }
        }

        /// <summary>
        /// Without the key this resolves to a "plugins" folder beside the executing assembly's
        /// file, so an assembly located in folder X gives X\plugins.
        /// </summary>
        public static string DiretorioPlugins
        {
            get
            {
                return ConfigurationManager.AppSettings["DiretorioPlugins"] ?? Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins");
            }
        }
        
        /// <summary>
        /// Zero is treated like a missing value, so "0" or an absent key gives 250000, while any
        /// other integer, negative ones included, is returned as read.
        /// </summary>
        public static int MaxArrayLength
        {
            get
            {
                int temp;

                return int.TryParse(ConfigurationManager.AppSettings["MaxArrayLength"], out temp) && temp != 0
                    ? temp
                    : 250000;
            }
        }

        /// <summary>
        /// The only writable member and the only one not read from configuration.
        /// </summary>
        public static string ConexaoFisica { get; set; }

        public static bool AtivarReplicacao
        {
            get
            {
                bool e;

                return bool.TryParse(ConfigurationManager.AppSettings["AtivarReplicacao"], out e) && e;
            }
        }

        public static bool UtilizaPlanejamentoRoutes
        {
            get
            {
                bool e = false;
                return bool.TryParse(ConfigurationManager.AppSettings["UtilizaPlanejamentoRoutes"], out e) && e;
            }
        }

        public static bool UtilizaPlanejamentoColeta
        {
            get
            {
                bool e = false;
                return bool.TryParse(ConfigurationManager.AppSettings["UtilizaPlanejamentoColeta"], out e) && e;
            }
        }


        /// <summary>
        /// Shared by the LoteController properties: returns the parsed integer, or padrao when the
        /// key is absent or not an integer.
        /// </summary>
        private static int Ler(string chave, int padrao)
        {
            int valor;
            if(int.TryParse(ConfigurationManager.AppSettings[chave], out valor))
                return valor;
            
            return padrao;
        }

        public static string UrlApi
        {
            get
            {
                return ConfigurationManager.AppSettings["UrlApi"];
            }
        }

        public static string TokenRoutes
        {
            get
            {
                return ConfigurationManager.AppSettings["TokenRoutes"];
            }
        }

        /// <summary>
        /// The three terminal settings default to 0, and their keys differ from the property names:
        /// this one reads CodigoTabelaVerticalTerminais and CampoDescricaoTerminais reads
        /// CodigoCampoDescricaoTerminais.
        /// </summary>
        public static int CodigoTabelaTerminais
        {
            get
            {
                int Codigotabela;

                return int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalTerminais"], out Codigotabela)
                    ? Codigotabela
                    : 0;
            }
        }

        public static int CampoCodigoTerminais
        {
            get
            {
                int CampoCodigoTerminais;

                return int.TryParse(ConfigurationManager.AppSettings["CampoCodigoTerminais"], out CampoCodigoTerminais)
                    ? CampoCodigoTerminais
                    : 0;
            }
        }

        public static int CampoDescricaoTerminais
        {
            get
            {
                int CampoDescricaoTerminais;

                return int.TryParse(ConfigurationManager.AppSettings["CodigoCampoDescricaoTerminais"], out CampoDescricaoTerminais)
                    ? CampoDescricaoTerminais
                    : 0;
            }

        }

        #region LoteController Parameters

        /// <summary>
        /// Each table code here defaults to -1 when its key is missing or unparsable, unlike the 0
        /// default of the terminal settings above.
        /// </summary>
        public static class LoteController
        {
            public static int CodigoTabelaLinhasLote
            {
                get { return Ler("CodigoTabelaLinhasLote", -1); }
            }

            public static int CodigoTabelaTerminaisLote
            {
                get { return Ler("CodigoTabelaTerminaisLote", -1); }
            }

            public static int CodigoTabelaMotoristasLote
            {
                get { return Ler("CodigoTabelaMotoristasLote", -1); }
            }

            public static int CodigoTabelaCobradoresLote
            {
                get { return Ler("CodigoTabelaCobradoresLote", -1); }
            }
        }

        #endregion
    }
}
