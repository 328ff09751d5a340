/*
 * Supplies the plug-in's settings as static properties. Each getter reads the application's
 * appSettings on every access and falls back to a built-in default when the key is missing or
 * empty, or, for integers, when the value does not parse. Nothing is cached, so a changed config
 * value takes effect on the next read. CodigoLote and CodigoEmpresa are the only writable values:
 * ProcessarLoteImportado sets them for each batch, and DAWrapper's lookup queries read
 * CodigoEmpresa. The nested classes hold column names and the allowed STATUS and SITUACAO_ATUAL
 * codes, and each code class has a reflection-based Validar.
 */
using System;
using System.Configuration;
using System.Reflection;


namespace PluginImportacaoJalberio.Config
{
    /// <summary>
    /// Atributos:
    /// O nome do atributo está definido da seguinte maneira:
    /// TipoDoAtributo-PrefixoTabela-NomeDescritivo
    /// 1- TipoDoAtributo=> CD, CAMPO, VALOR, STRING, NM_TABELA,CONSTANTE  
    /// 2- PrefixoTabela = TABELA_ mais sigla da tabela
    /// 3- NomeDescritivo => Descrição do Atributo
    /// Caso o atributo seja constante o nome será igual ao valor entre as contra barras
    /// </summary>
    public static class Configuracao
    {

        /// <summary>
        /// Set from the incoming batch by ProcessarLoteImportado before the import runs.
        /// </summary>
        public static int CodigoLote { get; set; }

        /// <summary>
        /// Company filter bound into each of DAWrapper's three lookup queries (operation, vehicle,
        /// macro template). It keeps the int default of 0 until ProcessarLoteImportado copies it
        /// from the host session.
        /// </summary>
        public static int CodigoEmpresa { get; set; }
        /// <summary>
        /// Código da tabela AGENDAMENTO_COLETA.
        /// </summary>
        public static int CodigoTabelaAGENDAMENTOCOLETA
        {
            // Key into TabelaEntity.Cache that LoteController uses to choose which vertical
            // table's rows to load. The default 34 applies when the key is absent, because
            // int.TryParse returns false for the null string that AppSettings gives for a missing
            // key.
            get
            {
                int tmp = 34;
                int valor;

                if (int.TryParse(ConfigurationManager.AppSettings["CodigoTabelaAGENDAMENTOCOLETA"], out valor))
                    tmp = valor;

                return tmp;
            }
        }

        public static string DescricaoOperacao
        {
            // Matched against operacoes.descricao twice: once to fill the itinerary's OPERACAO and
            // once to find the macro template. An empty setting counts as missing and yields the
            // default.
            get{
                string s1 = "OP GRANDE GERADORES SP";
                string s2 = ConfigurationManager.AppSettings["DescricaoOperacao"];
                return string.IsNullOrEmpty(s2) ? s1 : s2;
            }
        }        
        public static string DescricaoMacro
        {
            // Matched against macros_arvore.descricao when DAWrapper looks up the template for a
            // new dynamic table.
            get{
                string s1 = "RSS_SP";
                string s2 = ConfigurationManager.AppSettings["DescricaoMacro"];
                return string.IsNullOrEmpty(s2) ? s1 : s2;
            
            }
        }        
       public static string DescricaoCampoReferencia
        {
            // Matched against macros_tabela_dinamica.descricao_campo_referencia in the same
            // template lookup.
            get{
                string s1 = "CD CLIENTE";
                string s2 = ConfigurationManager.AppSettings["DescricaoCampoReferencia"];
                return string.IsNullOrEmpty(s2) ? s1 : s2;
            }
        }

        public static int TamTextoExibicaoNumeroOS
        {
            // Width of the first fixed column in MontarTextoExibicao. All four widths serve both
            // as a format alignment and as a Substring length, so each must be zero or more: a
            // negative width makes Substring throw. With the defaults 10 + 12 + 6 + 2, the display
            // text is 30 characters long.
            get
            {
                int tmp = 10;
                int valor;

                if (int.TryParse(ConfigurationManager.AppSettings["TamTextoExibicaoNumeroOS"], out valor))
                    tmp = valor;

                return tmp;
            }
        }

        public static int TamTextoExibicaoDescricao
        {
            // Width of the description column; longer descriptions are cut to this many
            // characters.
            get
            {
                int tmp = 12;
                int valor;

                if (int.TryParse(ConfigurationManager.AppSettings["TamTextoExibicaoDescricao"], out valor))
                    tmp = valor;

                return tmp;
            }
        }

        public static int TamTextoExibicaoQuantidade
        {
            // Width of the quantity column, applied after the quantity is reformatted with two
            // decimals.
            get
            {
                int tmp = 6;
                int valor;

                if (int.TryParse(ConfigurationManager.AppSettings["TamTextoExibicaoQuantidade"], out valor))
                    tmp = valor;

                return tmp;
            }
        }

        public static int TamTextoExibicaoUnidade
        {
            // Width of the unit column; the default of 2 keeps only the first two characters of a
            // longer unit.
            get
            {
                int tmp = 2;
                int valor;

                if (int.TryParse(ConfigurationManager.AppSettings["TamTextoExibicaoUnidade"], out valor))
                    tmp = valor;

                return tmp;
            }
        }

        public static int CampoNivelTabelasDinamicas
        {
            // Written into TABELAS_DINAMICAS.NIVEL for each dynamic table created, in place of the
            // NIVEL of the macro template.
            get
            {
                int tmp = 1;
                int valor;

                if (int.TryParse(ConfigurationManager.AppSettings["CampoNivelTabelasDinamicas"], out valor))
                    tmp = valor;

                return tmp;
            
            }
        }



        /// <summary>
        /// Configurações da Tabela AGENDAMENTO_COLETA
        /// </summary>
        public static class Tabela_AGENDAMENTO_COLETA
        {
            public static int CD_CAMPO_PK_INTERNA
            {
                // Stored as CODIGO_CAMPO on every TABELAS_DINAMICAS_REGISTROS row. The default 400
                // applies when the setting is unset or not an integer.
                get{
                    int tmp = 400;
                    int valor;
                    if (int.TryParse(ConfigurationManager.AppSettings["CD_CAMPO_PK_INTERNA"], out valor))
                        tmp = valor;
                    return tmp;
                }
            }
            public static string NM_CAMPO_PK_INTERNA
            {
                get{
                    string s = "PK_INTERNA";
                    string s2 = ConfigurationManager.AppSettings["NM_CAMPO_PK_INTERNA"];
                    return string.IsNullOrEmpty(s2) ? s : s2;
                }
            }

            public static string NM_CAMPO_NUMERO_OS
            {
                // This getter and the ones after it give the names under which MontarTextoExibicao
                // reads values from a row's ValoresNome. A configured name must match the name the
                // loaded rows expose for that column.
                get{
                    string s2 = "NUMERO_OS";
                    string s1 = ConfigurationManager.AppSettings["NM_CAMPO_NUMERO_OS"];
                    return string.IsNullOrEmpty(s1) ? s2 : s1;
                }
            }

            public static string NM_CAMPO_DESCRICAO
            {
                get{
                    string s2 = "DESCRICAO";
                    string s1 = ConfigurationManager.AppSettings["NM_CAMPO_DESCRICAO"];
                    return string.IsNullOrEmpty(s1) ? s2 : s1;
                }
            }

            public static string NM_CAMPO_QUANTIDADE
            {
                get{
                    string s2 = "QUANTIDADE";
                    string s1 = ConfigurationManager.AppSettings["NM_CAMPO_QUANTIDADE"];
                    return string.IsNullOrEmpty(s1) ? s2 : s1;
                }
            }

            public static string NM_CAMPO_UNIDADE
            {
                get{
                    string s2 = "UNIDADE";
                    string s1 = ConfigurationManager.AppSettings["NM_CAMPO_UNIDADE"];
                    return string.IsNullOrEmpty(s1) ? s2 : s1;
                }
            }

            public static string NM_CAMPO_PK_CLIENTE
            {
                get{
                    string s2 = "PK_CLIENTE";
                    string s1 = ConfigurationManager.AppSettings["NM_CAMPO_PK_CLIENTE"];
                    return string.IsNullOrEmpty(s1) ? s2 : s1;
                }
            }

            public static string NM_CAMPO_IDENTIFICADOR_VEICULO
            {
                // Key whose value splits the batch's rows by vehicle in ImportacaoController. Rows
                // with equal values share one itinerary, one dynamic table and one transaction.
                get{
                    string s2 = "IDENTIFICADOR_VEICULO";
                    string s1 = ConfigurationManager.AppSettings["NM_CAMPO_IDENTIFICADOR_VEICULO"];
                    return string.IsNullOrEmpty(s1) ? s2 : s1;
                }
            }

            /* ---------------------------------------------------------------- */
            /* Valores possíveis para os campos STATUS e SITUACAO na tabela     */
            /*     AGENDAMENTO_COLETA                                           */
            /* ---------------------------------------------------------------- */

            public static class CampoStatusValoresPossiveis
            {
                public static string NAOINICIADO
                {
                    // Written as STATUS on each itinerary that ImportacaoController creates.
                    get{
                        string s = "NIN";
                        string s2 = ConfigurationManager.AppSettings["CAMPO_STATUS_NAOINICIADO"];
                        return string.IsNullOrEmpty(s2) ? s : s2;
                    }
                }

                public static string INICIADO
                {
                    // Takes part in Validar together with NAOINICIADO and FINALIZADO.
                    get{
                        string s = "INI";
                        string s2 = ConfigurationManager.AppSettings["CAMPO_STATUS_INICIADO"];
                        return string.IsNullOrEmpty(s2) ? s : s2;
                    }
                }

                public static string FINALIZADO
                {
                    get{
                        string s = "FIM";
                        string s2 = ConfigurationManager.AppSettings["CAMPO_STATUS_FINALIZADO"];
                        return string.IsNullOrEmpty(s2) ? s : s2;
                    }
                }

                public static bool Validar(string valor)
                {
                    // Returns true when valor equals the current value of any public static
                    // property of this class, compared ordinally and case-sensitively. The
                    // properties are found by reflection, so a property added here becomes valid
                    // without other changes; Validar is a method and is not in the list. With the
                    // defaults, "INI" gives true, while "ini" and null give false, because no
                    // property ever returns null.
                    bool retorno = false;

                    Type t = typeof(CampoStatusValoresPossiveis);

                    PropertyInfo[] fields = t.GetProperties(BindingFlags.Static | BindingFlags.Public);

                    for (int i = 0; i < fields.Length; i++)
                    {
                        if (string.Equals(valor, fields[i].GetValue(null, null) as string))
                        {
                            retorno = true;

                            break;
                        }
                    }

                    return retorno;
                }
            }

            public static class CampoSituacaoAtualValoresPossiveis
            {
                public static string ATIVO
                {
                    // Written as SITUACAO_ATUAL on each new itinerary.
                    get{
                        string s = "ATI";
                        string s2 = ConfigurationManager.AppSettings["CAMPO_SITUACAO_ATUAL_ATIVO"];
                        return string.IsNullOrEmpty(s2) ? s : s2;
                    }
                }

                public static string SUSPENSO
                {
                    get{
                        string s = "SUS";
                        string s2 = ConfigurationManager.AppSettings["CAMPO_SITUACAO_ATUAL_SUSPENSO"];
                        return string.IsNullOrEmpty(s2) ? s : s2;
                    }
                }

                public static bool Validar(string valor)
                {
                    // Same reflection check over ATIVO and SUSPENSO: with the defaults, only "ATI"
                    // and "SUS" return true.
                    bool retorno = false;

                    Type t = typeof(CampoSituacaoAtualValoresPossiveis);

                    PropertyInfo[] fields = t.GetProperties(BindingFlags.Static | BindingFlags.Public);

                    for (int i = 0; i < fields.Length; i++)
                    {
                        if (string.Equals(valor, fields[i].GetValue(null, null) as string))
                        {
                            retorno = true;

                            break;
                        }
                    }

                    return retorno;
                }
            }

           
        }



    }
}
