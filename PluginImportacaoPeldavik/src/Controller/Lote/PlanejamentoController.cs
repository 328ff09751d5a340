/*
 * Links imported lines, each with an ordered list of terminals, to line plannings, and gathers
 * every record that must be created into one PlanejamentoPendenteEntity. VincularPlanejamentos
 * sends lines that are not MultiLinha through a per-line path and MultiLinha lines through a
 * per-terminal path. Both paths resolve a repository entity, find or create the planning for its
 * group, link each terminal, and find or create the enlace between each terminal and the next,
 * writing its distance onto the next terminal. Groups flagged in IndiceLinhasDeslocamento can skip
 * planning: their terminals are only marked avulso and given straight-line distances. Lookups go
 * through the shared IndiceEntity, and most new records are written into it as soon as they are
 * made, so later lines in the same call reuse them instead of creating duplicates. New codes come
 * from DAO sequences, and distances come from cached coordinates.
 */
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Enum;
using PluginImportacaoPeldavik.Extender;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Model.Entity;
using System.Collections.Generic;
using TabelasVerticais.API;
using System.Linq;
using System;

namespace PluginImportacaoPeldavik.Controller.Lote
{
    /// <summary>
    /// Keeps no state of its own besides the three references given to the constructor. Every
    /// lookup and registration lives in the IndiceEntity, so controllers built over the same index
    /// see each other's new records.
    /// </summary>
    class PlanejamentoController
    {
        /// <summary>
        /// Supplies new codes for physical lines, itineraries and repository values. It also loads
        /// coordinates for groups not yet cached and writes the inconformity entry for each missing
        /// enlace.
        /// </summary>
        private IProvedorDAO m_DAO;
        /// <summary>
        /// Shared in-memory indexes that are read and updated here: entities by Indice, plannings
        /// by entity group, terminal links and enlaces by line code, coordinates by group, and the
        /// displacement flag by group.
        /// </summary>
        private IndiceEntity m_Indice;
        /// <summary>
        /// Batch that every inconformity entry written through m_DAO.GravarLog is attached to.
        /// </summary>
        private TabelasVerticais.Entity.LoteEntity m_lote;
        /// <summary>
        /// Stores the references as given and loads nothing. The indexes are used in whatever state
        /// they are in when the Vincular methods run.
        /// </summary>
        public PlanejamentoController(IProvedorDAO daoLote, IndiceEntity indice, TabelasVerticais.Entity.LoteEntity lote)
        {
            this.m_DAO = daoLote;
            this.m_Indice = indice;
            this.m_lote = lote;
        }

        /// <summary>
        /// Verifica os planejamentos da linha.
        /// </summary>
        /// <param name="linhas">Coleção com as linha gerada.</param>
        public PlanejamentoPendenteEntity VincularPlanejamentos(List<LinhaEntity> linhas)
        {
            PlanejamentoPendenteEntity pendenciasLinha = null;

            // Lines that are not MultiLinha are planned per resolved line entity. MultiLinha lines
            // are planned per terminal, and each terminal resolves its own line entity from its
            // identificador_linha.
            List<LinhaEntity> linhasSimples = linhas.Where(x => !x.MultiLinha).ToList();
            pendenciasLinha = VincularPlanejamentosPorTabela(linhasSimples);


            // The table pass runs first, and both passes read and write m_Indice. Line entities,
            // plannings and enlaces created by the table pass are therefore found, not recreated,
            // by the terminal pass when the keys match.
            List<LinhaEntity> linhasMultiplas = linhas.Where(x => x.MultiLinha).ToList();
            if (pendenciasLinha == null)
            {
                pendenciasLinha = VincularPlanejamentosPorTerminal(linhasMultiplas);
            }
            else
            {
                // When the table pass produced a result, the terminal pass's result is folded into
                // it, so the caller receives one combined set of pending records.
                PlanejamentoPendenteEntity pendenciasTerminal = VincularPlanejamentosPorTerminal(linhasMultiplas);

                // Each pending list of the terminal result is appended here. A list added to
                // PlanejamentoPendenteEntity and filled by the terminal pass must also be
                // appended, or its records are dropped from the returned result.
                pendenciasLinha.Linhas.AddRange(pendenciasTerminal.Linhas);
                pendenciasLinha.VinculacoesTerminais.AddRange(pendenciasTerminal.VinculacoesTerminais);
                pendenciasLinha.Enlaces.AddRange(pendenciasTerminal.Enlaces);
                pendenciasLinha.VinculacoesLinhas.AddRange(pendenciasTerminal.VinculacoesLinhas);
                pendenciasLinha.Entidades.AddRange(pendenciasTerminal.Entidades);
                pendenciasLinha.Itinerarios.AddRange(pendenciasTerminal.Itinerarios);
                pendenciasLinha.Projetos.AddRange(pendenciasTerminal.Projetos);
                pendenciasLinha.ProjetosLinhas.AddRange(pendenciasTerminal.ProjetosLinhas);
                pendenciasLinha.ProjetosEnlaces.AddRange(pendenciasTerminal.ProjetosEnlaces);
                pendenciasLinha.ProjetosTerminais.AddRange(pendenciasTerminal.ProjetosTerminais);
                pendenciasLinha.ProjetosAtualizar.AddRange(pendenciasTerminal.ProjetosAtualizar);
            }

            return pendenciasLinha;

        }

        /// <summary>
        /// Verifica os planejamentos da linha.
        /// </summary>
        /// <param name="linhas">Coleção com as linha gerada.</param>
        public PlanejamentoPendenteEntity VincularPlanejamentos_original(List<LinhaEntity> linhas)
        {
            PlanejamentoPendenteEntity pendenciasLinha = null;

            // Sends every line, MultiLinha or not, through a single strategy chosen by
            // configuration. Unknown values fall to the per-table path through the default label
            // that it shares with LinhaPorTabela.
            switch (Configuracao.ImportacaoController.ModeloPlanejamento)
            {
                case ModeloPlanejamento.LinhaPorTabela:
                default:
                    pendenciasLinha = VincularPlanejamentosPorTabela(linhas);
                    break;
                case ModeloPlanejamento.LinhaPorTerminal:
                    pendenciasLinha = VincularPlanejamentosPorTerminal(linhas);
                    break;
            }

            return pendenciasLinha;
        }

        /// <summary>
        /// Verifica os planejamentos da linha.
        /// </summary>
        private PlanejamentoPendenteEntity VincularPlanejamentosPorTerminal(List<LinhaEntity> linhas)
        {
            TabelasVerticais.API.Logger.Start(this, "VincularPlanejamentosPorTerminal");
            try
            {
                // One pending set is collected for all lines in the list, while the index updates
                // made along the way persist beyond this call.
                PlanejamentoPendenteEntity lstPendencia = new PlanejamentoPendenteEntity();

                foreach (LinhaEntity linha in linhas)
                {
                    // Walks consecutive terminal pairs. For n terminals, pairs (0,1) to (n−2,n−1)
                    // get an enlace, and the last index only gets linked.
                    for (int cTerminal = 0; cTerminal < linha.Terminais.Count; cTerminal++)
                    {
                        TabelaFisicaLinhasTerminais terminal = linha.Terminais[cTerminal];
                        // The last terminal has no successor, so no enlace starts there. Its
                        // distancia_enlace is only set while it is the successor in the previous
                        // pair.
                        TabelaFisicaLinhasTerminais terminalNext = cTerminal == linha.Terminais.Count - 1 ? null : linha.Terminais[cTerminal + 1];

                        // Must run before CriarPlanejamentoLinha below, which fills the {KEY}
                        // placeholders of the multi-line templates from Registro.ValoresNome. This
                        // makes those two keys hold the current terminal's line identifier and
                        // description.
                        PopularLinhaOrigem(linha, terminal);

                        // Resolved per terminal rather than per line, so consecutive terminals of
                        // one MultiLinha line can belong to different line entities and therefore
                        // to different plannings.
                        RepositorioEntity entidadeLinha = IdentificarEntidade(terminal, lstPendencia);

                        // A displacement group gets no planning unless
                        // MultiLinhaEmpresaPlanejamento is on. In that case the terminal is only
                        // marked avulso, and the next terminal receives the straight-line distance
                        // between the two entity groups, rounded to metres.
                        if (m_Indice.IndiceLinhasDeslocamento.GetValue<int, bool>(entidadeLinha.CodigoGrupo, false) && !Configuracao.ImportacaoController.MultiLinhaEmpresaPlanejamento)
                        {
                            terminal.terminal_avulso = "T";

                            if (terminalNext != null)
                                terminalNext.distancia_enlace = DistanciaEspacial(terminal, terminalNext);
                        }
                        else
                        {
                            // Looked up by the entity's CodigoGrupo. Once a planning is created
                            // and registered below, later terminals of the same line entity, in
                            // this line or a later one, find it here.
                            TabelaFisicaLinhasGrupo planejamento = IdentificarPlanejamento(entidadeLinha);

                            // The flag goes to both link calls made in this iteration. When the
                            // planning is new, both the current terminal and the next terminal can
                            // get an itinerary.
                            bool novoPlanejamento = false;
                            if (planejamento == null)
                            {
                                novoPlanejamento = true;

                                // CriarPlanejamentoLinha does not register the planning.
                                // VincularPlanejamentoEntidade, called right after it, sets the
                                // group and puts the planning in IndiceLinhasGrupo; without that
                                // call, every later terminal of the entity would create yet
                                // another planning.
                                planejamento = CriarPlanejamentoLinha(linha, entidadeLinha, lstPendencia);

                                VincularPlanejamentoEntidade(planejamento, entidadeLinha, lstPendencia);
                            }

                            // Both codes take the planning's physical line code, whether the
                            // planning was just created or came from the index.
                            terminal.codigo_linha_integracao = terminal.codigo_linha = planejamento.codigo_linha;

                            // A terminal appears in two consecutive pairs. This check stops it
                            // from being linked twice to the same planning and from queuing a
                            // second pending link.
                            if (!TerminalVinculadoPlanejamento(terminal, planejamento))
                                VincularTerminalPlanejamento(terminal, planejamento, novoPlanejamento, lstPendencia);

                            if (terminalNext != null)
                            {
                                // The next terminal is linked to this terminal's planning, even if
                                // it resolves to a different line entity when its own turn comes.
                                if (!TerminalVinculadoPlanejamento(terminalNext, planejamento))
                                    VincularTerminalPlanejamento(terminalNext, planejamento, novoPlanejamento, lstPendencia);

                                TabelaFisicaEnlaces enlace = IdentificarEnlace(planejamento, terminal, terminalNext);
                                // A missing enlace is created and registered, so the same pair is
                                // found on later passes. It is also reported as a
                                // LinhaDesconhecida inconformity, both in the batch log and in the
                                // trace log.
                                if (enlace == null)
                                {
                                    enlace = CriarEnlaceLinha(planejamento, terminal, terminalNext);

                                    VincularEnlaceLinha(planejamento, enlace, terminal, terminalNext, lstPendencia);

                                    m_DAO.GravarLog(m_lote, null, string.Format("Enlaces da linha {0} não encontrado - Descriçao Linha:{1} {2} - ( Terminal {3}  {4} -> Terminal {5} - {6} ) ",
                                                                                terminal.identificador_linha,
                                                                                linha.ToLogString(),
                                                                                terminal.descricao_linha,
                                                                                terminal.identificador_terminal,
                                                                                terminal.descricao_terminal,
                                                                                terminalNext.identificador_terminal,
                                                                                terminalNext.descricao_terminal),
                                                    TipoInconformidade.LinhaDesconhecida,
                                                    false);

                                    TabelasVerticais.API.Logger.Log(string.Format("Enlaces da linha {0} não encontrado - Descriçao Linha:{1} {2} - ( Terminal {3}  {4} -> Terminal {5} - {6} ) ",
                                                                                terminal.identificador_linha,
                                                                                linha.ToLogString(),
                                                                                terminal.descricao_linha,
                                                                                terminal.identificador_terminal,
                                                                                terminal.descricao_terminal,
                                                                                terminalNext.identificador_terminal,
                                                                                terminalNext.descricao_terminal)
                                                                                );

                                }

                                // The successor carries the distance of the segment that ends at
                                // it, so a line's first terminal never receives a distance here.
                                terminalNext.distancia_enlace = enlace.distanciatotal;
                            }
                        }
                    }
                }

                return lstPendencia;
            }
            finally
            {
                // Closes the trace scope opened on entry, even when a step throws. Every
                // Logger.Start in this class is paired with an End in the same way.
                TabelasVerticais.API.Logger.End();
            }
        }

        /// <summary>
        /// Straight-line distance in whole metres between the coordinates cached for the two
        /// terminals' entity groups. It is used where no planning or enlace applies.
        /// </summary>
        private int DistanciaEspacial(TabelaFisicaLinhasTerminais inicial, TabelaFisicaLinhasTerminais final)
        {
            return DistanciaInteiro(inicial.codigo_grupo_entidade, final.codigo_grupo_entidade);
        }

        /// <summary>
        /// Overwrites the two keys on every call, so the registro keeps the values of the last
        /// terminal processed for the line.
        /// </summary>
        private void PopularLinhaOrigem(LinhaEntity linha, TabelaFisicaLinhasTerminais terminal)
        {
            linha.Registro.ValoresNome["TERMINAL_IDENTIFICADOR_LINHA"] = terminal.identificador_linha;
            linha.Registro.ValoresNome["TERMINAL_DESCRICAO_LINHA"] = terminal.descricao_linha;
        }

        /// <summary>
        /// Looks up the line entity by the terminal's identificador_linha, creating and registering
        /// one with the terminal's description when it is absent. The entity's group is then
        /// stamped on the terminal.
        /// </summary>
        private RepositorioEntity IdentificarEntidade(TabelaFisicaLinhasTerminais terminal, PlanejamentoPendenteEntity pendencias)
        {
            RepositorioEntity entLinha = m_Indice.IndiceLinhasRepositorio.GetValue<string, RepositorioEntity>(terminal.identificador_linha, null)
                                          ?? CriarEntidadeLinha(terminal.identificador_linha, terminal.descricao_linha, pendencias);
            terminal.codigo_grupo_linha = entLinha.CodigoGrupo;
            return entLinha;
        }

        /// <summary>
        /// Verifica os planejamentos da linha.
        /// </summary>
        private PlanejamentoPendenteEntity VincularPlanejamentosPorTabela(List<LinhaEntity> linhas)
        {
            TabelasVerticais.API.Logger.Start(this, "VincularPlanejamentosPorTabela");
            try
            {
                // One pending set is collected for all lines in the list, while the index updates
                // made along the way persist beyond this call.
                PlanejamentoPendenteEntity lstPendencia = new PlanejamentoPendenteEntity();

                foreach (LinhaEntity linha in linhas)
                {
                    // For a line that is not MultiLinha this returns the table-level entity.
                    // Plannings on this path are therefore keyed by line plus table rather than by
                    // line alone.
                    RepositorioEntity entidadeLinha = IdentificarEntidade(linha, lstPendencia);
                    linha.CodigoEntidade = entidadeLinha.CodigoGrupo;
                    // Displacement groups get no planning here, whatever the configuration. Every
                    // terminal is marked avulso, and each successor gets the straight-line
                    // distance from its predecessor.
                    if (m_Indice.IndiceLinhasDeslocamento.GetValue<int, bool>(linha.CodigoEntidade, false))
                    {
                        for(int x = 0; x < linha.Terminais.Count; x++)
                        {
                            TabelaFisicaLinhasTerminais oTerminal = linha.Terminais[x];
                            TabelaFisicaLinhasTerminais oProximoTerminal = x < linha.Terminais.Count - 1 ? linha.Terminais[x + 1] : null;

                            if(oProximoTerminal != null)
                                oProximoTerminal.distancia_enlace = DistanciaEspacial(oTerminal, oProximoTerminal);

                            oTerminal.terminal_avulso = "T";
                        }
                    }
                    else
                    {
                        // Looked up by the entity's CodigoGrupo. A planning created below is
                        // registered under that group, so the next line with the same table entity
                        // reuses it.
                        TabelaFisicaLinhasGrupo planejamento = IdentificarPlanejamento(entidadeLinha);

                        bool novoPlanejamento = false;
                        if (planejamento == null)
                        {
                            novoPlanejamento = true;

                            // Creation must be followed by VincularPlanejamentoEntidade, which
                            // sets the planning's group and indexes it; otherwise the next line of
                            // the same table would create another planning.
                            planejamento = CriarPlanejamentoLinha(linha, entidadeLinha, lstPendencia);

                            VincularPlanejamentoEntidade(planejamento, entidadeLinha, lstPendencia);
                        }
                        else if (Configuracao.ImportacaoController.UsarDescricaoPlanejamento)
                        {
                            linha.Cabecalho.descricao_linha = planejamento.descricao;
                        }
                        linha.Cabecalho.codigo_linha_integracao = linha.Cabecalho.codigo_linha = planejamento.codigo_linha;

                        for (int c = 0; c < linha.Terminais.Count; c++)
                        {
                            TabelaFisicaLinhasTerminais terminal = linha.Terminais[c];
                            // The check stops a terminal already linked to this planning, by an
                            // earlier line or an earlier position, from being linked and queued
                            // again.
                            if (!TerminalVinculadoPlanejamento(terminal, planejamento))
                                VincularTerminalPlanejamento(terminal, planejamento, novoPlanejamento, lstPendencia);

                            // Each consecutive pair gets an enlace lookup. For example, 4
                            // terminals give the pairs 0→1, 1→2 and 2→3, and the last terminal
                            // receives the distance of the pair 2→3.
                            if (c < linha.Terminais.Count - 1)
                            {
                                TabelaFisicaLinhasTerminais terminalNext = linha.Terminais[c + 1];
                                TabelaFisicaEnlaces enlace = IdentificarEnlace(planejamento, terminal, terminalNext);
                                // A missing enlace is created, registered for later lookups and
                                // reported as a LinhaDesconhecida inconformity in both the batch
                                // log and the trace log.
                                if (enlace == null)
                                {
                                    enlace = CriarEnlaceLinha(planejamento, terminal, terminalNext);

                                    VincularEnlaceLinha(planejamento, enlace, terminal, terminalNext, lstPendencia);

                                    m_DAO.GravarLog(m_lote, null, string.Format("Planejamento ou enlaces da linha {0} não encontrado - Descriçao Linha:{1} {2} - ( Terminal {3}  {4} -> Terminal {5} - {6} )",
                                                                                terminal.identificador_linha,
                                                                                linha.ToLogString(),
                                                                                terminal.descricao_linha,
                                                                                terminal.identificador_terminal,
                                                                                terminal.descricao_terminal,
                                                                                terminalNext.identificador_terminal,
                                                                                terminalNext.descricao_terminal),
                                                            TipoInconformidade.LinhaDesconhecida,
                                                            false);

                                    TabelasVerticais.API.Logger.Log(string.Format("Planejamento ou enlaces da linha {0} não encontrado - Descriçao Linha:{1} {2} - ( Terminal {3}  {4} -> Terminal {5} - {6} ) ",
                                                                                terminal.identificador_linha,
                                                                                linha.ToLogString(),
                                                                                terminal.descricao_linha,
                                                                                terminal.identificador_terminal,
                                                                                terminal.descricao_terminal,
                                                                                terminalNext.identificador_terminal,
                                                                                terminalNext.descricao_terminal)
                                                                                );
                                }
                                // The successor stores the distance of the segment that ends at
                                // it. The first terminal of the line gets none in this loop.
                                terminalNext.distancia_enlace = enlace.distanciatotal;
                            }

                            terminal.codigo_linha_integracao = terminal.codigo_linha = planejamento.codigo_linha;

                            // Reset after the first terminal. For a newly created planning, only
                            // the first terminal's link therefore adds an itinerary, placed at
                            // that terminal's coordinates.
                            novoPlanejamento = false;
                        }

                        // Re-applies the codes to the header and every terminal, and adds the
                        // planning's group as codigo_grupo_linha, which the loop above does not
                        // set.
                        PreencherCodigosLinha(linha, planejamento);
                    }
                }

                return lstPendencia;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        private void PreencherCodigosLinha(LinhaEntity linha, TabelaFisicaLinhasGrupo planejamento)
        {
            // The trace text reads planejamento.codigo_linha.Value, so the planning must already
            // carry a line code when it gets here.
            TabelasVerticais.API.Logger.Start(this, string.Format("PreencherCodigosLinha({0}, {1})", linha.Cabecalho.codigo, planejamento.codigo_linha.Value));
            try
            {
                linha.Cabecalho.codigo_linha_integracao = linha.Cabecalho.codigo_linha = planejamento.codigo_linha;
                // For a planning created in this pass, the group was set by
                // VincularPlanejamentoEntidade. For an indexed planning, it is whatever the index
                // entry holds.
                linha.Cabecalho.codigo_grupo_linha = planejamento.codigo_grupo;

                linha.Terminais.ForEach(x =>
                {
                    x.codigo_linha = x.codigo_linha_integracao = planejamento.codigo_linha;
                    x.codigo_grupo_linha = planejamento.codigo_grupo;
                });
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        private void VincularEnlaceLinha(TabelaFisicaLinhasGrupo planejamento, TabelaFisicaEnlaces enlace, TabelaFisicaLinhasTerminais inicial, TabelaFisicaLinhasTerminais final, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("VincularEnlaceLinha({0}, {1}, {2})", enlace.codigolinha, enlace.codigo, enlace.descricao));
            try
            {
                List<TabelaFisicaEnlaces> lstEnlaces;
                // Registering the enlace in IndiceEnlacesLinhas lets IdentificarEnlace find it for
                // the same pair later in the batch, so it is not created and logged twice.
                if (!m_Indice.IndiceEnlacesLinhas.TryGetValue(planejamento.codigo_linha.Value, out lstEnlaces))
                {
                    lstEnlaces = new List<TabelaFisicaEnlaces>();
                    m_Indice.IndiceEnlacesLinhas[planejamento.codigo_linha.Value] = lstEnlaces;
                }
                lstEnlaces.Add(enlace);

                string descricao = enlace.descricao;
                // For example, with descriptions "Centro" and "Bairro", an itinerary of "0" or
                // empty gives the identificador "Centro > Bairro", while an itinerary "7" gives
                // "7". This matches the rule IdentificarEnlace uses: it ignores identificador in
                // the first case and requires it to equal the itinerary in the second.
                string identificador = (("0".Equals(inicial.identificador_itinerario) || string.IsNullOrEmpty(inicial.identificador_itinerario)) ? descricao : inicial.identificador_itinerario);
                enlace.identificador = identificador;

                // The pending record copies the enlace's distance, which is already in whole
                // metres, and stamps VigenciaDe with the current local time.
                pendencias.Enlaces.Add(new EnlacePendenteEntity
                {
                    CodigoLinha = planejamento.codigo_linha.Value,
                    Descricao = descricao,
                    Identificador = identificador,
                    TerminalFinal = final.codigo_grupo_entidade,
                    TerminalInicial = inicial.codigo_grupo_entidade,
                    DistanciaTotal = Convert.ToInt32(enlace.distanciatotal),
                    VigenciaDe = DateTime.Now
                });
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        /// <summary>
        /// Builds an enlace that is not registered anywhere. VincularEnlaceLinha must follow to
        /// index it, set its identificador and queue it for creation.
        /// </summary>
        private TabelaFisicaEnlaces CriarEnlaceLinha(TabelaFisicaLinhasGrupo planejamento, TabelaFisicaLinhasTerminais inicial, TabelaFisicaLinhasTerminais final)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("CriarEnlaceLinha({0}, {1}, {2}, {3})", planejamento.codigo_linha.Value, inicial.codigo_grupo_entidade, final.codigo_grupo_entidade, inicial.identificador_itinerario));
            try
            {
                TabelaFisicaEnlaces enlace = new TabelaFisicaEnlaces();
                enlace.apagado = "F";
                enlace.codigogrupoentidadefim = final.codigo_grupo_entidade;
                enlace.codigogrupoentidadeini = inicial.codigo_grupo_entidade;
                enlace.codigolinha = planejamento.codigo_linha.Value;
                enlace.vigencia_de = DateTime.Now;
                // For example, terminal descriptions "Centro" and "Bairro" give "Centro > Bairro".
                // This text also becomes the identificador when there is no itinerary.
                enlace.descricao = inicial.descricao_terminal + " > " + final.descricao_terminal;

                // Measured between the two entity groups' cached coordinates and rounded to whole
                // metres.
                enlace.distanciatotal = DistanciaInteiro(inicial.codigo_grupo_entidade, final.codigo_grupo_entidade);

                return enlace;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        /// <summary>
        /// Returns null when the planning's line code has no enlace list, or when no entry matches.
        /// Find returns the first match, so if several enlaces share a pair, the earliest in the
        /// list wins.
        /// </summary>
        private TabelaFisicaEnlaces IdentificarEnlace(TabelaFisicaLinhasGrupo planejamento, TabelaFisicaLinhasTerminais inicial, TabelaFisicaLinhasTerminais final)
        {
            List<TabelaFisicaEnlaces> lstEnlaces;
            if (m_Indice.IndiceEnlacesLinhas.TryGetValue(planejamento.codigo_linha.Value, out lstEnlaces))
            {
                // Matching is directional in both branches: an enlace from group 10 to group 20 is
                // not returned for the pair 20 to 10. An empty or "0" itinerary matches any
                // identificador.
                if (string.IsNullOrEmpty(inicial.identificador_itinerario) || "0".Equals(inicial.identificador_itinerario))
                    return lstEnlaces.Find(x =>
                        x.codigogrupoentidadeini == inicial.codigo_grupo_entidade &&
                        x.codigogrupoentidadefim == final.codigo_grupo_entidade);

                // With a real itinerary, the stored identificador must equal it exactly, so the
                // same pair of terminals can hold one enlace per itinerary.
                return lstEnlaces.Find(x =>
                      x.codigogrupoentidadeini == inicial.codigo_grupo_entidade &&
                      x.codigogrupoentidadefim == final.codigo_grupo_entidade &&
                      inicial.identificador_itinerario.Equals(x.identificador));
            }
            return null;
        }

        private void VincularTerminalPlanejamento(TabelaFisicaLinhasTerminais terminal, TabelaFisicaLinhasGrupo planejamento, bool novoPlanejamento, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("VincularTerminalPlanejamento({0}, {1})", terminal.codigo_grupo_entidade, planejamento.codigo_linha.Value));
            try
            {
                // GetValue falls back to a new list, and the list is then stored back. The first
                // link for a line code therefore creates its list in the index.
                List<TabelaFisicaLinhasEntidades> pontoLinhaLst = m_Indice.IndiceTerminaisLinhas.GetValue(planejamento.codigo_linha.Value, new List<TabelaFisicaLinhasEntidades>());
                m_Indice.IndiceTerminaisLinhas[planejamento.codigo_linha.Value] = pontoLinhaLst;
                // Added with tipo 1. TerminalVinculadoPlanejamento matches on codigogrupoentidade
                // only, so tipo plays no part in the duplicate check.
                pontoLinhaLst.Add(new TabelaFisicaLinhasEntidades
                {
                    apagado = "F",
                    codigogrupoentidade = terminal.codigo_grupo_entidade,
                    codigolinha = planejamento.codigo_linha.Value,
                    tipo = 1,
                });

                pendencias.VinculacoesTerminais.Add(new VinculacaoTerminalPendenteEntity
                {
                    CodigoGrupoTerminal = terminal.codigo_grupo_entidade,
                    CodigoLinha = planejamento.codigo_linha.Value,
                    VigenciaDe = DateTime.Now
                });

                // Only links made for a planning created in this pass add an itinerary, and each
                // itinerary takes a fresh code from the DAO.
                if (novoPlanejamento)
                {
                    TabelaFisicaCoordenadaForma coordenadaForma = CarregarCoordenadaForma(terminal.codigo_grupo_entidade);

                    // Latitude falls back to centro_latitude when latitude is null or 0, and to 0
                    // when centro_latitude is also null. Longitude is handled the same way.
                    pendencias.Itinerarios.Add(new ItinerarioPendenteEntity
                    {
                        Codigo = m_DAO.ProximoCodigoItinerario(),
                        CodigoLinha = planejamento.codigo_linha.Value,
                        Latitude = ((coordenadaForma.latitude.HasValue && coordenadaForma.latitude.Value != 0) ? coordenadaForma.latitude : coordenadaForma.centro_latitude.GetValueOrDefault()).Value,
                        Longitude = ((coordenadaForma.longitude.HasValue && coordenadaForma.longitude.Value != 0) ? coordenadaForma.longitude : coordenadaForma.centro_longitude.GetValueOrDefault()).Value,
                        VigenciaDe = DateTime.Now
                    });
                }
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        /// <summary>
        /// Reads the index first, then the DAO, then falls back to a blank shape whose centre is
        /// (0, 0). The result is cached even when it is the blank, so a group with no stored
        /// coordinates is queried only once and afterwards measures from (0, 0).
        /// </summary>
        private TabelaFisicaCoordenadaForma CarregarCoordenadaForma(int codigoGrupo)
        {
            TabelaFisicaCoordenadaForma coordenadaForma = m_Indice.IndiceCoordenadas.GetValue(codigoGrupo, (TabelaFisicaCoordenadaForma)null);
            if (coordenadaForma == null)
            {
                coordenadaForma = m_DAO.CarregarCoordenadaForma(codigoGrupo);
                if (coordenadaForma == null)
                {
                    coordenadaForma = new TabelaFisicaCoordenadaForma();
                    coordenadaForma.centro_latitude = 0;
                    coordenadaForma.centro_longitude = 0;
                }
            }

            m_Indice.IndiceCoordenadas[codigoGrupo] = coordenadaForma;

            return coordenadaForma;
        }

        private double DegToRad(double degrees)
        {
            // Multiplies by π/180, so 180 degrees gives π and 90 gives π/2.
            return degrees / 180.0 * Math.PI;
        }

        private double Distancia(TabelaFisicaCoordenadaForma inicial, TabelaFisicaCoordenadaForma final)
        {
            double lat1 = DegToRad(Convert.ToDouble((inicial.latitude.HasValue && inicial.latitude.Value != 0) ? inicial.latitude : inicial.centro_latitude) / 1000000),
                   lon1 = DegToRad(Convert.ToDouble((inicial.longitude.HasValue && inicial.longitude.Value != 0) ? inicial.longitude : inicial.centro_longitude) / 1000000),
                   lat2 = DegToRad(Convert.ToDouble((final.latitude.HasValue && final.latitude.Value != 0) ? final.latitude : final.centro_latitude) / 1000000),
                   lon2 = DegToRad(Convert.ToDouble((final.longitude.HasValue && final.longitude.Value != 0) ? final.longitude : final.centro_longitude) / 1000000);

            // This is the spherical law of cosines on a sphere of radius 6371 km, with the result
            // in metres. For two points 0.01 degrees of latitude apart on the same meridian it
            // gives about 1112 m. When both points are equal, rounding can push the cosine
            // argument just above 1, so it is capped at 1 and the distance is 0.
            return Math.Acos(Math.Min(1.0, Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon2 - lon1))) * 6371 * 1000;
        }

        /// <summary>
        /// Same measure as DistanciaInteiro but left unrounded, as a double in metres.
        /// </summary>
        private double Distancia(int grupoInicial, int grupoFinal)
        {
            TabelaFisicaCoordenadaForma inicial = CarregarCoordenadaForma(grupoInicial),
                                 final = CarregarCoordenadaForma(grupoFinal);

            return Distancia(inicial, final);
        }

        /// <summary>
        /// Both coordinate loads go through CarregarCoordenadaForma's cache. New enlaces and
        /// displacement distances share this rounding, so 1112.4 m becomes 1112 and 1112.5 m
        /// becomes 1112 under Math.Round's default banker's rounding.
        /// </summary>
        private int DistanciaInteiro(int grupoInicial, int grupoFinal)
        {
            TabelaFisicaCoordenadaForma inicial = CarregarCoordenadaForma(grupoInicial),
                                 final = CarregarCoordenadaForma(grupoFinal);

            // The distance is rounded to whole metres.
            return (int)Math.Round(Distancia(inicial, final));
        }

        /// <summary>
        /// Returns false when the line code has no link list yet. Otherwise it returns true if any
        /// link for the line has the terminal's entity group, whatever its tipo or apagado value.
        /// </summary>
        private bool TerminalVinculadoPlanejamento(TabelaFisicaLinhasTerminais terminal, TabelaFisicaLinhasGrupo planejamento)
        {
            List<TabelaFisicaLinhasEntidades> lstPontos;
            return m_Indice.IndiceTerminaisLinhas.TryGetValue(planejamento.codigo_linha.Value, out lstPontos) &&
                   lstPontos.Find(x => x.codigogrupoentidade == terminal.codigo_grupo_entidade) != null;
        }

        private void VincularPlanejamentoEntidade(TabelaFisicaLinhasGrupo planejamento, RepositorioEntity entidadeLinha, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("VincularPlanejamentoEntidade({0}, {1})", planejamento.codigo_linha.Value, entidadeLinha.CodigoGrupo));
            try
            {
                // The group must be set before indexing, because the index key is this group and
                // IdentificarPlanejamento later looks up by the entity's CodigoGrupo. Both must be
                // the same value.
                planejamento.codigo_grupo = entidadeLinha.CodigoGrupo;
                m_Indice.IndiceLinhasGrupo[planejamento.codigo_grupo.Value] = planejamento;
                // The pending entry ties the physical line code to the entity group, so the link
                // can be created along with the new line.
                pendencias.VinculacoesLinhas.Add(new VinculacaoLinhaPendenteEntity
                {
                    CodigoGrupo = entidadeLinha.CodigoGrupo,
                    CodigoLinha = planejamento.codigo_linha.Value
                });

            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        private TabelaFisicaLinhasGrupo CriarPlanejamentoLinha(LinhaEntity linha, RepositorioEntity entidadeLinha, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("CriarPlanejamentoLinha({0}, {1})", entidadeLinha.Indice, linha.Cabecalho.descricao_linha));
            try
            {
                string identificador = Configuracao.ImportacaoController.PadraoIdentificadorLinha,
                       descricao = Configuracao.ImportacaoController.PadraoDescricaoLinha;
                // MultiLinha lines use their own identifier and description templates. In the
                // terminal path, their placeholders are filled with the current terminal's values
                // written by PopularLinhaOrigem.
                if (linha.MultiLinha)
                {
                    identificador = Configuracao.ImportacaoController.PadraoIdentificadorMultiLinha;
                    descricao = Configuracao.ImportacaoController.PadraoDescricaoMultiLinha;
                }
                // Every key of ValoresNome is tried as a {KEY} placeholder. For example, the
                // template "L{TERMINAL_IDENTIFICADOR_LINHA}" with value "305" gives "L305".
                // Placeholders with no matching key stay as literal text.
                foreach (var valor in linha.Registro.ValoresNome)
                {
                    identificador = identificador.Replace("{" + valor.Key + "}", valor.Value);
                    descricao = descricao.Replace("{" + valor.Key + "}", valor.Value);
                }
                TabelasVerticais.API.Logger.Log(string.Format("Identificador: {0}, Descrição: {1}", identificador, descricao));
                // Each new planning takes a fresh physical line code, which becomes both the
                // pending line's Codigo and the planning's codigo_linha.
                int codigoLinha = m_DAO.ProximoCodigoLinhaFisica();
                pendencias.Linhas.Add(new LinhaPendenteEntity
                {
                    Ativo = true,
                    Codigo = codigoLinha,
                    Descricao = descricao,
                    Identificador = identificador,
                    TipoComboio = 1,
                    VigenciaDe = DateTime.Now
                });

                // codigo is set to -1, and the planning is not put in any index here. The caller
                // registers it through VincularPlanejamentoEntidade.
                TabelaFisicaLinhasGrupo planejamento = new TabelaFisicaLinhasGrupo();
                planejamento.apagado = "F";
                planejamento.codigo = -1;
                planejamento.codigo_linha = codigoLinha;
                planejamento.descricao = descricao;
                return planejamento;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        private TabelaFisicaLinhasGrupo IdentificarPlanejamento(RepositorioEntity entidadeLinha)
        {
            // Returns null when no planning is indexed for the entity's group. Callers then create
            // one.
            return m_Indice.IndiceLinhasGrupo.GetValue(entidadeLinha.CodigoGrupo, (TabelaFisicaLinhasGrupo)null);
        }

        private RepositorioEntity IdentificarEntidade(LinhaEntity linha, PlanejamentoPendenteEntity pendencias)
        {
            RepositorioEntity entLinha = null;
            RepositorioEntity entTabela = null;
            RepositorioEntity entJornada = null;

            // Each level is looked up in IndiceLinhasRepositorio by its key and created only when
            // missing. The creators register the entity under the Indice they build, except for
            // mirror copies.
            entLinha = m_Indice.IndiceLinhasRepositorio.GetValue(linha.ChaveLinha, (RepositorioEntity)null) 
                        ?? CriarEntidadeLinhaObj(linha, pendencias);

            if (entLinha == null)
                TabelasVerticais.API.Logger.Debug("entLinha == null");

            if(linha == null)
                TabelasVerticais.API.Logger.Debug("linha == null");

            if (!linha.MultiLinha)
            {
                // The line entity found or created above becomes the table entity's parent, both
                // in its Indice prefix and in its parent value.
                entTabela = m_Indice.IndiceLinhasRepositorio.GetValue(linha.ChaveTabela, (RepositorioEntity)null) 
                            ?? CriarEntidadeTabela(linha, entLinha, pendencias);
            }
            else
            {
                if (linha.MultiLinha)
                {
                    entJornada = m_Indice.IndiceLinhasRepositorio.GetValue(linha.ChaveJornada, (RepositorioEntity)null)
                                 ?? CriarEntidadeJornada(linha, entTabela, pendencias);
                }
            }
            // Returns the most specific entity found: the jornada, else the table, else the line.
            return entJornada ?? entTabela ?? entLinha;
        }

        private RepositorioEntity IdentificarEntidade_original(LinhaEntity linha, PlanejamentoPendenteEntity pendencias)
        {
            RepositorioEntity entLinha = null;
            RepositorioEntity entTabela = null;
            RepositorioEntity entJornada = null;

            entLinha = m_Indice.IndiceLinhasRepositorio.GetValue(linha.ChaveLinha, (RepositorioEntity)null)
                        ?? CriarEntidadeLinhaObj(linha, pendencias);

            // The table level is added when NivelPlanejamento is Tabela or higher, relying on the
            // enum's numeric order.
            if (Configuracao.ImportacaoController.NivelPlanejamento >= NivelPlanejamento.Tabela)
                entTabela = m_Indice.IndiceLinhasRepositorio.GetValue(linha.ChaveTabela, (RepositorioEntity)null)
                            ?? CriarEntidadeTabela(linha, entLinha, pendencias);

            // The jornada level is added when NivelPlanejamento is Jornada or higher. Its parent
            // is whatever entTabela holds at this point.
            if (Configuracao.ImportacaoController.NivelPlanejamento >= NivelPlanejamento.Jornada)
                entJornada = m_Indice.IndiceLinhasRepositorio.GetValue(linha.ChaveJornada, (RepositorioEntity)null)
                             ?? CriarEntidadeJornada(linha, entTabela, pendencias);

            // Returns the deepest level that was resolved, so the planning is keyed by that
            // level's group.
            return entJornada ?? entTabela ?? entLinha;
        }

        private RepositorioEntity CriarEntidadeJornada(LinhaEntity linha, RepositorioEntity entTabela, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("CriarEntidadeJornada({0}, {1})", entTabela.Indice, linha.IdentificadorJornada));
            try
            {
                RepositorioEntity entidadeJornada = new RepositorioEntity();

                //Tabela Jornadas
                entidadeJornada.CodigoTabela = Configuracao.TabelasVerticais.Jornadas.Tabela;
                // The key value takes a fresh repository code, and that code becomes the entity's
                // CodigoGrupo. Each new entity therefore gets its own group.
                entidadeJornada.Chave = CriarValor(Configuracao.TabelasVerticais.Jornadas.CampoCodigo, null, linha.IdentificadorJornada);
                entidadeJornada.CodigoGrupo = entidadeJornada.Chave.Codigo;
                // The parent value points at the table entity's group and carries the table
                // identifier as its value.
                entidadeJornada.Valores.Add(CriarValor(Configuracao.TabelasVerticais.Jornadas.CampoCodigoTabela, entTabela.CodigoGrupo, linha.IdentificadorTabela));
                // Builds on the table's Indice. For example, table Indice "305$A" and jornada "2"
                // give "305$A$2".
                entidadeJornada.Indice = entTabela.Indice + "$" + linha.IdentificadorJornada;
                m_Indice.IndiceLinhasRepositorio[entidadeJornada.Indice] = entidadeJornada;
                pendencias.Entidades.Add(entidadeJornada);

                // When the planning company differs from the current company and the mirror field
                // is configured, a second copy is queued for the other set of vertical tables.
                // That copy gets its own codes and shares the Indice string, but it is not put in
                // the index, so lookups return the first copy.
                if (Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0 &&
                    Configuracao.CodigoEmpresa_Planejamento != Configuracao.CodigoEmpresa)
                {
                    RepositorioEntity entidadeJornadaEmpresaFilha = new RepositorioEntity();

                    //Tabela Jornadas
                    entidadeJornadaEmpresaFilha.CodigoTabela = Configuracao.CodigoTabelaVerticalCadastroJornadas;
                    entidadeJornadaEmpresaFilha.Chave = CriarValor(Configuracao.CodigoTabelaVerticalCadastroJornadasCampoCodigo, null, linha.IdentificadorJornada);
                    entidadeJornadaEmpresaFilha.CodigoGrupo = entidadeJornadaEmpresaFilha.Chave.Codigo;
                    entidadeJornadaEmpresaFilha.Valores.Add(CriarValor(Configuracao.CodigoTabelaVerticalCadastroJornadasCampoCodigoTabela, entTabela.CodigoGrupo, linha.IdentificadorTabela));
                    entidadeJornadaEmpresaFilha.Indice = entTabela.Indice + "$" + linha.IdentificadorJornada;
                    pendencias.Entidades.Add(entidadeJornadaEmpresaFilha);
                }

                return entidadeJornada;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        private RepositorioEntity CriarEntidadeTabela(LinhaEntity linha, RepositorioEntity entLinha, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Debug("entLinha.Indice = " + entLinha.Indice);
            TabelasVerticais.API.Logger.Debug("linha.IdentificadorTabela = " + linha.IdentificadorTabela);
            TabelasVerticais.API.Logger.Start(this, string.Format("CriarEntidadeTabela({0}, {1})", entLinha.Indice, linha.IdentificadorTabela));
            try
            {
                RepositorioEntity entidadeTabela = new RepositorioEntity();

                //Tabela de Linhas
                entidadeTabela.CodigoTabela = Configuracao.TabelasVerticais.Tabelas.Tabela;
                // The table identifier becomes the key value, with a fresh repository code that
                // becomes the group.
                entidadeTabela.Chave = CriarValor(Configuracao.TabelasVerticais.Tabelas.CampoCodigo, null, linha.IdentificadorTabela);
                entidadeTabela.CodigoGrupo = entidadeTabela.Chave.Codigo;
                // The parent value links to the line entity's group and carries the line
                // identifier.
                entidadeTabela.Valores.Add(CriarValor(Configuracao.TabelasVerticais.Tabelas.CampoCodigoLinha, entLinha.CodigoGrupo, linha.IdentificadorLinha));
                // For example, line Indice "305" and table "A" give "305$A", the prefix that
                // jornada entities extend.
                entidadeTabela.Indice = entLinha.Indice + "$" + linha.IdentificadorTabela;
                m_Indice.IndiceLinhasRepositorio[entidadeTabela.Indice] = entidadeTabela;
                pendencias.Entidades.Add(entidadeTabela);

                // Same mirror rule as for jornadas: the copy is queued for the other company's
                // tables with its own codes and is kept out of the index.
                if (Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0 &&
                    Configuracao.CodigoEmpresa_Planejamento != Configuracao.CodigoEmpresa)
                {
                    RepositorioEntity entidadeTabelaEmpresaFilha = new RepositorioEntity();

                    //Tabela de Linhas
                    entidadeTabelaEmpresaFilha.CodigoTabela = Configuracao.CodigoTabelaVerticalTabela;
                    entidadeTabelaEmpresaFilha.Chave = CriarValor(Configuracao.CodigoTabelaVerticalTabelaCampoCodigo, null, linha.IdentificadorTabela);
                    entidadeTabelaEmpresaFilha.CodigoGrupo = entidadeTabelaEmpresaFilha.Chave.Codigo;
                    entidadeTabelaEmpresaFilha.Valores.Add(CriarValor(Configuracao.CodigoTabelaVerticalTabelaCampoCodigoLinha, entLinha.CodigoGrupo, linha.IdentificadorLinha));
                    entidadeTabelaEmpresaFilha.Indice = entLinha.Indice + "$" + linha.IdentificadorTabela;
                    pendencias.Entidades.Add(entidadeTabelaEmpresaFilha);
                }

                return entidadeTabela;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        /// <summary>
        /// Builds the line-level entity from the line's own identifier and header description,
        /// whereas the terminal path uses each terminal's identificador_linha and descricao_linha.
        /// </summary>
        private RepositorioEntity CriarEntidadeLinhaObj(LinhaEntity linha, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("CriarEntidadeLinhaObj({0})", linha.IdentificadorLinha));
            try
            {
                RepositorioEntity rep = CriarEntidadeLinha(linha.IdentificadorLinha, linha.Cabecalho.descricao_linha, pendencias);
                TabelasVerticais.API.Logger.Debug("rep.Indice = " + rep.Indice);

                if (rep == null)
                    TabelasVerticais.API.Logger.Debug("rep == null");

                return rep;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        private RepositorioEntity CriarEntidadeLinha(string identificador, string descricao, PlanejamentoPendenteEntity pendencias)
        {
            TabelasVerticais.API.Logger.Start(this, string.Format("CriarEntidadeLinha({0}, {1})", identificador, descricao));
            try
            {
                RepositorioEntity entidadeLinha = new RepositorioEntity();

                TabelasVerticais.API.Logger.Debug("Configuracao.TabelasVerticais.Linhas.Tabela = " + Configuracao.TabelasVerticais.Linhas.Tabela.ToString());
                entidadeLinha.CodigoTabela = Configuracao.TabelasVerticais.Linhas.Tabela;

                TabelasVerticais.API.Logger.Debug("Configuracao.TabelasVerticais.Linhas.CampoCodigo = " + Configuracao.TabelasVerticais.Linhas.CampoCodigo.ToString());
                // The line identifier becomes the key value. The key's fresh repository code
                // becomes the entity's group, and plannings and terminals later refer to that
                // group.
                entidadeLinha.Chave = CriarValor(Configuracao.TabelasVerticais.Linhas.CampoCodigo, null, identificador);

                TabelasVerticais.API.Logger.Debug("rep.Chave.Codigo = " + entidadeLinha.Chave.Codigo.ToString());
                entidadeLinha.CodigoGrupo = entidadeLinha.Chave.Codigo;

                TabelasVerticais.API.Logger.Debug("Configuracao.TabelasVerticais.Linhas.CampoDescricao = " + Configuracao.TabelasVerticais.Linhas.CampoDescricao.ToString());
                entidadeLinha.Valores.Add(CriarValor(Configuracao.TabelasVerticais.Linhas.CampoDescricao, null, descricao));
                TabelasVerticais.API.Logger.Debug("identificador = " + identificador);
                // The Indice is the bare identifier with no parent prefix. Table and jornada
                // entities append "$" and their own identifier to it.
                entidadeLinha.Indice = identificador;
                // Registered at once, so a later terminal or line with the same identifier finds
                // this entity instead of creating another one.
                m_Indice.IndiceLinhasRepositorio[entidadeLinha.Indice] = entidadeLinha;
                pendencias.Entidades.Add(entidadeLinha);
                TabelasVerticais.API.Logger.Debug("rep.Indice = " + entidadeLinha.Indice);


                // Criar linha no espelho de TV caso a configuração exista
                if (Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0 &&
                    Configuracao.CodigoEmpresa_Planejamento != Configuracao.CodigoEmpresa)
                {
                    TabelasVerticais.API.Logger.Debug("Configuracao da entidade linha na empresa filha = " + Configuracao.CodigoEmpresa.ToString());
                    RepositorioEntity entidadeLinhaEmpresaFilha = new RepositorioEntity();

                    TabelasVerticais.API.Logger.Debug("Configuracao.TabelasVerticais.Linhas.Tabela = " + Configuracao.CodigoTabelaVerticalLinhas.ToString());
                    entidadeLinhaEmpresaFilha.CodigoTabela = Configuracao.CodigoTabelaVerticalLinhas;

                    TabelasVerticais.API.Logger.Debug("Configuracao.TabelasVerticais.Linhas.CampoCodigo = " + Configuracao.CodigoTabelaVerticalLinhasCodigo.ToString());
                    // The mirror copy uses the other company's line table and fields, takes new
                    // codes through CriarValor, and is queued without being indexed.
                    entidadeLinhaEmpresaFilha.Chave = CriarValor(Configuracao.CodigoTabelaVerticalLinhasCodigo, null, identificador);

                    TabelasVerticais.API.Logger.Debug("rep.Chave.Codigo = " + entidadeLinhaEmpresaFilha.Chave.Codigo.ToString());
                    entidadeLinhaEmpresaFilha.CodigoGrupo = entidadeLinhaEmpresaFilha.Chave.Codigo;

                    TabelasVerticais.API.Logger.Debug("Configuracao.TabelasVerticais.Linhas.CampoDescricao = " + Configuracao.CodigoTabelaVerticalLinhasDescricao.ToString());
                    entidadeLinhaEmpresaFilha.Valores.Add(CriarValor(Configuracao.CodigoTabelaVerticalLinhasDescricao, null, descricao));
                    TabelasVerticais.API.Logger.Debug("identificador = " + identificador);
                    entidadeLinhaEmpresaFilha.Indice = identificador;
                    TabelasVerticais.API.Logger.Debug("rep.Indice = " + entidadeLinhaEmpresaFilha.Indice);
                    pendencias.Entidades.Add(entidadeLinhaEmpresaFilha);
                }

                return entidadeLinha;
            }
            finally
            {
                TabelasVerticais.API.Logger.End();
            }
        }

        /// <summary>
        /// Each call consumes one repository code from the DAO. An entity with a key and one value
        /// uses two codes, and a mirrored entity uses two more. codigoPai is null for keys and
        /// holds the parent group for parent links.
        /// </summary>
        private RepositorioValorEntity CriarValor(int codigoCampo, int? codigoPai, object valor)
        {
            RepositorioValorEntity valorEntity = new RepositorioValorEntity();
            valorEntity.Codigo = this.m_DAO.ProximoCodigoRepositorio();
            valorEntity.CodigoCampo = codigoCampo;
            valorEntity.CodigoPai = codigoPai;
            valorEntity.Valor = valor;
            return valorEntity;
        }
    }
}
