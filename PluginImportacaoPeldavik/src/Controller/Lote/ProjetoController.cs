/*
 * Builds or reuses planning records for imported lines: one project per line key (the summary
 * gives it as jornada + linha + tabela), and under it terminals, lines and links between
 * consecutive terminals. Each record is first looked up in the shared in-memory index m_Indice;
 * only on a miss is it created with a fresh code from the DAO, added to the index, and queued as
 * pending in the output planning. Because the index is updated as records are created, later
 * imported lines in the same call, and later calls sharing the same index, reuse them instead of
 * duplicating them.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System;
using System.Collections.Generic;
using TabelasVerticais.API;

namespace PluginImportacaoPeldavik.Controller.Lote
{
    internal class ProjetoController
    {
        /// <summary>
        /// Used here only to draw the next code for each newly created project, terminal, line or
        /// link.
        /// </summary>
        private IProvedorDAO m_DAO;
        /// <summary>
        /// Shared index that is read and written: new records are added to it so later lookups find
        /// them.
        /// </summary>
        private IndiceEntity m_Indice;
        #region CONSTRUTOR

        public ProjetoController(IProvedorDAO daoLote, IndiceEntity indice)
        {
            m_DAO = daoLote;
            m_Indice = indice;
        }

        #endregion
        /// <summary>
        /// Identificar na lista de Projetos existentes, qual corresponde a mesma jornada + linha + tabela
        /// </summary>
        /// <param name="linhas">Linhas importadas</param>
        /// <param name="saida">Planejamento pendente que recebe os registros novos</param>
        /// <returns></returns>
        public PlanejamentoPendenteEntity ValidarProjetos(List<LinhaEntity> linhas, PlanejamentoPendenteEntity saida)
        {
            Logger.Start(this, "ValidarProjetos");
            try
            {
                foreach (LinhaEntity linha in linhas)
                {
                    // The project is looked up by this key, whose fields come from the imported
                    // line.
                    var identificadorProjeto = new IndiceProjeto(linha);

                    // The ?? short-circuits, so a new project and its code are only produced when
                    // the lookup gives null; a new project is queued in saida once and then found
                    // through the index.
                    var projeto = m_Indice.IndiceProjetos.GetValue(identificadorProjeto) ?? IndexarProjeto(CriarProjeto(linha), identificadorProjeto, saida);
                    // Walks each pair of consecutive terminals: with terminals A, B, C the pairs
                    // are (A,B) at i=0 and (B,C) at i=1. With fewer than two terminals the loop
                    // does not run, so only the project is ensured.
                    for (int i = 0; i < linha.Terminais.Count - 1; i++)
                    {
                        var terminalAtual = linha.Terminais[i];
                        var proximoTerminal = linha.Terminais[i + 1];

                        // Each Identificar call runs before its Indexar call and creates the empty
                        // list for the project or line when missing; Indexar relies on that list
                        // already existing.
                        var terminal = IdentificarTerminalProjeto(projeto, terminalAtual) ?? IndexarTerminal(CriarTerminal(projeto, terminalAtual), saida);
                        // The project line is matched by the current terminal's line identifier,
                        // so terminals of different lines in one jornada get separate project
                        // lines.
                        var linhaProjeto = IdentificarLinhaProjeto(projeto, terminalAtual.identificador_linha) ?? IndexarLinha(CriarLinha(projeto, terminalAtual), saida);
                        // The link uses the project line just resolved, so it is indexed under
                        // that line's code.
                        var enlace = IdentificarEnlaceProjeto(linhaProjeto, terminalAtual, proximoTerminal) ?? IndexarEnlace(CriarEnlace(linhaProjeto, terminalAtual, proximoTerminal), saida);

                        // Pairs only register their first terminal, so on the last pair (i ==
                        // Count-2, e.g. i=1 for A,B,C) the final terminal C is also ensured.
                        if (i == linha.Terminais.Count - 2)//último enlace
                            terminal = IdentificarTerminalProjeto(projeto, proximoTerminal) ?? IndexarTerminal(CriarTerminal(projeto, proximoTerminal), saida);
                    }
                }
                // The same saida passed in is returned, now holding only the records created
                // during this call.
                return saida;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Incluir na lista de Enlaces existentes
        /// </summary>
        private TabelaFisicaProjetosEnlaces IndexarEnlace(TabelaFisicaProjetosEnlaces enlace, PlanejamentoPendenteEntity saida)
        {
            // Assumes IdentificarEnlaceProjeto already created the list for this line code.
            m_Indice.IndiceProjetosLinhasEnlaces.GetValue(enlace.codigo_projeto_linha.Value).Add(enlace);
            saida.ProjetosEnlaces.Add(new ProjetoEnlacePendente(enlace));
            return enlace;
        }

        /// <summary>
        /// Criar um objeto de enlace
        /// </summary>
        private TabelaFisicaProjetosEnlaces CriarEnlace(TabelaFisicaProjetosLinhas linhaProjeto, TabelaFisicaLinhasTerminais terminal, TabelaFisicaLinhasTerminais proximo)
        {
            // Starts and ends of the link are taken from the group codes of the two terminals, and
            // its identifier from the start terminal's itinerary.
            return new TabelaFisicaProjetosEnlaces()
            {
                apagado = "F",
                codigo = m_DAO.ProximoCodigoProjetoEnlace(),
                codigo_grupo_final = proximo.codigo_grupo_entidade,
                codigo_grupo_inicial = terminal.codigo_grupo_entidade,
                codigo_projeto_linha = linhaProjeto.codigo,
                identificador_enlace = terminal.identificador_itinerario,
                identificador_final = proximo.identificador_terminal,
                identificador_inicial = terminal.identificador_terminal,
            };
        }

        /// <summary>
        /// Identificar na lista de enlaces já existentes
        /// </summary>
        private TabelaFisicaProjetosEnlaces IdentificarEnlaceProjeto(TabelaFisicaProjetosLinhas linha, TabelaFisicaLinhasTerminais terminal, TabelaFisicaLinhasTerminais proximo)
        {
            // Links are grouped per project line code; a missing group becomes an empty list so
            // the later IndexarEnlace can add to it.
            var listaExistente = m_Indice.IndiceProjetosLinhasEnlaces.GetValue(linha.codigo);
            if (listaExistente == null)
                m_Indice.IndiceProjetosLinhasEnlaces[linha.codigo] = listaExistente = new List<TabelaFisicaProjetosEnlaces>();

            // Candidates are links with the same start and end groups, in either itinerary.
            var listaTerminal = listaExistente.FindAll(x => x.codigo_grupo_inicial == terminal.codigo_grupo_entidade && x.codigo_grupo_final == proximo.codigo_grupo_entidade);
            var itinerario = listaTerminal.Find(x => x.identificador_enlace == terminal.identificador_itinerario);
            // Prefers the candidate with the same itinerary identifier, else the first candidate;
            // for example, with candidates for itineraries 1 and 2 and a terminal on itinerary 3,
            // the itinerary 1 link is reused. Null means no candidate, which leads to creating
            // one.
            return itinerario ?? (listaTerminal.Count > 0 ? listaTerminal[0] : null);
        }

        /// <summary>
        /// Incluir na lista de Terminais existentes
        /// </summary>
        private TabelaFisicaProjetosTerminais IndexarTerminal(TabelaFisicaProjetosTerminais terminal, PlanejamentoPendenteEntity saida)
        {
            // Assumes IdentificarTerminalProjeto already created the list for this project code.
            m_Indice.IndiceProjetosTerminais.GetValue(terminal.codigo_projeto.Value).Add(terminal);
            saida.ProjetosTerminais.Add(new ProjetoTerminalPendente(terminal));
            return terminal;
        }

        /// <summary>
        /// Criar um objeto de terminal
        /// </summary>
        private TabelaFisicaProjetosTerminais CriarTerminal(TabelaFisicaProjetos projeto, TabelaFisicaLinhasTerminais terminal)
        {
            // A project terminal is identified only by its project and group code.
            return new TabelaFisicaProjetosTerminais()
            {
                apagado = "F",
                codigo = m_DAO.ProximoCodigoProjetoTerminal(),
                codigo_projeto = projeto.codigo,
                codigo_grupo_entidade = terminal.codigo_grupo_entidade,
            };
        }

        /// <summary>
        /// Identificar na lista de terminais já existentes
        /// </summary>
        private TabelaFisicaProjetosTerminais IdentificarTerminalProjeto(TabelaFisicaProjetos projeto, TabelaFisicaLinhasTerminais terminal)
        {
            // A project with no terminal list yet gets an empty one, which IndexarTerminal then
            // fills.
            var lista = m_Indice.IndiceProjetosTerminais.GetValue(projeto.codigo);
            if (lista == null)
                m_Indice.IndiceProjetosTerminais[projeto.codigo] = lista = new List<TabelaFisicaProjetosTerminais>();

            // Match is by group code alone, so the same group reached from several lines maps to
            // one project terminal.
            return lista.Find(x => terminal.codigo_grupo_entidade == x.codigo_grupo_entidade);
        }

        /// <summary>
        /// Incluir na lista de Linhas existentes
        /// </summary>
        private TabelaFisicaProjetosLinhas IndexarLinha(TabelaFisicaProjetosLinhas linha, PlanejamentoPendenteEntity saida)
        {
            // Assumes IdentificarLinhaProjeto already created the list for this project code.
            m_Indice.IndiceProjetosLinhas.GetValue(linha.codigo_projeto.Value).Add(linha);
            saida.ProjetosLinhas.Add(new ProjetoLinhaPendente(linha));
            return linha;
        }

        /// <summary>
        /// Criar um objeto de linha
        /// </summary>
        private TabelaFisicaProjetosLinhas CriarLinha(TabelaFisicaProjetos projeto, TabelaFisicaLinhasTerminais terminal)
        {
            // Description and identifier are copied from the terminal that first reached this
            // line.
            return new TabelaFisicaProjetosLinhas()
            {
                apagado = "F",
                codigo = m_DAO.ProximoCodigoProjetoLinha(),
                codigo_projeto = projeto.codigo,
                descricao = terminal.descricao_linha,
                identificador = terminal.identificador_linha,
            };
        }

        /// <summary>
        /// Identificar na lista de linhas já existentes
        /// </summary>
        private TabelaFisicaProjetosLinhas IdentificarLinhaProjeto(TabelaFisicaProjetos projeto, string identificador)
        {
            // A project with no line list yet gets an empty one, which IndexarLinha then fills.
            var lista = m_Indice.IndiceProjetosLinhas.GetValue(projeto.codigo);
            if (lista == null)
                m_Indice.IndiceProjetosLinhas[projeto.codigo] = lista = new List<TabelaFisicaProjetosLinhas>();

            // Matching uses the line identifier only.
            return lista.Find(x => identificador == x.identificador);
        }

        /// <summary>
        /// Incluir na lista de Projetos Existentes
        /// </summary>
        private TabelaFisicaProjetos IndexarProjeto(TabelaFisicaProjetos projeto, IndiceProjeto indice, PlanejamentoPendenteEntity saida)
        {
            // Assignment by key replaces any entry stored for the same key.
            m_Indice.IndiceProjetos[indice] = projeto;
            saida.Projetos.Add(new ProjetoPendente(projeto));
            return projeto;
        }

        /// <summary>
        /// Criar um objeto de projeto
        /// </summary>
        private TabelaFisicaProjetos CriarProjeto(LinhaEntity linha)
        {
            // The company comes from configuration, and the creation time from the local clock at
            // the moment of creation.
            return new TabelaFisicaProjetos()
            {
                atualizado = "F",
                codigo = m_DAO.ProximoCodigoProjeto(),
                codigo_empresa = Configuracao.CodigoEmpresa,
                data_hora_criacao = DateTime.Now,
                identificador_jornada = linha.IdentificadorJornada,
                identificador_linha = linha.IdentificadorLinha,
                identificador_tabela = linha.IdentificadorTabela,
            };
        }
    }
}
