/*
 * Wraps one imported row of named string values and turns it into a line-table header plus empty
 * child lists for Terminais, Motoristas and Cobradores. The constructor runs three steps in a
 * fixed order. Lists come first, because the Codigo setter walks them. Key building comes second,
 * because it pads and rewrites codes inside the row. The header comes last, so it copies the
 * padded codes. The row dictionary is changed in place, so the Chave properties read values that
 * exist only after construction. A missing required key throws KeyNotFoundException during
 * construction.
 */
using System;
using System.Collections.Generic;

using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model.Entity;

using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    class LinhaEntity
    {
        public LinhaEntity(RegistroHorizontalEntity linhaLote)
        {
            this.Registro = linhaLote;
            this.PrepararListas();
            this.PrepararChaves();
            this.CriarCabecalho();
        }

        public String ToLogString()
        {
            // Prints line/table/journey, the run date as dd/MM/yyyy and the client integration id,
            // separated by dashes.
            return String.Format("{0}/{1}/{2} - {3:dd/MM/yyyy} - {4}",
                this.Cabecalho.identificador_linha,
                this.Cabecalho.identificador_tabela,
                this.Cabecalho.identificador_jornada,
                this.Cabecalho.data_execucao,
                this.Cabecalho.identificador_integra_cliente,
                this.Registro.ValoresNome.GetValue("CODIGOVEICULO", "Sem veículo")
            );
        }

        private void PrepararListas()
        {
            this.Terminais = new List<TabelaFisicaLinhasTerminais>();
            this.Motoristas = new List<TabelaFisicaLinhasMotorista>();
            this.Cobradores = new List<TabelaFisicaLinhasCobradores>();
        }

        /// <summary>
        /// Código da Entidade na tabela vertical.
        /// </summary>
        public int CodigoEntidade { get; set; }

        public TabelaFisicaLinhasTabelas Cabecalho { get; private set; }

        public List<TabelaFisicaLinhasTerminais> Terminais { get; private set; }

        public List<TabelaFisicaLinhasMotorista> Motoristas { get; private set; }

        public List<TabelaFisicaLinhasCobradores> Cobradores { get; private set; }

        public TabelaFisicaLinhasVeiculos Veiculo { get; set; }

        public TabelaFisicaVeiculos VeiculoSistema { get; set; }

        public RegistroHorizontalEntity Registro { get; private set; }

        public Boolean UsarCodigosInternos { get; private set; }

        public bool Avulso { get; set; }

        public bool MultiLinha { get; set; }

        public List<fusos_horarios> FusosHorarios { get; set; }

        public List<TabVertRepositorio> TabRepFormasCood { get; set; }

        /// <summary>
        /// Setting the code copies it into the header, into every Terminais, Motoristas and
        /// Cobradores row, and into the vehicle when one is present. Rows added to the lists
        /// afterwards keep their own value, so set this only after the children are in place.
        /// </summary>
        public int Codigo
        {
            get { return this.Cabecalho.codigo; }
            set 
            {
                this.Cabecalho.codigo = value;
                this.Terminais.ForEach(x => x.codigo_linhas_tabelas = value);
                this.Motoristas.ForEach(x => x.codigo_linhas_tabelas = value);
                this.Cobradores.ForEach(x => x.codigo_linhas_tabelas = value);
                if (this.Veiculo != null)
                    this.Veiculo.codigo_linha_tabela = value;
            }
        }

        public String ChaveLinha
        {
            get { return Registro.ValoresNome["CHAVELINHA"]; }
        }

        public String ChaveTabela
        {
            get { return Registro.ValoresNome["CHAVETABELA"]; }
        }

        public String ChaveJornada
        {
            get { return Registro.ValoresNome["CHAVEJORNADA"]; }
        }

        public String IdentificadorLinha
        {
            get { return this.Cabecalho.identificador_linha; }
        }

        public String IdentificadorTabela
        {
            // When UsarJornadaComoTabela is on, the journey identifier is returned in place of the
            // table identifier.
            get { return Config.Configuracao.ImportacaoController.UsarJornadaComoTabela ? this.Cabecalho.identificador_jornada : this.Cabecalho.identificador_tabela; }
        }

        public String IdentificadorJornada
        {
            get { return this.Cabecalho.identificador_jornada; }
        }

        public String IdentificadorIntegracaoCliente
        {
            get { return this.Cabecalho.identificador_integra_cliente; }
        }

        private void PrepararChaves()
        {
            Logger.Start(this, String.Format("PrepararChaves({0})", Registro.CodigoGrupo));
            try
            {
                var dados = this.Registro.ValoresNome;
                // Anything other than exactly "T", including a missing AVULSO key, counts as
                // false.
                this.Avulso = "T".Equals(dados.GetValue("AVULSO", "F"));
                if (Config.Configuracao.ImportacaoController.AjustarChaves)
                {
                    // Pads with zeros on the left, so line "7" becomes "007"; values already that
                    // long are left unchanged.
                    dados["CODIGOLINHA"] = (dados["CODIGOLINHA"]).PadLeft(3, '0');
                    dados["CODIGOTABELA"] = (dados["CODIGOTABELA"]).PadLeft(Config.Configuracao.PadTabelas, '0');
                }
                dados["CHAVELINHA"] = dados["CODIGOLINHA"];
                // With UsarJornadaComoTabela on, an AVULSO row takes SERVICOORIGEM as its table
                // part and any other row takes CODIGOJORNADA; with it off, CODIGOTABELA is used.
                if (Config.Configuracao.ImportacaoController.UsarJornadaComoTabela)
                    dados["CHAVETABELA"] = this.Avulso ? dados["SERVICOORIGEM"] : dados["CODIGOJORNADA"];
                else
                    dados["CHAVETABELA"] = dados["CODIGOTABELA"];
                dados["CHAVEJORNADA"] = dados["CODIGOJORNADA"];
                // The keys nest: line "007", table "12" and journey "3" give CHAVETABELA "007$12"
                // and then CHAVEJORNADA "007$12$3", so this step must run before the next.
                dados["CHAVETABELA"] = dados["CHAVELINHA"] + "$" + dados["CHAVETABELA"];
                dados["CHAVEJORNADA"] = dados["CHAVETABELA"] + "$" + dados["CHAVEJORNADA"];
            }
            finally
            {
                // End runs in the finally block, so each Start is matched even when a step throws.
                Logger.End();
            }
        }

        private void CriarCabecalho()
        {
            Logger.Start(this, "CriarCabecalho");
            try
            {
                this.Cabecalho = new TabelaFisicaLinhasTabelas();
                this.Cabecalho.carregado = "F";
                this.Cabecalho.atualizado = "F";
                // RemoverAcentos strips diacritics and turns a null or empty description into an
                // empty string.
                this.Cabecalho.descricao_linha = Registro.ValoresNome["DESCRICAO"].RemoverAcentos();
                // Parsed with the current culture, so the same text can give a different date, or
                // throw, under another locale.
                this.Cabecalho.data_execucao = DateTime.Parse(Registro.ValoresNome["DATAEXECUCAO"]);
                this.Cabecalho.identificador_linha = Registro.ValoresNome["CODIGOLINHA"];
                this.Cabecalho.identificador_tabela = Registro.ValoresNome["CODIGOTABELA"];
                this.Cabecalho.identificador_jornada = Registro.ValoresNome["CODIGOJORNADA"];
                this.Cabecalho.status_remocao = "0";
                this.Cabecalho.tipo_veiculo = Registro.ValoresNome["TIPOVEICULO"];
                // Commas become dots before invariant parsing, so "1,5" and "1.5" both give 1.5.
                this.Cabecalho.viagens = float.Parse(Registro.ValoresNome["VIAGENS"].Replace(',', '.'), System.Globalization.NumberFormatInfo.InvariantInfo);
                this.Cabecalho.troca = "F";
                this.Cabecalho.cancelado = "F";
                this.Cabecalho.status_integracao = 1;
                this.Cabecalho.codigo_empresa = Config.Configuracao.CodigoEmpresa;
                // Only the exact value "T" turns on internal codes; a missing FCVINTERNA means
                // false.
                this.UsarCodigosInternos = Registro.ValoresNome.GetValue("FCVINTERNA", "F").Equals("T");
                this.Cabecalho.identificador_integra_cliente = Registro.ValoresNome["CODIGO"];
                if (Registro.ValoresNome.ContainsKey("CODIGOROUTES"))
                {
                    int codigoRoutes;
                    // An empty or non-integer CODIGOROUTES falls back to 0, the same as a missing
                    // one; "42" gives 42.
                    this.Cabecalho.codigo_routes = (string.IsNullOrEmpty(Registro.ValoresNome["CODIGOROUTES"]) || !int.TryParse(Registro.ValoresNome["CODIGOROUTES"], out codigoRoutes))
                        ? 0
                        : codigoRoutes;
                }
                else
                {
                    this.Cabecalho.codigo_routes = 0; // Defaut
                }
            }
            finally
            {
                Logger.End();
            }
        }
    }
}
