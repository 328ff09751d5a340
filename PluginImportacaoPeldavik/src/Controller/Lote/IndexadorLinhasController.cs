/*
 * Builds an in-memory IndiceEntity that later import steps query by key, in two passes: first the
 * records of the lote being imported (lines, terminals, drivers, conductors), then system-wide
 * registers such as terminals, vehicles, projects, virtual tables and lines, operations and their
 * links. PrepararDados is the only entry point; it creates a fresh index, stores the lote in a
 * field, and each private Indexar method loads rows through the IProvedorDAO and fills one or more
 * dictionaries of that shared index. Some dictionaries are filled by several methods, so the call
 * order in PrepararDadosSistema decides which value wins. Several indexers record duplicates as
 * inconformities against the current lote instead of stopping.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using TabelaFisicaOperacoes = PluginImportacaoPeldavik.Model.Entity.TabelaFisicaOperacoes;

namespace PluginImportacaoPeldavik.Controller.Lote
{
    class IndexadorLinhasController
    {
        #region Variáveis
        /// <summary>
        /// Index being built by the current PrepararDados call; every Indexar method writes into
        /// it, and it is replaced on each call.
        /// </summary>
        IndiceEntity m_Indice;
        IProvedorDAO m_DAO;
        /// <summary>
        /// Lote passed to PrepararDados, kept so the system-wide indexers can attach duplicate logs
        /// to it through GravarLog.
        /// </summary>
        LoteEntity m_Lote;
        /// <summary>
        /// Company record loaded once in the constructor; here only its
        /// codigo_operacao_deslocamento is read, in IndexarVinculacoes.
        /// </summary>
        TabelaFisicaEmpresa m_Empresa;
        #endregion

        #region Propriedades
        /// <summary>
        /// Table codes ending in Lote name the tables read per lote in PrepararDadosLote; those
        /// ending in Sistema name system-wide tables read in PrepararDadosSistema.
        /// </summary>
        int CodigoTabelaLinhasLote
        {
            get { return Configuracao.LoteController.CodigoTabelaLinhasLote; }
        }

        int CodigoTabelaTerminaisLote
        {
            get { return Configuracao.LoteController.CodigoTabelaTerminaisLote; }
        }

        int CodigoTabelaMotoristasLote
        {
            get { return Configuracao.LoteController.CodigoTabelaMotoristasLote; }
        }

        int CodigoTabelaCobradoresLote
        {
            get { return Configuracao.LoteController.CodigoTabelaCobradoresLote; }
        }

        int CodigoTabelaTerminaisSistema
        {
            get { return Configuracao.ImportacaoController.CodigoTabelaTerminaisSistema; }
        }

        int CodigoTabelaLinhasSistema
        {
            get { return Configuracao.TabelasVerticais.Linhas.Tabela; }
        }

        int CodigoTabelaTabelasSistema
        {
            get { return Configuracao.TabelasVerticais.Tabelas.Tabela; }
        }
        /// <summary>
        /// The jornadas, lista negra and tabelas codes are checked for a value above zero; zero or
        /// less turns the matching indexer off.
        /// </summary>
        int CodigoTabelaJornadasSistema
        {
            get { return Configuracao.TabelasVerticais.Jornadas.Tabela; }
        }

        int CodigoTabelaListaNegraSistema
        {
            get { return Configuracao.TabelasVerticais.ListaNegra.Tabela; }
        }
        #endregion

        #region Construtor
        /// <summary>
        /// Reads the company once here, so an instance reuses that record for every lote it
        /// indexes.
        /// </summary>
        public IndexadorLinhasController(IProvedorDAO dao)
        {
            m_DAO = dao;
            m_Empresa = dao.CarregarEmpresa(Configuracao.CodigoEmpresa);
        }
        #endregion

        #region Métodos públicos
        /// <summary>
        /// Lote data is indexed before system data, and the duplicate-log calls in the system
        /// indexers rely on m_Lote already being set. Errors while reading the lote are rethrown,
        /// so no index is returned in that case.
        /// </summary>
        public IndiceEntity PrepararDados(LoteEntity lote)
        {
            m_Indice = new IndiceEntity();
            m_Lote = lote;
            PrepararDadosLote(lote);
            PrepararDadosSistema();

            return m_Indice;
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// Order matters where indexers share dictionaries: IndexarTabelasVirtuais runs before
        /// IndexarLinhasVirtuais because it replaces IndiceLinhasTabelas with a new dictionary that
        /// IndexarLinhasVirtuais then extends, and IndexarVinculacoes runs after
        /// IndexarLinhasVirtuais, so its displacement flags overwrite those derived from the
        /// ESPECIAL field for the same group key.
        /// </summary>
        private void PrepararDadosSistema()
        {
            IndexarTerminais();
            IndexarPontosLocaisTerminais();
            IndexarFormasGrupo();
            IndexarProjetos();
            IndexarVeiculos();
            IndexarTabelasVirtuais();
            IndexarLinhasVirtuais();
            IndexarLinhasGrupo();
            IndexarLinhasTerminais();
            IndexarLinhasEnlaces();
            IndexarListaNegra();
            IndexarOperacoes();
            IndexarVinculacoes();
            IndexarJornadasSistema();
        }

        /// <summary>
        /// Loads all projects and their lines, links and terminals in four bulk calls, then groups
        /// the child rows per project in memory instead of querying per project.
        /// </summary>
        private void IndexarProjetos()
        {
            var projetos = m_DAO.CarregarProjetos(Configuracao.CodigoEmpresa_Planejamento);
            var projetosLinhas = m_DAO.CarregarLinhasProjetos(Configuracao.CodigoEmpresa_Planejamento);
            var projetosEnlaces = m_DAO.CarregarEnlacesProjetos(Configuracao.CodigoEmpresa_Planejamento);
            var projetosTerminais = m_DAO.CarregarTerminaisProjetos(Configuracao.CodigoEmpresa_Planejamento);
            projetos.ForEach(x => IndexarProjeto(x, projetosLinhas, projetosEnlaces, projetosTerminais));
        }

        /// <summary>
        /// Each FindAll scans the whole list, so the cost grows with projects times rows. A project
        /// with no lines or terminals still gets an empty list, and so does a line with no links,
        /// so lookups by those codes find a key.
        /// </summary>
        private void IndexarProjeto(TabelaFisicaProjetos projeto,
            List<TabelaFisicaProjetosLinhas> linhas,
            List<TabelaFisicaProjetosEnlaces> enlaces,
            List<TabelaFisicaProjetosTerminais> terminais)
        {
            // Indexer assignment, so a later project producing the same IndiceProjeto key replaces
            // the earlier one.
            m_Indice.IndiceProjetos[new IndiceProjeto(projeto)] = projeto;
            // The chained assignment stores the filtered list in the index and also keeps it for
            // the loop that indexes links per line.
            var linhasProjeto = m_Indice.IndiceProjetosLinhas[projeto.codigo] = linhas.FindAll(x => x.codigo_projeto == projeto.codigo);
            foreach (var linha in linhasProjeto)
            {
                m_Indice.IndiceProjetosLinhasEnlaces[linha.codigo] = enlaces.FindAll(x => x.codigo_projeto_linha == linha.codigo);
            }
            m_Indice.IndiceProjetosTerminais[projeto.codigo] = terminais.FindAll(x => x.codigo_projeto == projeto.codigo);
        }

        private void IndexarLinhasEnlaces()
        {
            Logger.Log("Carregando os enlaces das linhas...");
            List<TabelaFisicaEnlaces> enlaces = m_DAO.CarregarEnlaces(Configuracao.CodigoEmpresa_Planejamento);
 
            // Built fresh each run, then filled with lists grouped by line code; each enlace must
            // carry a codigolinha, since Value is read without a check.
            m_Indice.IndiceEnlacesLinhas = new Dictionary<int, List<TabelaFisicaEnlaces>>();
            foreach (TabelaFisicaEnlaces enlace in enlaces)
            {
                List<TabelaFisicaEnlaces> enlacesLinha;
                // The first enlace of a line creates its list and registers it; later ones append
                // to the same list object, so the dictionary entry never needs rewriting.
                if (!m_Indice.IndiceEnlacesLinhas.TryGetValue(enlace.codigolinha.Value, out enlacesLinha))
                {
                    enlacesLinha = new List<TabelaFisicaEnlaces>();
                    m_Indice.IndiceEnlacesLinhas[enlace.codigolinha.Value] = enlacesLinha;
                }

                enlacesLinha.Add(enlace);
            }
        }

        private void IndexarOperacoes()
        {
            Logger.Log("Carregando as operações...");
            List<TabelaFisicaOperacoes> operacoes = m_DAO.CarregarOperacoes(Configuracao.CodigoEmpresa);
            // Operations are indexed twice, by numeric code and by description; if two operations
            // share a description, the later one is the one found by description.
            m_Indice.IndiceOperacoesCodigo = new Dictionary<int, TabelaFisicaOperacoes>();
            m_Indice.IndiceOperacoesDescricao = new Dictionary<string, TabelaFisicaOperacoes>();
            foreach (TabelaFisicaOperacoes linha in operacoes)
            {
                m_Indice.IndiceOperacoesCodigo[linha.CODIGO] = linha;
                m_Indice.IndiceOperacoesDescricao[linha.DESCRICAO] = linha;
            }
        }

        private void IndexarVinculacoes()
        {
            Logger.Log("Carregando as vinculações linha-operação...");
            // Two readings of the same link configuration: the first feeds the per-group, per-line
            // and displacement indexes, the _PorLinhas variant feeds only a per-group index.
            List<TabelaVinculacaoOperacaoLinhas> vinculacoes = m_DAO.CarregarVinculacoes(Configuracao.ImportacaoController.CodigoVinculacao, Configuracao.TabelasVerticais.Linhas.CampoCodigo);
            List<TabelaVinculacaoOperacaoLinhas_PorLinhas> vinculacoes_PorLinhas = m_DAO.CarregarVinculacoes_PorLinhas(Configuracao.ImportacaoController.CodigoVinculacao, Configuracao.TabelasVerticais.Linhas.CampoCodigo);
            m_Indice.IndiceVinculacoesGrupo = new Dictionary<int, TabelaVinculacaoOperacaoLinhas>();
            m_Indice.IndiceVinculacoesLinha = new Dictionary<string, TabelaVinculacaoOperacaoLinhas>();
            m_Indice.IndiceVinculacoesGrupo_PorLinhas = new Dictionary<int, TabelaVinculacaoOperacaoLinhas_PorLinhas>();
            foreach (TabelaVinculacaoOperacaoLinhas linha in vinculacoes)
            {
                // Convert.ToInt32 turns the nullable group code into an int key; a later row with
                // the same group or line code replaces the earlier one.
                m_Indice.IndiceVinculacoesGrupo[Convert.ToInt32(linha.codigo_grupo_linha)] = linha;
                m_Indice.IndiceVinculacoesLinha[linha.codigo_linha] = linha;
                // Marks the group as a displacement line when its linked operation equals the
                // company's displacement operation; this overwrites any flag IndexarLinhasVirtuais
                // set for the same key, since it runs later.
                m_Indice.IndiceLinhasDeslocamento[linha.codigo_grupo_linha.Value] = (linha.codigo_operacao == m_Empresa.codigo_operacao_deslocamento);
            }
            foreach (var linha in vinculacoes_PorLinhas)
            {
                m_Indice.IndiceVinculacoesGrupo_PorLinhas[Convert.ToInt32(linha.codigo_grupo_linha)] = linha;
            }
        }

        private void IndexarLinhasVirtuais()
        {
            Logger.Start(this, "IndexarLinhasVirtuais");
            try
            {
                Logger.Log("Carregando as linhas virtuais...");
                // Reads the whole system lines table, passing null where the per-lote reads pass a
                // lote.
                List<RegistroHorizontalEntity> linhasTabelas = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaLinhasSistema], null);
                // IndexarTabelasVirtuais normally created this dictionary already; line codes are
                // added beside its linha$tabela keys rather than replacing them.
                if (m_Indice.IndiceLinhasTabelas == null)
                    m_Indice.IndiceLinhasTabelas = new Dictionary<string, RegistroHorizontalEntity>();
                foreach (var linha in linhasTabelas)
                {
                    // Per-row try: a row missing CODIGO or otherwise failing is logged and
                    // skipped, so one bad register does not stop the rest.
                    try
                    {
                        m_Indice.IndiceLinhasTabelas[linha.ValoresNome["CODIGO"]] = linha;
                        m_Indice.IndiceLinhasRepositorio[linha.ValoresNome["CODIGO"]] = new RepositorioEntity(linha, linha.ValoresNome["CODIGO"]);

                        // The flag is true only when the ESPECIAL field exists and equals T
                        // exactly; a missing field or any other value gives false.
                        m_Indice.IndiceLinhasDeslocamento[linha.CodigoGrupo] = linha.ValoresNome.ContainsKey("ESPECIAL") && "T".Equals(linha.ValoresNome["ESPECIAL"]);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
                // Loaded once after the loop and stored as a single value on the index.
                m_Indice.LinhaDeslocamento = m_DAO.CarregarLinhaDeslocamento(Configuracao.CodigoEmpresa_Planejamento, Configuracao.ImportacaoController.CodigoVinculacao, Configuracao.TabelasVerticais.Linhas.CampoCodigo, Configuracao.TabelasVerticais.Linhas.CampoDescricao);
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarJornadasSistema()
        {
            Logger.Start(this, "IndexarJornadasSistema");
            try
            {
                // Zero or a negative table code skips jornadas entirely, leaving IndiceJornadas
                // unassigned by this method.
                if (CodigoTabelaJornadasSistema > 0)
                {
                    Logger.Log("Carregando as jornadas...");
                    List<TabelaVerticalJornadas> jornadas = m_DAO.CarregarJornadas(CodigoTabelaJornadasSistema);
                    m_Indice.IndiceJornadas = new Dictionary<string, TabelaVerticalJornadas>();
                    foreach (var jornada in jornadas)
                    {
                        // The key joins line, table and jornada identifiers with $, untrimmed; for
                        // example 101, 002 and 1 give 101$002$1, the same three-part shape
                        // IndexarListaNegra builds.
                        var chave = $"{jornada.identificador_linha}${jornada.identificador_tabela}${jornada.identificador_jornada}";
                        m_Indice.IndiceJornadas[chave] = jornada;
                        // Shares IndiceLinhasRepositorio with line codes and linha$tabela keys;
                        // the number of $ separators is what tells the three kinds apart.
                        m_Indice.IndiceLinhasRepositorio[chave] = new RepositorioEntity(jornada, chave);
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarLinhasTerminais()
        {
            Logger.Start(this, "IndexarLinhasTerminais");
            try
            {
                Logger.Log("Carregando as relações linhas-entidades...");
                List<TabelaFisicaLinhasEntidades> terminaisLinhas = m_DAO.CarregarLinhasEntidades(Configuracao.CodigoEmpresa_Planejamento);
                m_Indice.IndiceTerminaisLinhas = new Dictionary<int, List<TabelaFisicaLinhasEntidades>>();
                foreach (TabelaFisicaLinhasEntidades terminalLinha in terminaisLinhas)
                {
                    // Only relations with tipo 1 are kept; every other type is skipped before
                    // grouping.
                    if (terminalLinha.tipo != 1)
                        continue;

                    List<TabelaFisicaLinhasEntidades> terminaisLinha;
                    if (!m_Indice.IndiceTerminaisLinhas.TryGetValue(terminalLinha.codigolinha, out terminaisLinha))
                    {
                        terminaisLinha = new List<TabelaFisicaLinhasEntidades>();
                        m_Indice.IndiceTerminaisLinhas[terminalLinha.codigolinha] = terminaisLinha;
                    }

                    terminaisLinha.Add(terminalLinha);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarLinhasGrupo()
        {
            Logger.Start(this, "IndexarLinhasGrupo");
            try
            {
                Logger.Log("Carregando as associações entre linhas físicas e grupos...");
                List<TabelaFisicaLinhasGrupo> linhasGrupo = m_DAO.CarregarLinhasGrupos(Configuracao.CodigoEmpresa_Planejamento);
                m_Indice.IndiceLinhasGrupo = new Dictionary<int, TabelaFisicaLinhasGrupo>();
                // One row per group: a later row with the same codigo_grupo replaces the earlier
                // one, and codigo_grupo must be present since Value is read directly.
                foreach (TabelaFisicaLinhasGrupo grupo in linhasGrupo)
                    m_Indice.IndiceLinhasGrupo[grupo.codigo_grupo.Value] = grupo;
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarFormasGrupo()
        {
            Logger.Start(this, "IndexarFormasGrupo");
            try
            {
                Logger.Log("Carregando os relacionamentos entre terminais e formas...");
                // Writes into IndiceFormasGrupo without creating it here, so it fills the
                // dictionary already held by the index; the same last-wins rule per group applies.
                List<TabelaFisicaFormasGrupo> formasGrupo = m_DAO.CarregarFormasGrupo(Configuracao.CodigoEmpresa_Planejamento);
                foreach (TabelaFisicaFormasGrupo grupo in formasGrupo)
                    m_Indice.IndiceFormasGrupo[grupo.codigo_grupo.Value] = grupo;
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarTerminais()
        {
            Logger.Start(this, "IndexarTerminais");
            try
            {
                Logger.Log("Carregando os terminais...");
                List<RegistroHorizontalEntity> terminais = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaTerminaisSistema], null);
                m_Indice.IndiceTerminais = new Dictionary<string, RegistroHorizontalEntity>();
                foreach (RegistroHorizontalEntity terminal in terminais)
                {
                    // Codes are trimmed and left-padded with zeros to PadCodigoTerminal
                    // characters, and the normalized code is written back into the record itself;
                    // with a pad of 5, " 42 " becomes 00042, while a longer code is left as is.
                    terminal.ValoresNome["CODIGO"] = terminal.ValoresNome["CODIGO"].Trim().PadLeft(Configuracao.ImportacaoController.PadCodigoTerminal, '0');
                    // Duplicates are detected on the normalized code, so 42 and 0042 collide; the
                    // duplicate is logged against the lote and the later terminal still replaces
                    // the earlier one.
                    var old = m_Indice.IndiceTerminais.GetValue<string, RegistroHorizontalEntity>(terminal.ValoresNome["CODIGO"], null);
                    if (old != null)
                    {
                        var msg = $"Terminal duplicado {terminal.ValoresNome["CODIGO"]} => grupos {old.CodigoGrupo}, {terminal.CodigoGrupo}";
                        Logger.Error(msg);
                        m_DAO.GravarLog(m_Lote, null, msg, TipoInconformidade.CadastroTerminaisDuplicado, false);
                    }
                    m_Indice.IndiceTerminais[terminal.ValoresNome["CODIGO"]] = terminal;
                    // One DAO call per terminal loads the shape coordinates for its group, so this
                    // loop costs a round trip per terminal.
                    m_Indice.IndiceCoordenadas[terminal.CodigoGrupo] = m_DAO.CarregarCoordenadaForma(terminal.CodigoGrupo);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarPontosLocaisTerminais()
        {
            Logger.Start(this, "IndexarPontosLocaisTerminais");
            try
            {
                // Runs only when UsarPontosLocais is on; any exception in this method is logged
                // and swallowed, so a failure leaves the index partial but does not stop the rest
                // of the preparation.
                if (Configuracao.UsarPontosLocais)
                {
                    Logger.Log("Carregando os pontosLocais dos terminais...");
                    List<RegistroHorizontalEntity> pontosLocais = m_DAO.CarregarRegistros(TabelaEntity.Cache[Configuracao.CodigoTabelaPONTOSLOCAIS], null);
                    m_Indice.IndicePontosLocais = new Dictionary<string, RegistroHorizontalEntity>();
                    foreach (RegistroHorizontalEntity pontoLocal in pontosLocais)
                    {
                        var old = m_Indice.IndicePontosLocais.GetValue<string, RegistroHorizontalEntity>(pontoLocal.ValoresNome["CODIGO"], null);
                        if (old != null)
                        {
                            // The message reads CODIGOTERMINAL on both records; points are keyed
                            // by their own CODIGO, with no trimming or padding.
                            var msg = $"Ponto local duplicado {pontoLocal.ValoresNome["CODIGO"]} => Terminais {old.ValoresNome["CODIGOTERMINAL"]}, {pontoLocal.ValoresNome["CODIGOTERMINAL"]} => grupos {old.CodigoGrupo}, {pontoLocal.CodigoGrupo}";
                            Logger.Error(msg);
                            m_DAO.GravarLog(m_Lote, null, msg, TipoInconformidade.CadastroTerminaisDuplicado, false);
                        }
                        m_Indice.IndicePontosLocais[pontoLocal.ValoresNome["CODIGO"]] = pontoLocal;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarVeiculos()
        {
            Logger.Start(this, "IndexarVeiculos");
            try
            {
                Logger.Log("Carregando os veículos...");
                List<TabelaFisicaVeiculos> veiculos = m_DAO.CarregarVeiculos(Configuracao.CodigoEmpresa);
                m_Indice.IndiceVeiculos = new Dictionary<string, TabelaFisicaVeiculos>();
                foreach (TabelaFisicaVeiculos veiculo in veiculos)
                {
                    var old = m_Indice.IndiceVeiculos.GetValue<string, TabelaFisicaVeiculos>(veiculo.identificador, null);
                    // A repeated identifier counts as a duplicate only when the vehicle codes
                    // differ; a repeat with the same code is replaced silently. Either way the
                    // last row wins.
                    if (old != null && old.codigo != veiculo.codigo)
                    {
                        var msg = $"Veículo duplicado {veiculo.identificador} => códigos {old.codigo}, {veiculo.codigo}, operações {old.codigo_operacao}, {veiculo.codigo_operacao}";
                        Logger.Error(msg);
                        m_DAO.GravarLog(m_Lote, null, msg, TipoInconformidade.CadastroVeiculosDuplicado, false);
                    }
                    m_Indice.IndiceVeiculos[veiculo.identificador] = veiculo;
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarListaNegra()
        {
            Logger.Start(this, "IndexarListaNegra");
            try
            {
                // Writes into IndiceListaNegra without creating it here; zero or a negative table
                // code skips the load.
                if (CodigoTabelaListaNegraSistema > 0)
                {
                    Logger.Log("Carregando a lista negra de FCVs...");
                    List<RegistroHorizontalEntity> listaNegra = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaListaNegraSistema], null);
                    foreach (RegistroHorizontalEntity linha in listaNegra)
                    {
                        var codigoLinha = linha.ValoresNome["CODIGOLINHA"];
                        var codigoTabela = linha.ValoresNome["CODIGOTABELA"];
                        var codigoJornada = linha.ValoresNome["CODIGOJORNADA"];
                        var chave = codigoLinha.Trim();
                        if (!string.IsNullOrWhiteSpace(codigoTabela))
                        {
                            chave += "$" + codigoTabela.Trim();
                            if (!string.IsNullOrWhiteSpace(codigoJornada))
                                chave += "$" + codigoJornada.Trim();
                        }
                        m_Indice.IndiceListaNegra[chave] = true;
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarTabelasVirtuais()
        {
            Logger.Start(this, "IndexarTabelasVirtuais");
            try
            {
                if (CodigoTabelaTabelasSistema > 0)
                {
                    Logger.Log("Carregando as tabelas virtuais...");
                    List<RegistroHorizontalEntity> tabelasVirtuais = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaTabelasSistema], null);
                    // Replaces any earlier IndiceLinhasTabelas with a new dictionary;
                    // IndexarLinhasVirtuais, run next, adds line codes to this one.
                    m_Indice.IndiceLinhasTabelas = new Dictionary<string, RegistroHorizontalEntity>();
                    foreach (RegistroHorizontalEntity tabela in tabelasVirtuais)
                    {
                        try
                        {
                            // A register whose key cannot be built, such as one missing
                            // CODIGOLINHA, is logged with its group and skipped.
                            var chave = GerarChaveTabelaVirtual(tabela);
                            m_Indice.IndiceLinhasTabelas[chave] = tabela;
                            m_Indice.IndiceLinhasRepositorio[chave] = new RepositorioEntity(tabela, chave);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Falha ao gerar a chave para o grupo " + tabela.CodigoGrupo);
                        }
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        private string GerarChaveTabelaVirtual(RegistroHorizontalEntity tabela)
        {
            var codigoLinha = tabela.ValoresNome["CODIGOLINHA"];
            var codigoTabela = tabela.ValoresNome["CODIGO"];
            if (Configuracao.ImportacaoController.AjustarCodigoTabela)
                codigoTabela = codigoTabela.PadLeft(3, '0');
            return codigoLinha + "$" + codigoTabela;
        }

        private void PrepararDadosLote(LoteEntity lote)
        {
            Logger.Start(this, "CarregarDadosLote(" + lote.Codigo + ", " + lote.ChaveEstrangeira + ")");
            try
            {
                Logger.Debug("Tabela linhas: " + CodigoTabelaLinhasLote + ", terminais: " + CodigoTabelaTerminaisLote);
                Logger.Debug("Tabela motoristas: " + CodigoTabelaMotoristasLote + ", cobradores: " + CodigoTabelaCobradoresLote);

                // Lote das tabelas que estão em lote diferente do atual
                Dictionary<int, LoteEntity> tabelasLote = new Dictionary<int, LoteEntity>();
                object value;
                // A TABELAS_LOTE map in the shared plugin session takes priority over the database
                // lookup and must be a Dictionary<int, LoteEntity> or the cast throws. Without it,
                // and with BuscarLotes off, the map stays empty and all four tables are read from
                // the current lote.
                if (PluginSharedMemory.Session.TryGetValue("TABELAS_LOTE", out value))
                {
                    tabelasLote = (Dictionary<int, LoteEntity>)value;
                }
                else if (Configuracao.ImportacaoController.BuscarLotes)
                {
                    // Asks which lote holds each of the four per-lote tables, for tables stored in
                    // a lote other than the one being imported.
                    tabelasLote = m_DAO.BuscarLotesTabelas(lote.Codigo, 
                        new int[] { CodigoTabelaLinhasLote, CodigoTabelaTerminaisLote, CodigoTabelaMotoristasLote, CodigoTabelaCobradoresLote });
                }

                List<RegistroHorizontalEntity> linhas;
                // Same pattern for each of the four tables: read from the lote mapped to that
                // table code when present, otherwise from the current lote.
                if (tabelasLote.ContainsKey(CodigoTabelaLinhasLote))
                {
                    Logger.Log("Carregando as linhas do lote (" + CodigoTabelaLinhasLote + ", lote: " + tabelasLote[CodigoTabelaLinhasLote].Codigo + ").");
                    linhas = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaLinhasLote], tabelasLote[CodigoTabelaLinhasLote]);
                }
                else
                {
                    linhas = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaLinhasLote], lote);
                }
                Logger.Log("linhas.Count = " + linhas.Count);
                List<RegistroHorizontalEntity> terminais;
                if (tabelasLote.ContainsKey(CodigoTabelaTerminaisLote))
                {
                    Logger.Log("Carregando os terminais do lote (" + CodigoTabelaTerminaisLote + ", lote: " + tabelasLote[CodigoTabelaTerminaisLote].Codigo + ").");
                    terminais = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaTerminaisLote], tabelasLote[CodigoTabelaTerminaisLote]);
                }
                else
                {
                    terminais = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaTerminaisLote], lote);
                }
                Logger.Log("terminais.Count = " + terminais.Count);
                List<RegistroHorizontalEntity> motoristas;
                if (tabelasLote.ContainsKey(CodigoTabelaMotoristasLote))
                {
                    Logger.Log("Carregando os motoristas do lote (" + CodigoTabelaMotoristasLote + ", lote: " + tabelasLote[CodigoTabelaMotoristasLote].Codigo + ").");
                    motoristas = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaMotoristasLote], tabelasLote[CodigoTabelaMotoristasLote]);
                }
                else
                {
                    motoristas = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaMotoristasLote], lote);
                }
                List<RegistroHorizontalEntity> cobradores;
                if (tabelasLote.ContainsKey(CodigoTabelaCobradoresLote))
                {
                    Logger.Log("Carregando os cobradores do lote (" + CodigoTabelaCobradoresLote + ", lote: " + tabelasLote[CodigoTabelaCobradoresLote].Codigo + ").");
                    cobradores = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaCobradoresLote], tabelasLote[CodigoTabelaCobradoresLote]);
                }
                else
                {
                    cobradores = m_DAO.CarregarRegistros(TabelaEntity.Cache[CodigoTabelaCobradoresLote], lote);
                }

                // Reached only when all four reads succeed; any failure is logged and rethrown,
                // ending PrepararDados.
                IndexarDadosLote(linhas, terminais, motoristas, cobradores);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
            finally
            {
                Logger.End();
            }
        }

        private void IndexarDadosLote(List<RegistroHorizontalEntity> linhas, List<RegistroHorizontalEntity> terminais, List<RegistroHorizontalEntity> motoristas, List<RegistroHorizontalEntity> cobradores)
        {
            Logger.Start(this, "IndexarDadosLote");
            try
            {
                // All four lote dictionaries are recreated, so lote data never mixes with a
                // previous run.
                m_Indice.IndiceLinhasLote = new Dictionary<string, RegistroHorizontalEntity>();
                m_Indice.IndiceTerminaisLote = new Dictionary<string, List<RegistroHorizontalEntity>>();
                m_Indice.IndiceMotoristasLote = new Dictionary<string, List<RegistroHorizontalEntity>>();
                m_Indice.IndiceCobradoresLote = new Dictionary<string, List<RegistroHorizontalEntity>>();
                Logger.Log("Indexando as linhas do lote.");

                const string chaveLinha = "{0}/{1}/{2} - {3:yyyyMMdd}";
                foreach (RegistroHorizontalEntity linha in linhas)
                {
                    var key = string.Format(chaveLinha, linha.ValoresNome["CODIGOLINHA"], linha.ValoresNome["CODIGOTABELA"], linha.ValoresNome["CODIGOJORNADA"], linha.ValoresNome["DATAEXECUCAO"]);
                    var old = m_Indice.IndiceLinhasLote.GetValue<string, RegistroHorizontalEntity>(key, null);
                    // A repeated key is logged as a duplicate FCV with the group of the newer
                    // record, and the newer record then replaces the older one in the index.
                    if (old != null)
                    {
                        var msg = $"FCV duplicada no lote: {key} => códigos {old.ValoresNome["CODIGO"]}, {linha.ValoresNome["CODIGO"]}";
                        m_DAO.GravarLog(m_Lote, linha.CodigoGrupo, msg, TipoInconformidade.FcvDuplicada, false);
                    }
                    m_Indice.IndiceLinhasLote[key] = linha;
                }
                
                Logger.Log("Indexando os terminais do lote. - terminais.Count = " + terminais.Count);
                foreach (RegistroHorizontalEntity terminal in terminais)
                {
                    // Terminals are grouped by the CODIGOLINHAS field, while drivers and
                    // conductors below use CODIGOLINHA; keys are taken as stored, without
                    // trimming.
                    var codigoLinha = terminal.ValoresNome["CODIGOLINHAS"];
                    List<RegistroHorizontalEntity> registrosTerminal;
                    if (!m_Indice.IndiceTerminaisLote.TryGetValue(codigoLinha, out registrosTerminal))
                    {
                        registrosTerminal = new List<RegistroHorizontalEntity>();
                        m_Indice.IndiceTerminaisLote[codigoLinha] = registrosTerminal;
                    }
                    registrosTerminal.Add(terminal);
                }

                Logger.Log("Indexando os motoristas do lote. - motoristas.Count = " + motoristas.Count);
                foreach (RegistroHorizontalEntity motorista in motoristas)
                {
                    // Same grouping as terminals: the first record of a line creates its list, and
                    // later ones append in load order.
                    var codigoLinha = motorista.ValoresNome["CODIGOLINHA"];
                    List<RegistroHorizontalEntity> registrosMotorista;
                    if (!m_Indice.IndiceMotoristasLote.TryGetValue(codigoLinha, out registrosMotorista))
                    {
                        registrosMotorista = new List<RegistroHorizontalEntity>();
                        m_Indice.IndiceMotoristasLote[codigoLinha] = registrosMotorista;
                    }
                    registrosMotorista.Add(motorista);
                }

                Logger.Log("Indexando os cobradores do lote. - cobradores.Count = " + cobradores.Count);
                foreach (RegistroHorizontalEntity c in cobradores)
                {
                    var codigoLinha = c.ValoresNome["CODIGOLINHA"];
                    List<RegistroHorizontalEntity> registrosCobrador;
                    if (!m_Indice.IndiceCobradoresLote.TryGetValue(codigoLinha, out registrosCobrador))
                    {
                        registrosCobrador = new List<RegistroHorizontalEntity>();
                        m_Indice.IndiceCobradoresLote[codigoLinha] = registrosCobrador;
                    }
                    registrosCobrador.Add(c);
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so PrepararDadosLote logs it again and rethrows it to
                // PrepararDados.
                Logger.Error(ex);
                throw;
            }
            finally
            {
                Logger.End();
            }
        }
        #endregion
    }
}
