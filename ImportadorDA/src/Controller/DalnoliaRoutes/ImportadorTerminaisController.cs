/*
 * Registers the terminals listed in a batch's LINHASTERMINAISIMP table through the DAO. It then
 * writes the resulting group codes onto the start and end of every matching link in the batch's
 * lines. A terminal that the repository search finds, or that an earlier record of the same batch
 * already registered, is not inserted again; its group is only copied onto links. A new terminal
 * gets a code entry and a description entry sharing one group, plus one shape and one
 * shape-repository link per entry in its Formas. The constructor runs the import and turns a
 * failure into an InvalidOperationException.
 */
using ImportadorDA.Config;
using ImportadorDA.Contract;
using ImportadorDA.Model;
using ImportadorDA.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace ImportadorDA.Controller.DalnoliaRoutes
{
    class ImportadorTerminaisController
    {
        public ImportadorTerminaisController(IProvedorDAO DAO, LoteExportacao lote)
        {
            // No terminal table means nothing to insert; the constructor does nothing. A record
            // that fails stops the batch's import.
            var indexTerminaisIMP = lote.Tabelas.FindIndex(x => x.Descricao == "LINHASTERMINAISIMP");

            if (indexTerminaisIMP != -1 && !InserirRegistros(DAO, lote))
                throw new InvalidOperationException("Falha ao cadastrar os terminais do lote.");
        }

        /// <summary>
        /// Walks the records in order and returns false at the first exception, after logging it.
        /// Records handled before that point have already been passed to the DAO. A record whose
        /// Formas is null updates no links and inserts nothing.
        /// </summary>
        private bool InserirRegistros(IProvedorDAO DAO, LoteExportacao lote)
        {
            Logger.Start(this, "InserirRegistrosTerminais");

            bool retorno = true;

            // FirstOrDefault is enough here because the constructor only calls this when the table
            // exists.
            var TabelaTerminaisIMP = lote.Tabelas.Where(x => x.Descricao == "LINHASTERMINAISIMP").FirstOrDefault();

            var listaRegistros = TabelaTerminaisIMP.Registros.ToList();
            var listaCampos = TabelaTerminaisIMP.Campos.ToList();

            List<string> terminaisProcessados = new List<string>();

            Logger.Log("Processando LINHASTABELAIMP Routes");

            // Maps terminal code to group code for this call. A code repeated later in the batch
            // then takes the existing-terminal branch, even if the repository search does not
            // return it.
            Dictionary<string, int> listaCodigoGrupoTerminal = new Dictionary<string, int>();

            // Without a CODIGOTERMINAL column, every record is skipped; without a DESCRICAO
            // column, the default description is used.
            var indexOfValuesCodigoTerminais = TabelaTerminaisIMP.Campos.FindIndex(x => x.Equals("CODIGOTERMINAL"));
            var indexOfValuesDescricaoTerminal = TabelaTerminaisIMP.Campos.FindIndex(x => x.Equals("DESCRICAO"));
            int novoCodigo;

            try
            {
                foreach (var registro in listaRegistros)
                {
                    // Reset for each record; the new code entry is given this Codigo before its
                    // first insert.
                    novoCodigo = 0;

                    if (indexOfValuesCodigoTerminais != -1)
                    {
                        var codigoTerminal = registro.Valores[indexOfValuesCodigoTerminais].Valor;

                        // A null result means the repository search found no such terminal.
                        var tabelaRepositorio = DAO.BuscarTerminais(Configuracao.CodigoTabelaTerminais, Configuracao.CampoCodigoTerminais, codigoTerminal);

                        if (tabelaRepositorio != null || listaCodigoGrupoTerminal.ContainsKey(codigoTerminal))
                        {
                            // The key is absent only when the repository returned an entity, so
                            // tabelaRepositorio is not null on this line.
                            if (!listaCodigoGrupoTerminal.ContainsKey(codigoTerminal))
                                listaCodigoGrupoTerminal.Add(codigoTerminal, tabelaRepositorio.Codigo_Grupo.Value);

                            Logger.Log("Terminal " + codigoTerminal + " já foi cadastrado");

                            // Existing terminals only update links; no entries or shapes are
                            // inserted for them.
                            if (registro.Formas != null)
                            {
                                // The group comes from the repository entity when there is one,
                                // otherwise from the dictionary entry made by an earlier record.
                                var grupo = 0;
                                if (tabelaRepositorio == null)
                                {
                                    grupo = listaCodigoGrupoTerminal.Where(x => x.Key == codigoTerminal).Select(x => x.Value).FirstOrDefault();
                                }

                                // This entity only carries the code and group for the link
                                // matching below and is never inserted.
                                var terminalRepositorio = CriarNovaTabelaRepositorio(codigoTerminal,
                                                                                       tabelaRepositorio == null ? grupo : tabelaRepositorio.Codigo_Grupo.Value,
                                                                                       Configuracao.CodigoTabelaTerminais,
                                                                                       Configuracao.CampoCodigoTerminais);
                                // Every link of every line is checked against the terminal code on
                                // both ends, so one terminal can set groups on many links.
                                foreach (var linha in lote.Linhas)
                                {
                                    foreach (var enlace in linha.Enlaces)
                                    {
                                        if (enlace.CodigoTerminalInicial == terminalRepositorio.Valor_String)
                                        {
                                            enlace.CodigoGrupoTerminalInicial = terminalRepositorio.Codigo_Grupo;
                                            // A link whose start and end are the same terminal
                                            // gets both groups set.
                                        }
                                        if (enlace.CodigoTerminalFinal == terminalRepositorio.Valor_String)
                                        {
                                            enlace.CodigoGrupoTerminalFinal = terminalRepositorio.Codigo_Grupo;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A new terminal without Formas is neither inserted nor remembered in
                            // the dictionary, so a later record with the same code is treated as
                            // new again.
                            if (registro.Formas != null)
                            {
                                // The code entry starts with group 0 and is inserted once in that
                                // state.
                                var tabelaRepositorioCodigo = CriarNovaTabelaRepositorio(registro.Valores[indexOfValuesCodigoTerminais].Valor, 0,
                                                           Configuracao.CodigoTabelaTerminais,
                                                           Configuracao.CampoCodigoTerminais);
                                tabelaRepositorioCodigo.Codigo = novoCodigo;
                                DAO.InserirTabelaRepositorio(tabelaRepositorioCodigo);

                                // Codigo_Grupo takes whatever Codigo the entity holds after the
                                // first insert call. The same entity is then inserted again, and
                                // this group is what the links and shapes below receive.
                                tabelaRepositorioCodigo.Codigo_Grupo = tabelaRepositorioCodigo.Codigo;
                                DAO.InserirTabelaRepositorio(tabelaRepositorioCodigo);

                                // Remembers the group so that repeats of this code later in the
                                // batch reuse it.
                                if (!listaCodigoGrupoTerminal.ContainsKey(tabelaRepositorioCodigo.Valor_String))
                                    listaCodigoGrupoTerminal.Add(tabelaRepositorioCodigo.Valor_String, tabelaRepositorioCodigo.Codigo);

                                // ElementAtOrDefault yields null for a missing column (-1), so
                                // both a missing column and an empty value give the default
                                // description.
                                var tabelaRepositorioDescricao = CriarNovaTabelaRepositorio((!string.IsNullOrEmpty(registro.Valores.ElementAtOrDefault(indexOfValuesDescricaoTerminal)?.Valor)) ? registro.Valores[indexOfValuesDescricaoTerminal].Valor : "Terminal Sem Descricao", 0,
                                                           Configuracao.CodigoTabelaTerminais,
                                                           Configuracao.CampoDescricaoTerminais);

                                DAO.InserirTabelaRepositorio(tabelaRepositorioDescricao);

                                // Inserted first with group 0, then again with the code entry's
                                // group, so both entries end up sharing one group.
                                tabelaRepositorioDescricao.Codigo_Grupo = tabelaRepositorioCodigo.Codigo;
                                DAO.InserirTabelaRepositorio(tabelaRepositorioDescricao);

                                Logger.Log("Terminal " + codigoTerminal + " - " + tabelaRepositorioDescricao.Valor_String + ", inserido com sucesso!!!");

                                foreach (var linha in lote.Linhas)
                                {
                                    foreach (var enlace in linha.Enlaces)
                                    {
                                        if (enlace.CodigoTerminalInicial == tabelaRepositorioCodigo.Valor_String)
                                        {
                                            enlace.CodigoGrupoTerminalInicial = tabelaRepositorioCodigo.Codigo_Grupo;
                                        }
                                        if (enlace.CodigoTerminalFinal == tabelaRepositorioCodigo.Valor_String)
                                        {
                                            enlace.CodigoGrupoTerminalFinal = tabelaRepositorioCodigo.Codigo_Grupo;
                                            continue;
                                        }
                                    }
                                }

                                // For each shape, one ImportadorForma and then one
                                // ImportadorRepositorioForma are inserted, in that order. The
                                // order matters because the link takes the shape's Codigo after
                                // InserirForma.
                                registro.Formas.ToList().ForEach(forma =>
                                {
                                    var importadorForma = new ImportadorForma() { CodigoEmpresa = Configuracao.CodigoEmpresa_Planejamento };

                                    importadorForma.Descricao = (!string.IsNullOrEmpty(forma.Descricao)) ? forma.Descricao : "Terminal Sem Descricao";
                                    // The identifier is the terminal code itself when
                                    // UtilizaPlanejamentoColeta is on, otherwise the group number
                                    // as text.
                                    importadorForma.Identificador = Configuracao.UtilizaPlanejamentoColeta ? tabelaRepositorioCodigo.Valor_String : tabelaRepositorioCodigo.Codigo_Grupo.ToString();
                                    importadorForma.Apagado = "F";
                                    importadorForma.StatusForma = 0;
                                    importadorForma.Tipo = 3;
                                    // Raio is at least the configured minimum: with a minimum of
                                    // 50, a radius of 30 becomes 50, and 80 stays 80.
                                    importadorForma.Raio = forma.Raio > Configuracao.RaioMinimoFormasIntegracao ? forma.Raio : Configuracao.RaioMinimoFormasIntegracao;

                                    // The shape's coordinates are already in millionths of a
                                    // degree, as the centre is stored.
                                    importadorForma.CentroLatitude = forma.Latitude;

                                    importadorForma.CentroLongitude = forma.Longitude;

                                    DAO.InserirForma(importadorForma);

                                    var repositorioForma = new ImportadorRepositorioForma()
                                    {
                                        Apagado = "F",
                                        CodigoForma = importadorForma.Codigo,
                                        CodigoGrupo = int.Parse(tabelaRepositorioCodigo.Codigo_Grupo.ToString()),
                                    };

                                    DAO.InserirRepositorioForma(repositorioForma);

                                    Logger.Log("Forma " + importadorForma.Identificador + " - " + importadorForma.Descricao + ", inserida com sucesso!!!");

                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the whole loop, and the constructor turns this false into an
                // InvalidOperationException.
                retorno = false;
                Logger.Error(e);
            }
            finally
            {
                Logger.End();
            }

            return retorno;
        }

        /// <summary>
        /// Builds a non-deleted repository entity for the given table, field and group, holding the
        /// string value; nothing is persisted here.
        /// </summary>
        private ImportadorEntidade CriarNovaTabelaRepositorio(string campoTerminal, int? codigoGrupo, int? codigoTabela, int? codigoCampo)
        {
            return new ImportadorEntidade()
            {
                Codigo_Grupo = codigoGrupo,
                Apagado = "F",
                Codigo_Tabela = codigoTabela,
                Codigo_Campo = codigoCampo,
                Valor_String = campoTerminal
            };
        }
    }
}
