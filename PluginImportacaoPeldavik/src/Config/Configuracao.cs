/*
 * Supplies the import plugin's settings from the application's appSettings section, each falling
 * back to a built-in default when the key is absent or cannot be parsed. Every computed property
 * reads ConfigurationManager.AppSettings again on each access, so nothing is cached here. The
 * private and internal Ler overloads and LerEnum hold the shared lookup-with-default logic that
 * most properties route through. The root-level CodigoTabelaVertical* properties add a second
 * fallback layer: when their own key yields no positive number they delegate to the matching
 * TabelasVerticais nested property, which reads its own dotted key. Four auto-properties are the
 * only mutable state, set by callers rather than read from configuration.
 */
using System;
using System.Configuration;

namespace PluginImportacaoPeldavik.Config
{
    /// <summary>
    /// Nested static classes group settings by consumer. Their members call the outer Ler overloads
    /// directly, which C# allows because nested types see the containing type's private statics.
    /// </summary>
    public static class Configuracao
    {
        #region Propriedades

        /// <summary>
        /// Process-wide mutable value shared by every reader of this class; it is not backed by
        /// configuration and stays 0 until some caller assigns it.
        /// </summary>
        public static int CodigoLote { get; set; }
        public static int CodigoEmpresa { get; set; }
        public static int CodigoEmpresa_Planejamento { get; set; }

        /// <summary>
        /// Any value int.TryParse accepts is kept, including 0 or negatives. Only a missing key
        /// (null from AppSettings), non-numeric text or an out-of-range number such as
        /// "99999999999" falls back to 14.
        /// </summary>
        public static int CodigoTabelaLINHASMOTORISTAIMP
        {
            get
            {
                int codigoTabela;
                // TryParse writes 0 into codigoTabela on failure, so the fallback assignment below
                // must stay inside the if. Without it a bad value would silently become 0.
                if (!int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaLINHASMOTORISTAIMP"], out codigoTabela))
                    codigoTabela = 14;

                return codigoTabela;
            }
        }

        /// <summary>
        /// Two-level fallback. A positive value under "CodigoTabelaVerticalLinhas" wins; otherwise
        /// the value comes from TabelasVerticais.Linhas.Tabela, which itself defaults to -1.
        /// Example: the key set to "0" and "TabelasVerticais.Linhas.Tabela" absent gives 0, then
        /// -1.
        /// </summary>
        public static int CodigoTabelaVerticalLinhas
        {
            get
            {
                int codigo = 0;
                // The return value of TryParse is ignored on purpose: a failed parse leaves codigo
                // at 0, and the positive check on the next line treats that the same as an
                // explicit zero or negative value.
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalLinhas"], out codigo);
                // Unlike the fixed-default properties above, zero and negative values are rejected
                // here and replaced by the nested setting.
                codigo = codigo > 0 ? codigo : TabelasVerticais.Linhas.Tabela;

                return codigo;
            }

        }

        public static int CodigoTabelaVerticalLinhasCodigo
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalLinhasCodigo"], out codigo);
                // Same rule as above: "7" gives 7, while "abc" or "-1" defers to
                // TabelasVerticais.Linhas.CampoCodigo.
                codigo = codigo > 0 ? codigo : TabelasVerticais.Linhas.CampoCodigo;

                return codigo;
            }
        }

        public static int CodigoTabelaVerticalLinhasDescricao
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalLinhasDescricao"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Linhas.CampoDescricao;

                return codigo;
            }
        }

        public static int CodigoTabelaVerticalTabela
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalTabela"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Tabelas.Tabela;

                return codigo;
            }
        }

        public static int CodigoTabelaVerticalTabelaCampoCodigo
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalTabelaCampoCodigo"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Tabelas.CampoCodigo;

                return codigo;
            }
        }

        public static int CodigoTabelaVerticalTabelaCampoCodigoLinha
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalTabelaCampoCodigoLinha"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Tabelas.CampoCodigoLinha;

                return codigo;
            }
        }

        public static int CodigoTabelaVerticalCadastroJornadas
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalCadastroJornadas"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Jornadas.Tabela;

                return codigo;
            }
        }

        public static int CodigoTabelaVerticalCadastroJornadasCampoCodigo
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalCadastroJornadasCampoCodigo"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Jornadas.CampoCodigo;

                return codigo;
            }
        }

        /// <summary>
        /// This property reads a single key with no nested fallback, so it returns whatever
        /// int.TryParse produced.
        /// </summary>
        public static int CodigoTabelaVerticalCadastroJornadaCampoDescricao
        {
            get
            {
                int codigo = 0;
                // A missing, empty or non-numeric value leaves codigo at 0, and that 0 is returned
                // as is.
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalCadastroJornadaCampoDescricao"], out codigo);

                return codigo;
            }
        }

        /// <summary>
        /// Falls back to TabelasVerticais.Jornadas.CampoCodigoTabela when the key is not a positive
        /// number, so both keys unset yields -1.
        /// </summary>
        public static int CodigoTabelaVerticalCadastroJornadasCampoCodigoTabela
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaVerticalCadastroJornadasCampoCodigoTabela"], out codigo);
                codigo = codigo > 0 ? codigo : TabelasVerticais.Jornadas.CampoCodigoTabela;

                return codigo;
            }
        }

        /// <summary>
        /// A single-key read: an absent or unparsable value yields 0, while negatives are returned
        /// unchanged.
        /// </summary>
        public static int CodigoPadraoGrupoControleRoutes
        {
            get
            {
                int codigo = 0;
                int.TryParse(ConfigurationManager.AppSettings["CodigoPadraoGrupoControleRoutes"], out codigo);

                return codigo;
            }
        }

        /// <summary>
        /// Boolean flags go through Ler(string, bool), so only text that Boolean.TryParse accepts
        /// ("true"/"false" in any letter case) overrides the default. "1" or "sim" keeps the
        /// default.
        /// </summary>
        public static bool UsarPontosLocais
        {
            get
            {
                return Ler("UsarPontosLocais", false);
            }
        }

        /// <summary>
        /// Defaults to true, so the behaviour is on unless the key explicitly reads "false".
        /// </summary>
        public static bool UsarGMT
        {
            get
            {
                return Ler("UsarGMT", true);
            }
        }

        public static int GMTDefault
        {
            get
            {
                // Goes through the int overload: a negative setting such as "-3" is kept, and only
                // a missing or unparsable value returns -2.
                return Ler("GMTDefault", -2);
            }
        }

        /// <summary>
        /// Fixed-default pattern: any integer that parses is kept, and anything else yields 23.
        /// </summary>
        public static int CodigoTabelaPONTOSLOCAIS
        {
            get
            {
                int codigoTabela;
                if (!int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaPONTOSLOCAIS"], out codigoTabela))
                    codigoTabela = 23;

                return codigoTabela;
            }
        }

        /// <summary>
        /// Same pattern, with 15 as the default.
        /// </summary>
        public static int CodigoTabelaLINHASCOBRADORIMP
        {
            get
            {
                int codigoTabela;
                if (!int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaLINHASCOBRADORIMP"], out codigoTabela))
                    codigoTabela = 15;

                return codigoTabela;
            }
        }

        /// <summary>
        /// Mutable shared flag like the auto-properties at the top. It is never read from
        /// configuration and starts as false.
        /// </summary>
        public static bool PermiteSobrescritaFCV { get; set; }
        /// <summary>
        /// This flag and the ones that follow default to true, so they stay active unless the key
        /// parses as false.
        /// </summary>
        public static bool ReprocessarTrocas
        {
            get
            {
                return Ler("ReprocessarTrocas", true);
            }
        }
        public static bool AceitarAvulsos
        {
            get
            {
                return Ler("AceitarAvulsos", true);
            }
        }
        public static bool AceitarTrocasRetroativas
        {
            get
            {
                return Ler("AceitarTrocasRetroativas", true);
            }
        }
        public static bool AnularChegadaSplitTrocaFCV
        {
            get
            {
                return Ler("AnularChegadaSplitTrocaFCV", true);
            }
        }
        /// <summary>
        /// Integer setting defaulting to 3. Values are passed through unchanged, so negatives are
        /// not rejected here.
        /// </summary>
        public static int PadTabelas
        {
            get
            {
                return Ler("PadTabelas", 3);
            }
        }
        /// <summary>
        /// Returns 1 when unset. Any parsed integer, including 0 or a negative, replaces it.
        /// </summary>
        public static int QtdDiasAceitarTrocaRetroativa
        {
            get
            {
                return Ler("QtdDiasAceitarTrocaRetroativa", 1);
            }
        }
        public static bool SetarVeiculoTrocaFcvPlanejamento
        {
            get
            {
                return Ler("SetarVeiculoTrocaFcvPlanejamento", true);
            }
        }
        public static bool IntegrarVeiculosSemCadastroFCVSemVeiculos
        {
            get
            {
                return Ler("IntegrarVeiculosSemCadastroFCVSemVeiculos", true);

            }
        }
        #endregion

        #region Internos

        /// <summary>
        /// Core integer lookup. AppSettings returns null for an absent key, and int.TryParse
        /// returns false on null, so missing, empty, non-numeric and overflowing values all yield
        /// padrao. Example: key "CodigoTabelaTrocas" = " 42 " gives 42, because the default integer
        /// style allows surrounding whitespace.
        /// </summary>
        private static int Ler(string chave, int padrao)
        {
            int valor;

            // int.TryParse parses with the current culture, which matters only for sign symbols. A
            // leading '-' or '+' is accepted.
            if (int.TryParse(ConfigurationManager.AppSettings[chave], out valor))
                return valor;

            return padrao;
        }

        /// <summary>
        /// String lookup used for the composite pattern settings. Only null or empty counts as
        /// unset, so a value of spaces is returned as is rather than replaced by padrao.
        /// </summary>
        internal static string Ler(string chave, string padrao)
        {
            string valor = ConfigurationManager.AppSettings[chave];

            return string.IsNullOrEmpty(valor) ? padrao : valor;
        }

        /// <summary>
        /// Boolean lookup. Boolean.TryParse accepts "True"/"false" case-insensitively and ignores
        /// surrounding whitespace. It fails on null, empty or any other text, which makes the
        /// method return padrao.
        /// </summary>
        internal static bool Ler(string chave, bool padrao)
        {
            // The initial false is only a placeholder. It is never returned, because a failed
            // parse selects padrao instead.
            bool valor = false;

            return Boolean.TryParse(ConfigurationManager.AppSettings[chave], out valor) ? valor : padrao;
        }

        /// <summary>
        /// Generic enum lookup used by ImportacaoController. T must be an enum type, or
        /// Enum.TryParse throws ArgumentException. Parsing is case-sensitive by name here, so
        /// "automatico" would not match Automatico and padrao is returned.
        /// </summary>
        internal static T LerEnum<T>(string chave, T padrao) where T : struct
        {
            T valor;

            // Written as System.Enum because a bare Enum in this file refers to the project's own
            // Enum.ModeloPlanejamento etc. Note that a numeric string such as "7" parses
            // successfully even when 7 is not a defined member.
            return System.Enum.TryParse(ConfigurationManager.AppSettings[chave], out valor) ? valor : padrao;
        }

        #endregion

        #region Plugin de Importação

        /// <summary>
        /// Configurações dinâmicas: para alterar entre projetos, bastar realizar a troca 
        /// no XML Admin.plugin de importação das propriedades abaixo
        /// </summary>
        public static class TabelaLINHASMOTORISTAIMP
        {
            /// <summary>
            /// Each column-name property returns the configured name, or its uppercase literal
            /// default when the key is missing or empty.
            /// </summary>
            public static string NM_CAMPO_CDLINHA
            {
                get
                {
                    string valorPadrao = "CODIGOLINHA";

                    // The key is not prefixed with the class name, so TabelaLINHASCOBRADORIMP
                    // reads this same key. Setting NM_CAMPO_CDLINHA="LINHA" changes the value
                    // returned by both classes.
                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDLINHA"];

                    // An empty string in the config is treated as unset, so "CODIGOLINHA" is
                    // returned. Whitespace, however, would be returned verbatim as the column
                    // name.
                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_CDTABELA
            {
                get
                {
                    string valorPadrao = "CODIGOTABELA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDTABELA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_CDJORNADA
            {
                get
                {
                    string valorPadrao = "CODIGOJORNADA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDJORNADA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_DTEXECUCAO
            {
                get
                {
                    string valorPadrao = "DATAEXECUCAO";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_DTEXECUCAO"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            /// <summary>
            /// The only members unique to the driver table are this one and
            /// NM_CAMPO_APELIDOMOTORISTA. They have their own keys, so they do not affect the
            /// collector-table class.
            /// </summary>
            public static string NM_CAMPO_CDMOTORISTA
            {
                get
                {
                    string valorPadrao = "CODIGOMOTORISTA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDMOTORISTA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_APELIDOMOTORISTA
            {
                get
                {
                    string valorPadrao = "APELIDOMOTORISTA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_APELIDOMOTORISTA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_ENTRADAPREVISTA
            {
                get
                {
                    string valorPadrao = "ENTRADAPREVISTA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_ENTRADAPREVISTA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_SAIDAPREVISTA
            {
                get
                {
                    string valorPadrao = "SAIDAPREVISTA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_SAIDAPREVISTA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }
        }

        /// <summary>
        /// Configurações dinâmicas: para alterar entre projetos, bastar realizar a troca 
        /// no XML Admin.plugin de importação das propriedades abaixo
        /// </summary>
        public static class TabelaLINHASCOBRADORIMP
        {
            /// <summary>
            /// The key is shared with TabelaLINHASMOTORISTAIMP.NM_CAMPO_CDLINHA, so the two tables
            /// cannot be given different column names for this field.
            /// </summary>
            public static string NM_CAMPO_CDLINHA
            {
                get
                {
                    string valorPadrao = "CODIGOLINHA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDLINHA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_CDTABELA
            {
                get
                {
                    string valorPadrao = "CODIGOTABELA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDTABELA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_CDJORNADA
            {
                get
                {
                    string valorPadrao = "CODIGOJORNADA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDJORNADA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_DTEXECUCAO
            {
                get
                {
                    string valorPadrao = "DATAEXECUCAO";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_DTEXECUCAO"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            /// <summary>
            /// The collector-specific columns (this one and NM_CAMPO_APELIDOCOBRADOR) use their own
            /// keys and defaults, independent of the driver table.
            /// </summary>
            public static string NM_CAMPO_CDCOBRADOR
            {
                get
                {
                    string valorPadrao = "CODIGOCOBRADOR";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_CDCOBRADOR"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_APELIDOCOBRADOR
            {
                get
                {
                    string valorPadrao = "APELIDOCOBRADOR";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_APELIDOCOBRADOR"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            public static string NM_CAMPO_ENTRADAPREVISTA
            {
                get
                {
                    string valorPadrao = "ENTRADAPREVISTA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_ENTRADAPREVISTA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }

            /// <summary>
            /// Shares the NM_CAMPO_SAIDAPREVISTA key with the driver table, as do the other common
            /// fields in this class.
            /// </summary>
            public static string NM_CAMPO_SAIDAPREVISTA
            {
                get
                {
                    string valorPadrao = "SAIDAPREVISTA";

                    string codigo = ConfigurationManager.AppSettings["NM_CAMPO_SAIDAPREVISTA"];

                    return string.IsNullOrEmpty(codigo) ? valorPadrao : codigo;
                }
            }
        }

        /// <summary>
        /// Settings read through the outer Ler/LerEnum helpers. Integer codes use -1 as their unset
        /// value, and flags default to false.
        /// </summary>
        public static class ImportacaoController
        {
            public static int CodigoTabelaTerminaisSistema
            {
                get
                {
                    // Returns -1 when the key is absent or non-numeric, so callers can distinguish
                    // "not configured" from a real positive code.
                    return Ler("CodigoTabelaTerminaisSistema", -1);
                }
            }

            public static int PadCodigoTerminal
            {
                get
                {
                    return Ler("PadCodigoTerminal", 0);
                }
            }

            public static bool AjustarChaves
            {
                get
                {
                    return Ler("AjustarChaves", false);
                }
            }

            public static bool UsarDescricaoPlanejamento
            {
                get
                {
                    return Ler("UsarDescricaoPlanejamento", false);
                }
            }

            public static bool MultiLinhaEmpresaPlanejamento
            {
                get
                {
                    return Ler("MultiLinhaEmpresaPlanejamento", false);
                }
            }

            /// <summary>
            /// The property name differs from its key: configure it as
            /// "CodigoVinculacaoLinhasOperacoes". A key named "CodigoVinculacao" is never read.
            /// </summary>
            public static int CodigoVinculacao
            {
                get
                {
                    return Ler("CodigoVinculacaoLinhasOperacoes", -1);
                }
            }

            public static bool AjustarCodigoTabela
            {
                get
                {
                    return Ler("AjustarCodigoTabela", false);
                }
            }

            public static bool UsarJornadaComoTabela
            {
                get
                {
                    return Ler("UsarJornadaComoTabela", false);
                }
            }

            public static bool HerdarPadroesEmpresa
            {
                get
                {
                    return Ler("HerdarPadroesEmpresa", false);
                }
            }


            /// <summary>
            /// Padrão composto do identificador: {CODIGOLINHA} - {CODIGOTABELA}
            /// </summary>
            public static string PadraoIdentificadorLinha
            {
                get
                {
                    // Returned text is a template with brace-delimited tokens. The default comes
                    // back whenever the key is missing or empty, and a configured value is
                    // returned without any validation of its tokens.
                    return Ler("PadraoIdentificadorLinha", "{CODIGOLINHA} - {CODIGOTABELA}");
                }
            }

            /// <summary>
            /// Padrão composto da Descrição: {DESCRICAO}
            /// </summary>
            public static string PadraoDescricaoLinha
            {
                get
                {
                    return Ler("PadraoDescricaoLinha", "{DESCRICAO}");
                }
            }

            /// <summary>
            /// Padrão composto do identificador para multilinha: {TERMINAL_IDENTIFICADOR_LINHA}
            /// </summary>
            public static string PadraoIdentificadorMultiLinha
            {
                get
                {
                    // The default template is made of a single token.
                    return Ler("PadraoIdentificadorMultiLinha", "{TERMINAL_IDENTIFICADOR_LINHA}");
                }
            }

            /// <summary>
            /// Padrão composto da Descrição para multilinha: {TERMINAL_DESCRICAO_LINHA}
            /// </summary>
            public static string PadraoDescricaoMultiLinha
            {
                get
                {
                    return Ler("PadraoDescricaoMultiLinha", "{TERMINAL_DESCRICAO_LINHA}");
                }
            }

            public static Enum.ModeloPlanejamento ModeloPlanejamento
            {
                get
                {
                    // Falls back to ModeloPlanejamento.Automatico when the key is absent,
                    // misspelled or differs in letter case, as described for LerEnum.
                    return LerEnum("ModeloPlanejamento", Enum.ModeloPlanejamento.Automatico);
                }
            }

            public static Enum.NivelPlanejamento NivelPlanejamento
            {
                get
                {
                    // Same enum fallback rule, defaulting to NivelPlanejamento.Tabela.
                    return LerEnum("NivelPlanejamento", Enum.NivelPlanejamento.Tabela);
                }
            }

            public static Enum.ModeloOperacao ModeloOperacao
            {
                get
                {
                    // Defaults to ModeloOperacao.OperacaoPorVinculacao under the same rules.
                    return LerEnum("ModeloOperacao", Enum.ModeloOperacao.OperacaoPorVinculacao);
                }
            }

            public static bool BuscarLotes
            {
                get
                {
                    return Ler("BuscarLotes", false);
                }
            }
        }

        /// <summary>
        /// Integer codes for the per-batch tables. Each returns -1 when its key is unset or
        /// unparsable.
        /// </summary>
        public static class LoteController
        {
            public static int CodigoTabelaLinhasLote
            {
                get
                {
                    return Ler("CodigoTabelaLinhasLote", -1);
                }
            }

            public static int CodigoTabelaTerminaisLote
            {
                get
                {
                    return Ler("CodigoTabelaTerminaisLote", -1);
                }
            }

            public static int CodigoTabelaMotoristasLote
            {
                get
                {
                    return Ler("CodigoTabelaMotoristasLote", -1);
                }
            }

            public static int CodigoTabelaCobradoresLote
            {
                get
                {
                    return Ler("CodigoTabelaCobradoresLote", -1);
                }
            }
        }

        /// <summary>
        /// Settings grouped for vehicle swaps. Table and field codes default to -1, while the pad
        /// and the flags default to 0 and false respectively.
        /// </summary>
        public static class TrocaVeiculoController
        {
            public static int CodigoTabelaTrocas
            {
                get
                {
                    return Ler("CodigoTabelaTrocas", -1);
                }
            }

            public static int PadTabelaTrocas
            {
                get
                {
                    // Unlike the outer PadTabelas, which defaults to 3, this value defaults to 0.
                    return Ler("PadTabelaTrocas", 0);
                }
            }

            public static int CodigoCampoData
            {
                get
                {
                    // The key name carries no class prefix, so any other code reading
                    // "CodigoCampoData" from appSettings shares this value.
                    return Ler("CodigoCampoData", -1);
                }
            }

            /// <summary>
            /// Configuração que informa o comportamento adotado na troca de veiculo na FCV de faixa. Quando true, realiza o ajuste a seguinte forma:
            /// 
            /// Considerando as operações: 01; 02; 03; 04; 05; 06:
            /// 
            /// Caso o veículo seja trocado na operação 03 serão realizadas os seguintes ajustes:
            /// 
            /// 01;02
            /// 03-TROCA-CABECALHO
            /// 03-TROCA-CORPO
            /// 04;05;06
            /// </summary>
            public static bool ManipularOperacoesTroca
            {
                get
                {
                    // False unless the key parses as true, so the header/body split described
                    // above is opt-in.
                    return Ler("ManipularOperacoesTroca", false);
                }
            }

            /// <summary>
            /// Configuração que informa o comportamento adotado na troca de veiculo caso o veiculo original e o novo veiculo sejam iguais. Quando true, ele lançará a troca normalmente, caso contrario ele não deixará a troca ser realizada.
            /// </summary>
            public static bool PermitirTrocaMesmoVeiculo
            {
                get
                {
                    return Ler("PermitirTrocaMesmoVeiculo", false);
                }
            }

            public static bool TrocaHoraInicioFcvHoraSaidaTerminal
            {
                get
                {
                    // Another opt-in flag: off unless the key parses as true.
                    return Ler("TrocaHoraInicioFcvHoraSaidaTerminal", false);
                }
            }

        }

        /// <summary>
        /// Configurações padrão de TabelasVerticais utilizadas no módulo de planejamento
        /// </summary>
        public static class TabelasVerticais
        {
            /// <summary>
            /// Fallback source for the root CodigoTabelaVertical* properties. Keys are dotted paths
            /// mirroring the nesting, for example "TabelasVerticais.Linhas.Tabela".
            /// </summary>
            public static class Linhas
            {
                public static int Tabela
                {
                    get
                    {
                        // Reached directly, or through CodigoTabelaVerticalLinhas when that key is
                        // not positive. Either way an unset value ends up as -1.
                        return Ler("TabelasVerticais.Linhas.Tabela", -1);
                    }
                }

                public static int CampoCodigo
                {
                    get
                    {
                        return Ler("TabelasVerticais.Linhas.CampoCodigo", -1);
                    }
                }

                public static int CampoDescricao
                {
                    get
                    {
                        return Ler("TabelasVerticais.Linhas.CampoDescricao", -1);
                    }
                }
            }

            public static class Tabelas
            {
                /// <summary>
                /// Fallback for CodigoTabelaVerticalTabela, read under the dotted key
                /// "TabelasVerticais.Tabelas.Tabela".
                /// </summary>
                public static int Tabela
                {
                    get
                    {
                        return Ler("TabelasVerticais.Tabelas.Tabela", -1);
                    }
                }

                public static int CampoCodigo
                {
                    get
                    {
                        return Ler("TabelasVerticais.Tabelas.CampoCodigo", -1);
                    }
                }

                public static int CampoCodigoLinha
                {
                    get
                    {
                        return Ler("TabelasVerticais.Tabelas.CampoCodigoLinha", -1);
                    }
                }
            }

            public static class Jornadas
            {
                public static int Tabela
                {
                    get
                    {
                        return Ler("TabelasVerticais.Jornadas.Tabela", -1);
                    }
                }

                public static int CampoCodigo
                {
                    get
                    {
                        // Fallback for CodigoTabelaVerticalCadastroJornadasCampoCodigo. The root
                        // property only consults it when its own key is missing or not positive.
                        return Ler("TabelasVerticais.Jornadas.CampoCodigo", -1);
                    }
                }

                public static int CampoCodigoTabela
                {
                    get
                    {
                        return Ler("TabelasVerticais.Jornadas.CampoCodigoTabela", -1);
                    }
                }
            }

            /// <summary>
            /// No root-level CodigoTabelaVertical* property delegates to this class, so it is read
            /// only by callers that use it directly.
            /// </summary>
            public static class ListaNegra
            {
                public static int Tabela
                {
                    get
                    {
                        return Ler("TabelasVerticais.ListaNegra.Tabela", -1);
                    }
                }
            }

            public static class SupressaoEnlace
            {
                public static int Tabela
                {
                    get
                    {
                        // Same -1 default as the other vertical-table codes.
                        return Ler("TabelasVerticais.SupressaoEnlace.Tabela", -1);
                    }
                }
            }
        }

        #endregion
    }
}
