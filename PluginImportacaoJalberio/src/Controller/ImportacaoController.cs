/*
 * Turns the rows of an imported batch into dynamic tables, one set per vehicle. ProcessarLote
 * loads the rows through LoteController and collects the distinct vehicle identifiers in the order
 * they are first seen. For each vehicle it opens a DAO transaction, inserts an itinerary, links
 * the vehicle, creates a dynamic table from the configured macro template and adds one record per
 * row, with text built by MontarTextoExibicao. A vehicle's work commits only if at least one
 * record went in; any failure rolls back that vehicle alone, and the loop goes on to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PluginImportacaoJalberio.Config;
using TabelasVerticais.API;
using PluginImportacaoJalberio.Entity;
using TabelasVerticais.Entity;

namespace PluginImportacaoJalberio.Controller
{
    class ImportacaoController
    {
        /// <summary>
        /// Both fields are set anew on each ProcessarLote call. The DAO is the shared DAWrapper
        /// instance, which also holds the open transaction.
        /// </summary>
        private LoteController m_LoteController;
        private Model.IProvedorDAO m_DAO;
        
        /// <summary>
        /// Returns true with an empty message once the vehicle loop ends, even when some vehicles
        /// failed, because per-vehicle and per-record errors only reach the log. It returns false
        /// with the error text only when loading the batch, or anything else outside the loop,
        /// throws.
        /// </summary>
        public bool ProcessarLote(int codigoLote, out string mensagem)
        {
            Logger.Start(this, "ProcessarLote");

            try
            {
                m_DAO = Model.DAWrapper.Instancia;

                m_LoteController = new LoteController(m_DAO);

                Logger.Log("Carregando os dados do lote...");

                m_LoteController.CarregarDadosLote(codigoLote);

                Logger.Log("Agrupando os registros por veiculo...");

                List<string> placasVeiculos = new List<string>();

                // Deduplicates while keeping first-seen order: rows with identifiers A, B, A give
                // two vehicles, A and then B.
                foreach (var regH in m_LoteController.AGENDAMENTOCOLETA)
                {
                    string placa = regH.ValoresNome[Configuracao.Tabela_AGENDAMENTO_COLETA.NM_CAMPO_IDENTIFICADOR_VEICULO];

                    if (!placasVeiculos.Contains(placa))
                        placasVeiculos.Add(placa);
                }

                string identificadorVeiculoAtual = string.Empty;
                string placaVeiculo = string.Empty;

                for (int iVeiculo = 0; iVeiculo < placasVeiculos.Count; iVeiculo++)
                {//inicio da quebra por veiculos
                    try
                    {
                        identificadorVeiculoAtual = placasVeiculos[iVeiculo];

                        // Reset on each pass so that an error message never shows the previous
                        // vehicle's plate.
                        placaVeiculo = string.Empty;

                        // Selects this vehicle's rows by exact, case-sensitive equality with the
                        // identifier.
                        List<RegistroHorizontalEntity> registrosHorizontaisVeiculo =
                             m_LoteController.AGENDAMENTOCOLETA.FindAll((RegistroHorizontalEntity regH) => regH.ValoresNome[Configuracao.Tabela_AGENDAMENTO_COLETA.NM_CAMPO_IDENTIFICADOR_VEICULO].Equals(identificadorVeiculoAtual));

                        // Must come first: the inserts below run on the session this opens, and it
                        // also rolls back anything a previous vehicle left open.
                        m_DAO.IniciarTransacao();
                        TabelaFisica_TABELAS_DINAMICAS_ITINERARIO tab_din_itinerario = new TabelaFisica_TABELAS_DINAMICAS_ITINERARIO();
                        // The itinerary code is drawn first because both the vehicle link and the
                        // dynamic table refer to it.
                        tab_din_itinerario.CODIGO = m_DAO.ProximoCodigo_TABELAS_DINAMICAS_ITINERARIO();
                        tab_din_itinerario.IDENTIFICADOR_ITINERARIO = string.Empty;
                        tab_din_itinerario.DESCRICAO_ITINERARIO = string.Empty;
                        tab_din_itinerario.STATUS = Configuracao.Tabela_AGENDAMENTO_COLETA.CampoStatusValoresPossiveis.NAOINICIADO;
                        tab_din_itinerario.DATAHORA_GERACAO = DateTime.Now;
                        tab_din_itinerario.SITUACAO_ATUAL = Configuracao.Tabela_AGENDAMENTO_COLETA.CampoSituacaoAtualValoresPossiveis.ATIVO;
                        // Stays null when no undeleted operation of CodigoEmpresa matches the
                        // description, since OPERACAO is an int?.
                        tab_din_itinerario.OPERACAO = m_DAO.CarregarCodigoOperacao(Configuracao.DescricaoOperacao);
                        tab_din_itinerario.PERIODO_EXE_ROTA_INI = null;
                        tab_din_itinerario.PERIODO_EXE_ROTA_FIM = null;
                        m_DAO.Inserir_TABELAS_DINAMICAS_ITINERARIO(tab_din_itinerario);

                        TabelaFisica_TABELAS_DINAMICAS_VEICULOS tab_din_veiculos = new TabelaFisica_TABELAS_DINAMICAS_VEICULOS();
                        
                        //identificadorVeiculoAtual = TipoId|Placa
                        if (identificadorVeiculoAtual.Contains("|"))
                        {
                            // Example: "1|XYZ9999" splits into ["1", "XYZ9999"], giving plate
                            // "XYZ9999"; when there are more parts, only the second is used.
                            string[] arrayId = identificadorVeiculoAtual.Split('|');

                            if (arrayId.Length > 1)
                            {
                                placaVeiculo = arrayId[1];
                            }
                        }

                        // If no vehicle of the company has this plate, the lookup returns null and
                        // .Value throws InvalidOperationException. The vehicle catch then rolls
                        // back the itinerary already inserted.
                        tab_din_veiculos.CODIGO_VEICULO = m_DAO.CarregarCodigoVeiculo(placaVeiculo).Value;
                        tab_din_veiculos.ATIVO = "F";
                        tab_din_veiculos.CODIGO_ITINERARIO = tab_din_itinerario.CODIGO;
                        m_DAO.Inserir_TABELAS_DINAMICAS_VEICULO(tab_din_veiculos);
                        // Looked up once per vehicle. If no template is found, the first property
                        // read below throws and the vehicle is rolled back.
                        TabelaFisica_MACROS_TABELA_DINAMICA mtd = m_DAO.CarregarMacrosTabelasDinamicas(Configuracao.DescricaoOperacao, Configuracao.DescricaoCampoReferencia, Configuracao.DescricaoMacro);

                        TabelaFisica_TABELAS_DINAMICAS tabDinamica = new 
                            TabelaFisica_TABELAS_DINAMICAS();
                        tabDinamica.CODIGO = m_DAO.ProximoCodigo_TABELAS_DINAMICAS();
                        tabDinamica.POSICAO = mtd.POSICAO;
                        tabDinamica.TIPO = mtd.TIPO;
                        tabDinamica.MODELO = mtd.MODELO;
                        tabDinamica.REGRA = mtd.REGRA;
                        // NIVEL comes from configuration rather than from the template.
                        tabDinamica.NIVEL = Config.Configuracao.CampoNivelTabelasDinamicas;
                        tabDinamica.DATAHORA_GERACAO = DateTime.Now;
                        tabDinamica.EXIGE_SEQUENCIA = mtd.EXIGE_SEQUENCIA;
                        tabDinamica.VISUALIZACAO_CIRCULAR = mtd.VISUALIZACAO_CIRCULAR;
                        tabDinamica.EXECUCAO_IMEDIATA = mtd.EXECUCAO_IMEDIATA;
                        tabDinamica.CODIGO_ITINERARIO = tab_din_itinerario.CODIGO;
                        m_DAO.Inserir_TABELAS_DINAMICAS(tabDinamica);

                        bool registrosInseridos = false;

                        foreach(RegistroHorizontalEntity regHorizontal in registrosHorizontaisVeiculo)
                        {//inicio importacao por registro veiculo
                            // A failing row, such as one with a non-numeric quantity, is logged
                            // and skipped; the remaining rows still go into the same transaction.
                            try
                            {
                                TabelaFisica_TABELAS_DINAMICAS_REGISTROS tab_din_registro = new 
                                    TabelaFisica_TABELAS_DINAMICAS_REGISTROS();

                                tab_din_registro.CODIGO = m_DAO.ProximoCodigo_TABELAS_DINAMICAS_REGISTRO();
                                tab_din_registro.CODIGO_TABELAS_DINAMICAS = tabDinamica.CODIGO;
                                tab_din_registro.LATITUDE = 0;
                                tab_din_registro.LONGITUDE = 0;
                                tab_din_registro.CODIGO_GRUPO = regHorizontal.CodigoGrupo;
                                // Every record gets the same configured field code.
                                tab_din_registro.CODIGO_CAMPO = Config.Configuracao.Tabela_AGENDAMENTO_COLETA.CD_CAMPO_PK_INTERNA;
                                // The record's own code, as text, is the return value: code 5012
                                // gives "5012".
                                tab_din_registro.VALOR_RETORNO = tab_din_registro.CODIGO.ToString();
                                // The same text is built three times, for display, for the report
                                // and for the report description.
                                tab_din_registro.TEXTO_EXIBICAO = MontarTextoExibicao(regHorizontal);
                                tab_din_registro.SELECIONADO = "F";
                                tab_din_registro.INICIO_DESCARGA = "F";
                                tab_din_registro.FIM_DESCARGA = "F";
                                tab_din_registro.TEXTO_RELATORIO = MontarTextoExibicao(regHorizontal);
                                tab_din_registro.TEXTO_DESCRICAO_RELATORIO = MontarTextoExibicao(regHorizontal);
                                tab_din_registro.EXECUTADO = "F";
                                m_DAO.Inserir_TABELAS_DINAMICAS_REGISTRO(tab_din_registro);

                                registrosInseridos = true;

                            }
                            catch (Exception exReg)
                            {
                                mensagem = "Erro ao processar registros do veículo(" + (iVeiculo + 1) + ") Placa ==> " + placaVeiculo + " : " + Logger.ErrorMessage(exReg);
                                Logger.Log(mensagem);
                                Logger.Error(exReg);
                            }
	                    }//fim importacao por registro veiculo

                        // Commits only when something was inserted. Otherwise the throw routes
                        // control to the catch below, so the itinerary, vehicle link and dynamic
                        // table inserted above are rolled back as well.
                        if (registrosInseridos)
                        {
                            m_DAO.AplicarTransacao();
                        }
                        else
                        {
                            throw new Exception("Nenhum registro do veículo foi inserido.");
                        }

                    }
                    catch (Exception exVeic)
                    {
                        // This message is only logged; mensagem is set to an empty string after
                        // the loop.
                        mensagem =
                            "Erro ao processar dados do veículo(" + (iVeiculo + 1) + ") Placa ==> " + placaVeiculo + " : " +
                            Logger.ErrorMessage(exVeic);

                        Logger.Log(mensagem);
                        Logger.Error(exVeic);
                        Logger.Log("Cancelando a transação.");
                        // Also runs when the commit itself fails, and then closes the session that
                        // AplicarTransacao left open.
                        m_DAO.CancelarTransacao();
                    }
                }//fim da quebra por veiculos

                mensagem = string.Empty;

                return true;
            }
            catch (Exception ex)
            {
                // Reached when loading the batch or collecting identifiers throws; no vehicle
                // transaction is open at that point.
                mensagem = "Erro ao processar lote: " + Logger.ErrorMessage(ex);
                
                Logger.Error(ex);

                return false;
            }
            finally
            {
                // Pairs with Logger.Start on every exit path, including the early returns.
                Logger.End();
            }
        }

        /// <summary>
        /// Builds fixed-width text: each value is right-aligned in a field of its configured width
        /// and then cut to that width, so short values gain leading spaces and long ones lose their
        /// tail. With the default widths, OS "1234", description "PAPELAO ONDULADO", quantity "250"
        /// and unit "KG" give "      1234" + "PAPELAO ONDU" + "  2,50" (in a comma-decimal culture)
        /// + "KG", 30 characters in all.
        /// </summary>
        private string MontarTextoExibicao(RegistroHorizontalEntity linhaBD)
        {
            string numeroOS = linhaBD.ValoresNome[Configuracao.Tabela_AGENDAMENTO_COLETA.NM_CAMPO_NUMERO_OS];
            string descricao = linhaBD.ValoresNome[Configuracao.Tabela_AGENDAMENTO_COLETA.NM_CAMPO_DESCRICAO];
            string quantidade = linhaBD.ValoresNome[Configuracao.Tabela_AGENDAMENTO_COLETA.NM_CAMPO_QUANTIDADE];
            string unidade = linhaBD.ValoresNome[Configuracao.Tabela_AGENDAMENTO_COLETA.NM_CAMPO_UNIDADE];

            int tamNumeroOS = Configuracao.TamTextoExibicaoNumeroOS;
            int tamDescricao = Configuracao.TamTextoExibicaoDescricao;
            int tamQuantidade = Configuracao.TamTextoExibicaoQuantidade;
            int tamUnidade = Configuracao.TamTextoExibicaoUnidade;

            // The S and D specifiers have no effect on a string argument, because string does not
            // implement IFormattable; only the alignment pads.
            numeroOS = string.Format("{0," + tamNumeroOS.ToString() + ":S}", numeroOS).Substring(0, tamNumeroOS);
            descricao = string.Format("{0," + tamDescricao.ToString() + ":S}", descricao).Substring(0, tamDescricao);

            // The quantity is divided by 100 and printed with two decimals in the current culture,
            // so "250" becomes 2.50. A non-numeric value throws FormatException, which the record
            // loop catches.
            quantidade = string.Format("{0:0.00}", (Convert.ToDouble(quantidade) / 100));
            quantidade = string.Format("{0," + tamQuantidade.ToString() + ":D}", quantidade).Substring(0, tamQuantidade);

            unidade = string.Format("{0," + tamUnidade.ToString() + ":S}", unidade).Substring(0, tamUnidade);

            return numeroOS + descricao + quantidade + unidade;
        }
    }
}
