/*
 * Imports one batch of planning data into the database through a single DAO wrapper and
 * transaction. ProcessarLote builds an index from the batch and turns it into line entities and a
 * pending planning. It then links operations and writes planning lines, repository entities,
 * bindings, enlaces with GPS itineraries, the execution lines and the projects. Last, it queues
 * vehicle-exchange batches for reprocessing. The same DAO object is handed to every step, and
 * AplicarTransacao is called after groups of inserts, so work is applied in stages rather than
 * once at the end. Most steps are wrapped in Logger.Start and a Logger.End inside finally, so the
 * log scopes stay balanced when a step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using PluginImportacaoPeldavik.Config;
using PluginImportacaoPeldavik.Entity;
using PluginImportacaoPeldavik.Model;
using PluginImportacaoPeldavik.Controller.Lote;
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Controller
{
    /// <summary>
    /// Declares no fields; each method works only on its arguments, the static Configuracao values
    /// and the DAO it receives, so nothing carries over between calls.
    /// </summary>
    class PlanejadoController
    {
        /// <summary>
        /// Runs the import stages in a fixed order. When a stage throws, the exception is logged
        /// and the method returns false with the error in mensagem.
        /// </summary>
        public bool ProcessarLote(LoteEntity lote, out String mensagem, String json)
        {
            Logger.Start(this, "ProcessarLote");
            mensagem = null;

            try
            {
                // The wrapper is disposed when the block ends, whether the stages finish or one of
                // them throws.
                using (var daoLote = DAWrapperPluginImpPeldavik.Instancia)
                {
                    // One transaction is opened here for the whole batch. Later stages call
                    // AplicarTransacao several times, and InserirLinhas cancels and reopens it per
                    // failed line, so this is the starting point rather than the only unit of
                    // work.
                    daoLote.IniciarTransacao();

                    var emp = daoLote.CarregarEmpresa(Configuracao.CodigoEmpresa_Planejamento);
                    // The loaded company object is changed in memory before it is handed to
                    // CriarLinhas and InserirPlanejamento, so both see the configured GMT rather
                    // than the stored one.
                    emp.gmt_default = Configuracao.GMTDefault;

                    // The index comes first because CriarLinhas, CriarPlanejamentoPendente and
                    // AssociarOperacoes all take it as input.
                    var indice = CriarIndice(daoLote, lote);

                    var linhas = CriarLinhas(lote, daoLote, indice, emp);

                    // Needs the built lines, so it must follow CriarLinhas. Its result feeds both
                    // InserirPlanejamento and InserirProjetos.
                    var planejamento = CriarPlanejamentoPendente(lote, daoLote, indice, linhas);

                    // Runs before any execution line is inserted. InserirLinha later skips a line
                    // unless at least one of its terminals has codigo_operacao above zero.
                    AssociarOperacoes(linhas, indice, lote, daoLote);

                    // Planning rows (lines, entities, bindings, enlaces, itineraries) are written
                    // before the execution lines and projects.
                    InserirPlanejamento(planejamento, daoLote, emp, json);

                    InserirLinhas(linhas, daoLote);

                    InserirProjetos(planejamento, daoLote);

                    // Runs last so that it sees every built line. Its own errors are caught inside
                    // it, so a failure there does not make this method return false.
                    PrepararReprocessamento(linhas, daoLote);
                }
            }
            catch (Exception ex)
            {
                // The catch cancels nothing itself. Stages that already passed through
                // AplicarTransacao are not reverted here.
                mensagem = "Erro ao processar lote: " + Logger.ErrorMessage(ex);
                Logger.ErrorInner(ex);
                return false;
            }
            finally
            {
                Logger.End();
            }

            // Also reached when single lines failed inside InserirLinhas, because those errors are
            // logged and swallowed there.
            return true;
        }

        /// <summary>
        /// Writes the four project collections in a fixed order: projects, terminals, lines,
        /// enlaces. AplicarTransacao runs after each group, so a failure in a later group leaves
        /// the earlier groups applied.
        /// </summary>
        private void InserirProjetos(PlanejamentoPendenteEntity planejamento, DAWrapperPluginImpPeldavik dao)
        {
            Logger.Start(this, "InserirProjetos");

            try
            {
                Logger.Debug($"Inserindo {planejamento.Projetos.Count} projetos...");
                // Each item is converted with ConverterParaEntidade and inserted one by one. An
                // exception stops the remaining items and propagates to ProcessarLote.
                planejamento.Projetos.ForEach(projeto => dao.InserirProjeto(projeto.ConverterParaEntidade()));
                dao.AplicarTransacao();

                Logger.Debug($"Inserindo {planejamento.ProjetosTerminais.Count} terminais...");
                planejamento.ProjetosTerminais.ForEach(terminal => dao.InserirProjetoTerminal(terminal.ConverterParaEntidade()));
                dao.AplicarTransacao();

                Logger.Debug($"Inserindo {planejamento.ProjetosLinhas.Count} linhas...");
                planejamento.ProjetosLinhas.ForEach(linha => dao.InserirProjetoLinha(linha.ConverterParaEntidade()));
                dao.AplicarTransacao();

                Logger.Debug($"Inserindo {planejamento.ProjetosEnlaces.Count} enlaces...");
                planejamento.ProjetosEnlaces.ForEach(enlace => dao.InserirProjetoEnlace(enlace.ConverterParaEntidade()));
                dao.AplicarTransacao();
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Does nothing unless Configuracao.ReprocessarTrocas is on. Otherwise it leaves a sorted,
        /// duplicate-free list of batch codes in PluginSharedMemory.Session["LotesReprocessar"] for
        /// other code to pick up.
        /// </summary>
        private void PrepararReprocessamento(List<LinhaEntity> linhas, DAWrapperPluginImpPeldavik dao)
        {
            if (Configuracao.ReprocessarTrocas)
            {
                Logger.Start("Preparando trocas para reprocessar...");

                try
                {
                    var lotes = new List<Int32>();
                    // Collects each distinct execution date once. A line with a null data_execucao
                    // makes .Value throw, and the catch below only logs it.
                    var datas = linhas.Select(x => x.Cabecalho.data_execucao.Value).Distinct().ToList();

                    foreach (var data in datas)
                        lotes.AddRange(dao.CarregarLotes(Configuracao.TrocaVeiculoController.CodigoTabelaTrocas, Configuracao.TrocaVeiculoController.CodigoCampoData, data));

                    // Deduplicates and sorts ascending. For example, per-date results {7, 3} and
                    // {3, 9} end as [3, 7, 9].
                    lotes = lotes.Distinct().ToList();
                    lotes.Sort();

                    Logger.Debug($"Lotes selecionados reprocessar:{Environment.NewLine}{String.Join(", ", lotes)}");
                    // Replaces any list stored earlier under this key in the session.
                    PluginSharedMemory.Session["LotesReprocessar"] = lotes;
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, so the session key may keep an older
                    // value or stay unset.
                    Logger.Error(ex, "Erro ao preparar trocas para reprocessar.");
                }
                finally
                {
                    Logger.End();
                }
            }
        }

        /// <summary>
        /// Builds the index with IndexadorLinhasController over the same DAO. Whatever
        /// PrepararDados returns is passed on unchanged.
        /// </summary>
        private IndiceEntity CriarIndice(IProvedorDAO daoLote, LoteEntity lote)
        {
            Logger.Start(this, "CriarIndice");

            try
            {
                var indexador = new IndexadorLinhasController(daoLote);
                return indexador.PrepararDados(lote);
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Order matters here. Planning lines are inserted first, and the entities then read line
        /// codes from planejamento.Linhas. AplicarTransacao runs once after lines and entities, and
        /// once more after bindings, enlaces and itineraries.
        /// </summary>
        private void InserirPlanejamento(PlanejamentoPendenteEntity planejamento, IProvedorDAO dao, TabelaFisicaEmpresa empresa, String json)
        {
            Logger.Start(this, "InserirPlanejamento");

            try
            {
                // Returns the insert objects in the same order as planejamento.Linhas and passes
                // them to InserirEntidades.
                var listaLinhasPendentes = InserirObjetosPlanejamento(planejamento.Linhas, dao, empresa, planejamento);

                InserirEntidades(planejamento, dao, listaLinhasPendentes);

                dao.AplicarTransacao();

                VincularLinhasEntidades(planejamento.VinculacoesLinhas, dao);

                VincularTerminaisLinhas(planejamento.VinculacoesTerminais, dao);

                InserirEnlaces(planejamento.Enlaces, dao, empresa, json);

                InserirItinerarios(planejamento.Itinerarios, dao, empresa);

                dao.AplicarTransacao();
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// For each pending itinerary, writes a header row and two coordinate rows. Both coordinate
        /// rows use the same latitude and longitude, with sequencia 0 and 1, so every itinerary
        /// gets a two-point path at a single spot.
        /// </summary>
        private void InserirItinerarios(List<ItinerarioPendenteEntity> itinerarios, IProvedorDAO dao, TabelaFisicaEmpresa empresa)
        {
            Logger.Start(this, "InserirItinerarios");
            try
            {
                foreach (var itinerario in itinerarios)
                {
                    // The header's codigo comes from the pending itinerary, so the coordinate rows
                    // below can refer to it without reading anything back from the DAO.
                    dao.InserirItinerario(new TabelaFisicaLinhasItinerarios
                    {
                        apagado = "F",
                        codigo = itinerario.Codigo,
                        codigolinha = itinerario.CodigoLinha,
                        vigencia_de = itinerario.VigenciaDe
                    });

                    dao.InserirCoordenadaItinerario(new TabelaFisicaLinhasItinerariosCoordenadas
                    {
                        codigoitinerario = itinerario.Codigo,
                        latitude = itinerario.Latitude,
                        longitude = itinerario.Longitude,
                        sequencia = 0
                    });

                    dao.InserirCoordenadaItinerario(new TabelaFisicaLinhasItinerariosCoordenadas
                    {
                        codigoitinerario = itinerario.Codigo,
                        latitude = itinerario.Latitude,
                        longitude = itinerario.Longitude,
                        sequencia = 1
                    });
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Writes one enlace row per pending enlace. When a JSON route plan is supplied and a route
        /// matches the enlace's start and end terminal groups, it also writes that route's points
        /// as enlace itinerary rows. It then writes the enlace again with the distance measured
        /// along those points.
        /// </summary>
        private void InserirEnlaces(List<EnlacePendenteEntity> enlaces, IProvedorDAO dao, TabelaFisicaEmpresa empresa, String json)
        {
            Logger.Start(this, "InserirEnlaces");
            try
            {
                foreach (var enlace in enlaces)
                {
                    // Opens a log scope per enlace, named after its line, description and
                    // terminals. The finally at the end of the loop body closes it.
                    Logger.Start(this, $"InserirEnlace({enlace.CodigoLinha}, {enlace.Descricao}, {enlace.TerminalInicial}, {enlace.TerminalFinal})");

                    try
                    {
                        // Every enlace gets a fresh GUID, starts its validity now with no end
                        // date, and is marked active and not deleted.
                        var insert = new TabelaFisicaEnlaces
                        {
                            apagado = "F",
                            codigogrupoentidadefim = enlace.TerminalFinal,
                            codigogrupoentidadeini = enlace.TerminalInicial,
                            codigolinha = enlace.CodigoLinha,
                            descricao = enlace.Descricao,
                            identificador = enlace.Identificador,
                            distanciatotal = enlace.DistanciaTotal,
                            vigencia_ate = default(DateTime?),
                            identificador_guid = Guid.NewGuid().ToString(),
                            vigencia_de = DateTime.Now,
                            ativo = "T"
                        };

                        // With HerdarPadroesEmpresa on, the company's bus_ defaults for
                        // compression, distance, tolerances and exit terminal overwrite the enlace
                        // fields. With it off, those fields keep whatever the new object starts
                        // with.
                        if (Configuracao.ImportacaoController.HerdarPadroesEmpresa)
                        {
                            insert.compressao_entrada_ativa = empresa.bus_compressao_entlinha_ativa;
                            insert.compressao_entrada_inativa = empresa.bus_compressao_entlinha_inativa;
                            insert.compressao_saida = empresa.bus_compressao_saida;
                            insert.distancia_afastamento = empresa.bus_distancia_afastamento;
                            insert.tolerancia_cheg_adiantada = empresa.bus_tolerancia_cheg_adiantada;
                            insert.tolerancia_cheg_atrasada = empresa.bus_tolerancia_cheg_atrasada;
                            insert.tolerancia_saida_adiantada = empresa.bus_tolerancia_saida_adiantada;
                            insert.tolerancia_saida_atrasada = empresa.bus_tolerancia_saida_atrasada;
                            insert.terminal_saida = empresa.bus_terminal_saida;
                        }

                        dao.InserirEnlace(insert);

                        // The JSON is parsed again for every enlace, because this check sits
                        // inside the loop.
                        if (json != null)
                        {
                            // FromJson yields a collection of route arrays. A null result skips
                            // the itinerary part, leaving the enlace as first inserted.
                            var planejamentos = PlanejamentoRota.FromJson(json);
                            if (planejamentos != null)
                            {
                                List<PlanejamentoRota[]> planejamentosjson = planejamentos.ToList();
                                foreach (var planejamentojson in planejamentosjson)
                                {
                                    // Keeps the itinerary arrays of the routes whose terminal
                                    // groups equal this enlace's initial and final groups, in
                                    // array order.
                                    List<Itinerario[]> planitinerarios = planejamentojson
                                        .Where(x => x.CodigoGrupoTerminalInicial == insert.codigogrupoentidadeini && x.CodigoGrupoTerminalFinal == insert.codigogrupoentidadefim)
                                        .Select(i => i.Itinerarios).ToList();
                                    if (planitinerarios.Count() > 0)
                                    {
                                        int distliquida = 0;
                                        // Only the itinerary of the first matching route is used,
                                        // and only if that route matched. Any later matching
                                        // routes, in this array or the next ones, are ignored.
                                        List<Itinerario> planitinerario = planitinerarios[0].ToList();
                                        List<TabelaFisicaEnlacesItinerarios> itinerarios = new List<TabelaFisicaEnlacesItinerarios>();
                                        // This inner log scope is closed by the Logger.End just
                                        // before the break, not in a finally.
                                        Logger.Start(this, "InserirItinerario: Pontos:" + planitinerario.Count.ToString());
                                        // Walks the points from last to first so that each point's
                                        // distance can add the running total of the points after
                                        // it.
                                        for (int i = planitinerario.Count - 1; i >= 0; i--)
                                        {
                                            TabelaFisicaEnlacesItinerarios nItinerario = new TabelaFisicaEnlacesItinerarios();
                                            nItinerario.sequencia = i;
                                            nItinerario.calcula_tempo = "F";
                                            nItinerario.proximo_terminal_visivel = "F";
                                            // The host sends the coordinates in millionths of a
                                            // degree, as they are stored.
                                            nItinerario.latitude = (int)planitinerario[i].Latitude;
                                            nItinerario.longitude = (int)planitinerario[i].Longitude;
                                            // Reads insert.codigo after the first InserirEnlace
                                            // call, so each point takes whatever value that call
                                            // left in the object.
                                            nItinerario.codigoenlace = insert.codigo;
                                            if (i == planitinerario.Count - 1)
                                            {
                                                // The final point of the route starts the running
                                                // total at zero.
                                                nItinerario.distancia = 0;
                                                distliquida = 0;
                                            }
                                            else
                                            {
                                                // Dividing by 1,000,000 gives degrees, for example
                                                // -23550512 gives -23.550512.
                                                double latitude1 = planitinerario[i + 1].Latitude / 1000000.0;
                                                double longitude1 = planitinerario[i + 1].Longitude / 1000000.0;
                                                double latitude2 = nItinerario.latitude / 1000000.0;
                                                double longitude2 = nItinerario.longitude / 1000000.0;
                                                // Adds the GPS distance from this point to the next
                                                // point to the running total. For three points with
                                                // gaps of 100 and 50 between them, this gives 0 for
                                                // sequencia 2, 50 for sequencia 1 and 150 for
                                                // sequencia 0.
                                                nItinerario.distancia = (Int32)DistanciaGPS.DistanciaPontosGPS(longitude1, latitude1, longitude2, latitude2);
                                                nItinerario.distancia = nItinerario.distancia + distliquida;
                                                distliquida = nItinerario.distancia;
                                            }
                                            itinerarios.Add(nItinerario);
                                        }
                                        // The last item added belongs to sequencia 0 and holds the
                                        // full route length (150 in the example above). This is
                                        // read before the list is reordered.
                                        double Total = itinerarios.Last().distancia;
                                        // Puts the points back in route order (sequencia 0 first)
                                        // before they are inserted.
                                        itinerarios = itinerarios.OrderBy(x => x.sequencia).ToList();
                                        for (int i = 0; i < itinerarios.Count(); i++)
                                        {
                                            // Gives the share of the route still ahead of each
                                            // point. In the example above: 100 for sequencia 0,
                                            // about 33.3 for sequencia 1 and 0 for the last point.
                                            itinerarios[i].distancia_percentual = (float)(itinerarios[i].distancia / Total) * 100;
                                            dao.InserirEnlaceItinerario(itinerarios[i]);
                                        }
                                        // After sorting, the first item is sequencia 0, whose
                                        // cumulative distance is the route length. This value
                                        // replaces the DistanciaTotal taken from the pending
                                        // enlace.
                                        insert.distanciatotal = itinerarios.First().distancia;
                                        Logger.Log($"Distancia Enlace: {insert.distanciatotal}");
                                        // InserirEnlace is called a second time with the same
                                        // object, now holding the measured distance.
                                        dao.InserirEnlace(insert);
                                        Logger.End();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        Logger.End();
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Writes one LinhasEntidades row per pending terminal binding, linking a terminal group to
        /// a line from its validity date, each with tipo 1.
        /// </summary>
        private void VincularTerminaisLinhas(List<VinculacaoTerminalPendenteEntity> vinculacoes, IProvedorDAO dao)
        {
            Logger.Start(this, "VincularTerminaisLinhas");
            try
            {
                foreach (var vinculacao in vinculacoes)
                {
                    var insert = new TabelaFisicaLinhasEntidades
                    {
                        apagado = "F",
                        codigogrupoentidade = vinculacao.CodigoGrupoTerminal,
                        codigolinha = vinculacao.CodigoLinha,
                        tipo = 1,
                        vigencia_de = vinculacao.VigenciaDe
                    };

                    dao.InserirTerminalLinha(insert);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Writes one line-group row per pending binding and logs both codes first, so a failing
        /// insert can be matched to its values in the log.
        /// </summary>
        private void VincularLinhasEntidades(List<VinculacaoLinhaPendenteEntity> vinculacoes, IProvedorDAO dao)
        {
            Logger.Start(this, "VincularLinhasEntidades");
            try
            {
                foreach (var vinculacao in vinculacoes)
                {
                    Logger.Log("vinculacao.CodigoLinha = " + vinculacao.CodigoLinha);
                    Logger.Log("vinculacao.CodigoGrupo = " + vinculacao.CodigoGrupo);

                    var insert = new TabelaFisicaLinhasGrupoInsert
                    {
                        apagado = "F",
                        codigo_grupo = vinculacao.CodigoGrupo,
                        codigo_linha = vinculacao.CodigoLinha
                    };

                    dao.InserirLinhaGrupo(insert);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Builds and inserts one planning line per pending line, under the configured planning
        /// company. Every insert object is also collected and returned in input order.
        /// </summary>
        private List<TabelaFisicaLinhasInsert> InserirObjetosPlanejamento(List<LinhaPendenteEntity> linhas, IProvedorDAO dao, TabelaFisicaEmpresa empresa, PlanejamentoPendenteEntity planejamento)
        {
            Logger.Start(this, "InserirObjetosPlanejamento");
            var listaLinhasPendentes = new List<TabelaFisicaLinhasInsert>();

            try
            {
                foreach (var linha in linhas)
                {
                    // alarme_adiant_primeiro_rt starts as "F" and is only replaced when company
                    // defaults are inherited below. tipocomboio is stored as the text of the
                    // pending value.
                    var insert = new TabelaFisicaLinhasInsert
                    {
                        alarme_adiant_primeiro_rt = "F",
                        apagado = "F",
                        ativo = "T",
                        codigo = linha.Codigo,
                        codigoempresa = Configuracao.CodigoEmpresa_Planejamento,
                        descricao = linha.Descricao,
                        identificador = linha.Identificador,
                        tipocomboio = linha.TipoComboio.ToString(),
                        vigencia_de = linha.VigenciaDe,
                    };

                    // With HerdarPadroesEmpresa on, the company's bus_ timing and alarm defaults
                    // overwrite the line fields.
                    if (Configuracao.ImportacaoController.HerdarPadroesEmpresa)
                    {
                        insert.alarme_adiant_primeiro_rt = empresa.bus_alarme_adiant_primeiro_rt;
                        insert.maximo_adiantado_inicia_fcv = empresa.bus_maximo_adiantado_inicia_fcv;
                        insert.maximo_atrasado_ativa_fcv = empresa.bus_maximo_atrasado_ativa_fcv;
                        insert.tempo_inicia_fcv_segundo_rt = empresa.bus_tempo_inicia_fcv_segundo_rt;
                        insert.tempo_limite_ad = empresa.bus_tempo_limite_ad;
                        insert.tempo_limite_at = empresa.bus_tempo_limite_at;
                        insert.tempo_set_rg_seguinte_hist = empresa.bus_tempo_set_rg_seguinte_hist;
                    }

                    dao.InserirLinhaPlanejamento(insert);
                    listaLinhasPendentes.Add(insert);
                }
                return listaLinhasPendentes;
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Inserts the entities in list order. For each entity except the first, the previous
        /// entity's key is passed along. The first entity gets a new, empty RepositorioValorEntity.
        /// </summary>
        private void InserirEntidades(PlanejamentoPendenteEntity planejamento, IProvedorDAO dao, List<TabelaFisicaLinhasInsert> listaLinhasPendentes)
        {
            Logger.Start(this, "InserirEntidades");

            try
            {

                RepositorioValorEntity entidadeAnterior = new RepositorioValorEntity();
                for (int i = 0; i < planejamento.Entidades.Count; i++)
                {
                    if (i > 0)
                    {
                        entidadeAnterior = planejamento.Entidades[i - 1].Chave;
                        InserirEntidade(planejamento, entidadeAnterior, planejamento.Entidades[i], dao, listaLinhasPendentes);
                    }
                    else
                    {
                        InserirEntidade(planejamento, entidadeAnterior, planejamento.Entidades[i], dao, listaLinhasPendentes);
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Converts one repository entity into field records and inserts each one. The special
        /// handling only applies when CodigoTabelaVerticalCadastroJornadaCampoDescricao is above
        /// zero and the record belongs to the configured vertical table. The line-code field gets a
        /// parent key. The code field also creates a journey, its repository link, its line-table
        /// row, its enlace rows and its routes-control entry.
        /// </summary>
        private void InserirEntidade(PlanejamentoPendenteEntity planejamento, RepositorioValorEntity entidadeAnterior, RepositorioEntity entidade, IProvedorDAO dao, List<TabelaFisicaLinhasInsert> listaLinhasPendentes)
        {
            Logger.Start(this, $"InserirEntidade({entidade.CodigoTabela}, {entidade.CodigoGrupo})");

            try
            {
                // Each record is handled on its own. The branch taken depends only on its
                // codigo_tabela and codigo_campo.
                var inserts = entidade.ConverterParaRegistros();

                foreach (var insert in inserts)
                {
                    if ((Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0) &&
                        Configuracao.CodigoTabelaVerticalTabela == insert.codigo_tabela &&
                        Configuracao.CodigoTabelaVerticalTabelaCampoCodigoLinha == insert.codigo_campo)
                    {
                        // The text of Indice before the first '$' names the parent. For "101$A"
                        // that is "101". The record's parent key becomes the Codigo of the first
                        // entity whose key value equals it, or the default if none does. An Indice
                        // with no '$' makes Substring throw ArgumentOutOfRangeException.
                        insert.codigo_pk_pai = planejamento.Entidades.Where(x => x.Chave.Valor.Equals(entidade.Indice.Substring(0, entidade.Indice.IndexOf('$')))).Select(J => J.Chave.Codigo).FirstOrDefault();
                        dao.InserirRegistro(insert);
                    }
                    else if ((Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao > 0) &&
                        Configuracao.CodigoTabelaVerticalTabela == insert.codigo_tabela && Configuracao.CodigoTabelaVerticalTabelaCampoCodigo == insert.codigo_campo)
                    {
                        dao.InserirRegistro(insert);
                        // Finds the journey identifier of the first project whose line identifier
                        // matches the Indice prefix and whose table identifier equals this
                        // record's value.
                        var descricaoJornada = planejamento.Projetos.Where(x => x.IdentificadorLinha.Equals(entidade.Indice.Substring(0, entidade.Indice.IndexOf('$'))) && x.IdentificadorTabela.Equals(insert.valor_string))
                            .Select(x => x.IdentificadorJornada).FirstOrDefault();

                        //Inserir na tabela Jornadas
                        var TableJornada = new TabelaVerticalRegistrosTabela()
                        {
                            codigo_tabela = Configuracao.CodigoTabelaVerticalCadastroJornadas,
                            valor_string = !string.IsNullOrEmpty(descricaoJornada) ? descricaoJornada : "01",
                            codigo_campo = Configuracao.CodigoTabelaVerticalCadastroJornadasCampoCodigo,
                            apagado = "F",
                        };
                        // Takes a new code from the repository sequence. The row is then sent to
                        // InserirTabelaRepositorio twice, the second time with codigo_grupo set to
                        // its own codigo, so the journey group is keyed by this row's code.
                        TableJornada.codigo = dao.ProximoCodigoTabelaRepositorio();
                        dao.InserirTabelaRepositorio(TableJornada);
                        TableJornada.codigo_grupo = TableJornada.codigo;
                        dao.InserirTabelaRepositorio(TableJornada);

                        var TableJornadaDescricao = new TabelaVerticalRegistrosTabela()
                        {
                            codigo_tabela = Configuracao.CodigoTabelaVerticalCadastroJornadas,
                            valor_string = entidade.Indice.Substring(0, entidade.Indice.IndexOf("$")),
                            codigo_campo = Configuracao.CodigoTabelaVerticalCadastroJornadaCampoDescricao,
                            apagado = "F",
                        };
                        TableJornadaDescricao.codigo = dao.ProximoCodigoTabelaRepositorio();
                        dao.InserirTabelaRepositorio(TableJornadaDescricao);
                        // The description row joins the group created above, so its value (the
                        // Indice prefix) belongs to the same journey.
                        TableJornadaDescricao.codigo_grupo = TableJornada.codigo_grupo;
                        dao.InserirTabelaRepositorio(TableJornadaDescricao);

                        //Inserir na tabela Jornadas_Repositorio
                        var TableJornadaRepositorio = new TabelaVerticalRegistrosTabela()
                        {
                            codigo_tabela = Configuracao.CodigoTabelaVerticalCadastroJornadas,
                            valor_string = insert.valor_string,
                            codigo_campo = Configuracao.CodigoTabelaVerticalCadastroJornadasCampoCodigoTabela,
                            apagado = "F",
                            codigo_pk_pai = insert.codigo,
                        };
                        TableJornadaRepositorio.codigo = dao.ProximoCodigoTabelaRepositorio();
                        dao.InserirTabelaRepositorio(TableJornadaRepositorio);
                        TableJornadaRepositorio.codigo_grupo = TableJornada.codigo_grupo;
                        dao.InserirTabelaRepositorio(TableJornadaRepositorio);

                        //Inserir na tabela LinhasTabelasJornadas
                        var LinhasTabelasJornadas = new LinhasTabelasJornadas
                        {
                            Codigo_Grupo = TableJornada.codigo_grupo.GetValueOrDefault(),
                            Codigo_Linha = planejamento.Linhas.Where(x => x.Identificador.Equals(entidade.Indice.Replace("$", " - "))).Select(x => x.Codigo).FirstOrDefault(),
                            Apagado = 'F',
                            Domingo = 'T',
                            Feriados = 'F',
                            Jornada_Dalnolia_Routes = 'T',
                            Segunda = 'T',
                            Terca = 'T',
                            Quarta = 'T',
                            Quinta = 'T',
                            Sexta = 'T',
                            Sabado = 'T',
                            Quantidade_Viagens = 0.2f,
                            Codigo_Veiculo = 0,
                            Codigo_Grupo_Controle = Configuracao.CodigoPadraoGrupoControleRoutes
                        };
                        // This first call comes before the enlace loop. The enlace rows and
                        // AtualizarControleRoutes read LinhasTabelasJornadas.Codigo, which the
                        // initializer does not set, so they depend on what this call leaves in it.
                        dao.InserirLinhaTabelaJornada(LinhasTabelasJornadas);

                        //Associando os Enlaces a tabele de Jornadas
                        float Viagens = 0;
                        if (LinhasTabelasJornadas.Codigo_Linha > 0)
                        {
                            foreach (var enlace in planejamento.Enlaces)
                            {
                                // Every pending enlace of the matched line is attached to the
                                // journey with times "00:00" and a new GUID. Each one adds 0.2 to
                                // the trip count.
                                if (enlace.CodigoLinha == LinhasTabelasJornadas.Codigo_Linha)
                                {
                                    Viagens += 0.2f;
                                    var LinhasJornadasEnlaces = new LinhasJornadasEnlaces
                                    {
                                        Apagado = 'F',
                                        Codigo_Jornada = LinhasTabelasJornadas.Codigo,
                                        Hora_Chegada = "00:00",
                                        Hora_Saida = "00:00",
                                        Id_Guid_Linhas_Enlaces = Guid.NewGuid().ToString(),
                                        Identificador_Linhas_Enlace = enlace.Identificador
                                    };
                                    dao.InserirLinhaJornadaEnlace(LinhasJornadasEnlaces);
                                }
                            }
                        }
                        // The trip count is never below 0.2. With three matching enlaces it
                        // becomes about 0.6. With one or none it stays 0.2, because 0.2 is not
                        // greater than 0.2.
                        LinhasTabelasJornadas.Quantidade_Viagens = Viagens > 0.2f ? Viagens : 0.2f;
                        // Sent again through InserirLinhaTabelaJornada so that the stored row
                        // carries the computed Quantidade_Viagens.
                        dao.InserirLinhaTabelaJornada(LinhasTabelasJornadas);

                        //Inserindo na tabela Jornadas_Controle
                        dao.AtualizarControleRoutes($"{entidade.Indice.Substring(0, entidade.Indice.IndexOf('$'))}", insert.valor_string, TableJornada.valor_string, LinhasTabelasJornadas.Codigo);

                        //AplicarTrancasao
                        dao.AplicarTransacao();
                    }
                    else
                    {
                        dao.InserirRegistro(insert);
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Logs the planned counts first. Then each line is inserted in its own try, so one failing
        /// line does not stop the batch.
        /// </summary>
        private void InserirLinhas(List<LinhaEntity> linhas, IProvedorDAO dao)
        {
            Logger.Start(this, "InserirLinhas");

            try
            {
                ContarLinhas(linhas);

                foreach (var linha in linhas)
                {
                    try
                    {
                        // A failure on one line is logged, its rows are rolled back and the loop
                        // goes on with the next line. Lines already committed stay.
                        InserirLinha(linha, dao);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"Erro ao inserir planejamento:{ex.Message} \r\n {ex.StackTrace} \r\n {ex.InnerException}");
                        // Cancels and reopens the transaction, so the next line starts with a
                        // fresh one. Work applied earlier is not affected.
                        dao.CancelarTransacao();
                        dao.IniciarTransacao();
                    }
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Only sums and logs counts; it writes nothing. A line counts as a vehicle when Veiculo is
        /// set, and lines that InserirLinha later skips are still counted.
        /// </summary>
        private void ContarLinhas(List<LinhaEntity> linhas)
        {
            var qtdLinhas = linhas.Count;
            var qtdTerminais = 0;
            var qtdMotoristas = 0;
            var qtdCobradores = 0;
            var qtdVeiculos = 0;

            foreach (var linha in linhas)
            {
                qtdTerminais += linha.Terminais.Count;
                qtdMotoristas += linha.Motoristas.Count;
                qtdCobradores += linha.Cobradores.Count;

                if (linha.Veiculo != null)
                    qtdVeiculos++;
            }

            Logger.Log($"Inserindo {qtdLinhas} registros em LINHAS_TABELAS...");
            Logger.Log($"Inserindo {qtdTerminais} registros em LINHAS_TERMINAIS...");
            Logger.Log($"Inserindo {qtdMotoristas} registros em LINHAS_MOTORISTA...");
            Logger.Log($"Inserindo {qtdCobradores} registros em LINHAS_COBRADORES...");
            Logger.Log($"Inserindo {qtdVeiculos} registros em LINHAS_TABELAS_VEICULOS...");
        }

        /// <summary>
        /// Writes one execution line: header, terminals, optional vehicle, collectors and drivers,
        /// then applies the transaction. It does this only when at least one terminal has
        /// codigo_operacao above zero. Otherwise it logs and returns without inserting or throwing.
        /// </summary>
        private void InserirLinha(LinhaEntity linha, IProvedorDAO dao)
        {
            Logger.Start(this, $"InserirLinha({linha.Cabecalho.identificador_linha}/{linha.Cabecalho.identificador_tabela}/{linha.Cabecalho.identificador_jornada} - {linha.Cabecalho.data_execucao:dd/MM/yyyy} - {(linha.Veiculo != null ? "Veículo: " + linha.Veiculo.identificador_veiculo : "FCV integrada sem veículo")} - IdentificadorIntegracao {linha.Cabecalho.identificador_integra_cliente} - PK {linha.Cabecalho.codigo}) - Operacao {linha.Cabecalho.codigo_operacao.GetValueOrDefault()}");

            try
            {
                if (linha.Terminais.Where(x => x.codigo_operacao > 0).Count() > 0)
                {
                    Logger.Debug("Inserindo o cabeçalho.");
                    // The header goes first, and its child rows follow in the order terminals,
                    // vehicle, collectors, drivers.
                    dao.InserirLinha(linha.Cabecalho);
                    Logger.Debug("Inserindo os " + linha.Terminais.Count + " terminais.");
                    linha.Terminais.ForEach(x => dao.InserirTerminal(x));

                    // The vehicle row is written only when both Veiculo and VeiculoSistema are
                    // set. Otherwise the line is stored without a vehicle.
                    if (linha.Veiculo != null && linha.VeiculoSistema != null)
                    {
                        Logger.Debug("Inserindo o veículo.");
                        dao.InserirVeiculo(linha.Veiculo);
                    }
                    else
                    {
                        Logger.Debug("Inserindo sem veículo.");
                    }

                    Logger.Debug("Inserindo os " + linha.Cobradores.Count + " cobradores.");
                    linha.Cobradores.ForEach(x => dao.InserirCobrador(x));
                    Logger.Debug("Inserindo os " + linha.Motoristas.Count + " motoristas.");
                    linha.Motoristas.ForEach(x => dao.InserirMotorista(x));
                    // Each successful line is applied on its own. An exception before this point
                    // leaves the line for InserirLinhas to cancel.
                    dao.AplicarTransacao();
                }
                else
                {
                    Logger.Debug("Erro Linha sem operação vinculada, favor Verificar " + linha.Cabecalho.identificador_linha);
                }
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Delegates to VinculacaoController, which gets the batch, the index and the DAO and works
        /// on the list of built lines.
        /// </summary>
        private void AssociarOperacoes(List<LinhaEntity> linhas, IndiceEntity indice, LoteEntity lote, DAWrapperPluginImpPeldavik dao)
        {
            Logger.Start(this, "AssociarOperacoes");

            try
            {
                var controller = new VinculacaoController(lote, indice, dao);
                controller.VincularOperacoes(linhas);
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Works in two steps. PlanejamentoController links planning data to the lines, and
        /// ProjetoController validates that result into the pending planning the other stages
        /// write.
        /// </summary>
        private PlanejamentoPendenteEntity CriarPlanejamentoPendente(LoteEntity lote, IProvedorDAO daoLote, IndiceEntity indice, List<LinhaEntity> linhas)
        {
            Logger.Start(this, "CriarPlanejamentoPendente");

            try
            {
                var planejavel = new PlanejamentoController(daoLote, indice, lote).VincularPlanejamentos(linhas);
                return new ProjetoController(daoLote, indice).ValidarProjetos(linhas, planejavel);
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Creates the line entities through LinhaController with the company object whose
        /// gmt_default ProcessarLote has already overwritten.
        /// </summary>
        private List<LinhaEntity> CriarLinhas(LoteEntity lote, IProvedorDAO daoLote, IndiceEntity indice, TabelaFisicaEmpresa emp)
        {
            Logger.Start(this, "CriarLinhas");

            try
            {
                var controller = new LinhaController(daoLote, indice, emp);
                return controller.CriarLinhas(lote);
            }
            finally
            {
                Logger.End();
            }
        }

        /// <summary>
        /// Builds a repository value whose Codigo comes from the DAO's repository sequence, so each
        /// call consumes one code even when the value is never inserted.
        /// </summary>
        private RepositorioValorEntity CriarValor(Int32 codigoCampo, Int32? codigoPai, Object valor, IProvedorDAO dao)
        {
            var valorEntity = new RepositorioValorEntity();
            valorEntity.Codigo = dao.ProximoCodigoRepositorio();
            valorEntity.CodigoCampo = codigoCampo;
            valorEntity.CodigoPai = codigoPai;
            valorEntity.Valor = valor;
            return valorEntity;
        }
    }
}
