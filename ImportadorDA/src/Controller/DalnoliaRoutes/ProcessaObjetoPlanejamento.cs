/*
 * Merges a JSON routing plan into an export batch. The constructor reads the routes, keeps the
 * first route of each import code, writes each route's code and description into its
 * LINHASTABELAIMP row, and moves its stop times by whole days to that row's execution date and
 * then by the row's DELTAINICIO seconds. It then replaces the LINHASTERMINAISIMP rows of routes
 * that have stops with one new row and shape per stop, and rebuilds lote.Linhas with one line per
 * such route and one link per stop. Stop objects are changed in place, so the shifted times reach
 * both the rows and the links.
 */
using ImportadorDA.Config;
using ImportadorDA.Contract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TabelasVerticais.API;
using TabelasVerticais.Entity;

namespace ImportadorDA.Controller.DalnoliaRoutes
{
    internal class ProcessaObjetoPlanejamento
    {
        /// <summary>
        /// lote must already hold the LINHASTABELAIMP table with a row for each route's
        /// codigoImportador; the results are left in lote.
        /// </summary>
        public ProcessaObjetoPlanejamento(LoteExportacao lote, String json)
        {
            ListaRota routes = JsonConvert.DeserializeObject<ListaRota>(json);
            Dictionary<string, int> dicionarioRotas = new Dictionary<string, int>();
            int sequencial = 1;
            // Walking a copy of routes.Rota is what lets the duplicate branch remove items from
            // the live list mid-loop.
            foreach (Rota item in routes.Rota.ToList())
            {
                Logger.Log($"Processando rota {item.Linha}/{item.Tabela}/{item.Jornada} {item.DataExecucao.Date} {item.Descricao}");

                // A repeated codigoImportador keeps only its first route in routes.Rota, so no
                // rows or lines are built for the repeat; the rest of this iteration still runs
                // for it and edits the same table row again.
                if (dicionarioRotas.ContainsKey(item.codigoImportador))
                {
                    routes.Rota.Remove(item);
                }
                else
                {
                    dicionarioRotas.Add(item.codigoImportador, sequencial);
                    sequencial++;
                }
                // Column indexes are looked up by name, -1 meaning absent. CODIGO, DATAEXECUCAO
                // and a row whose CODIGO equals the route code are required, since their indexes
                // are used unchecked.
                TabelaExportacao TabelaLinhasTabelaImp = lote.Tabelas.FirstOrDefault(x => x.Descricao == "LINHASTABELAIMP");
                int indexRouteCodigo = TabelaLinhasTabelaImp.Campos.FindIndex(x => x.Equals("CODIGO"));
                int indexRoutePrevistaExec = TabelaLinhasTabelaImp.Campos.FindIndex(x => x.Equals("DATAEXECUCAO"));
                int indexRoutePrevistaDelta = TabelaLinhasTabelaImp.Campos.FindIndex(x => x.Equals("DELTAINICIO"));
                int indexRouteDescricao = TabelaLinhasTabelaImp.Campos.FindIndex(x => x.Equals("DESCRICAO"));
                int indexRouteRegistro = TabelaLinhasTabelaImp.Registros.FindIndex(x => x.Valores[indexRouteCodigo].Valor == item.codigoImportador);
                string RouteDataExec = TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores[indexRoutePrevistaExec].Valor;
                // Parsed with the current culture; only the date part is used, as the reference
                // day for the stop times.
                DateTime dataPrevistaRoute = Convert.ToDateTime(RouteDataExec);
                int indexRouteCodigoRoutes = TabelaLinhasTabelaImp.Campos.FindIndex(x => x.Equals("CODIGOROUTES"));
                // With a positive route Codigo and a CODIGOROUTES column the row's value is
                // overwritten, or appended with a 1-based Sequencia when the row has no value at
                // that index; otherwise the present value is only logged.
                if (item.Codigo > 0 && indexRouteCodigoRoutes != -1)
                {
                    if (TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores.ElementAtOrDefault(indexRouteCodigoRoutes) == null)
                        TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores.Add(new ValorCampo() { Sequencia = indexRouteCodigoRoutes + 1, Valor = item.Codigo.ToString() });
                    else
                        TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores[indexRouteCodigoRoutes].Valor = item.Codigo.ToString();

                    Logger.Log($"CODIGOROUTES: {item.Codigo}");
                }
                else if (indexRouteCodigoRoutes != -1)
                    Logger.Log("CODIGOROUTES: " + TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores.ElementAtOrDefault(indexRouteCodigoRoutes)?.Valor);

                if (indexRouteDescricao != -1 && item.Descricao != null)
                {
                    TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores[indexRouteDescricao].Valor = item.Descricao;
                }

                // Each stop is moved by the days between the route's execution date and its own
                // date, so a plan dated the 8th lands on a row dated the 10th. After the first
                // stop, one more day is added when the previous stop's time, moved back by the
                // same offset, is later than this stop's, keeping the sequence ordered across
                // midnight.
                if (item.Terminais != null && item.Terminais.Any())
                {
                    bool primeiroTerminal = true;
                    DateTime proxChegada = DateTime.Now;
                    DateTime proxSaida = DateTime.Now;
                    foreach (Terminais terminals in item.Terminais)
                    {
                        // overDueDayArrivalO keeps the raw arrival offset; the other two may gain
                        // a day below.
                        int overDueDayArrival = (dataPrevistaRoute.Date - terminals.HoraPrevistaChegada.Date).Days;
                        int overDueDayArrivalO = (dataPrevistaRoute.Date - terminals.HoraPrevistaChegada.Date).Days;
                        int overDueDaySaida = (dataPrevistaRoute.Date - terminals.HoraPrevistaSaida.Date).Days;

                        if (!primeiroTerminal)
                        {
                            // Example: row date the 10th, previous arrival already moved to the
                            // 10th 23:50, this arrival the 8th 00:10. The raw offset is 2; the 8th
                            // 23:50 is later than the 8th 00:10, so the offset becomes 3 and the
                            // arrival the 11th 00:10.
                            overDueDayArrival = DateTime.Compare(proxChegada.AddDays(overDueDayArrival * -1), terminals.HoraPrevistaChegada) > 0 ? overDueDayArrival + 1 : overDueDayArrival;
                            overDueDaySaida = DateTime.Compare(proxSaida.AddDays(overDueDaySaida * -1), terminals.HoraPrevistaSaida) > 0 ? overDueDaySaida + 1 : overDueDaySaida;
                        }
                        else { primeiroTerminal = false; }
                        // Any non-zero offset shifts the stop, and the shifted times become the
                        // next stop's reference.
                        if (!(overDueDayArrival == 0 && overDueDaySaida == 0 && overDueDayArrivalO == 0))
                        {
                            Logger.Log($"Ajustando Data terminais recebidos retroativos do Routes DataHoraPrevistaChegada {terminals.HoraPrevistaChegada} para {terminals.HoraPrevistaChegada.AddDays(overDueDayArrival != 0 ? overDueDayArrival : 0)}");
                            Logger.Log($"Ajustando Data terminais recebidos retroativos do Routes DataHoraPrevistaSaida {terminals.HoraPrevistaSaida} para {terminals.HoraPrevistaSaida.AddDays(overDueDaySaida != 0 ? overDueDaySaida : 0)}");
                            terminals.HoraPrevistaChegada = terminals.HoraPrevistaChegada.AddDays(overDueDayArrival != 0 ? overDueDayArrival : 0);
                            terminals.HoraPrevistaSaida = terminals.HoraPrevistaSaida.AddDays(overDueDaySaida != 0 ? overDueDaySaida : 0);
                            proxChegada = terminals.HoraPrevistaChegada;
                            proxSaida = terminals.HoraPrevistaSaida;
                        }
                        else
                        {
                            // Same-day stop: the reference is taken first, then an arrival after
                            // departure, as 23:55 against 00:05, is moved back to the previous
                            // day.
                            proxChegada = terminals.HoraPrevistaChegada;
                            proxSaida = terminals.HoraPrevistaSaida;
                            if (DateTime.Compare(terminals.HoraPrevistaChegada, terminals.HoraPrevistaSaida) > 0)
                            {
                                Logger.Log($"Ajuste pontual de virada do dia, DataHoraPrevistaChegada {terminals.HoraPrevistaChegada} para {terminals.HoraPrevistaChegada.AddDays(-1)}");
                                terminals.HoraPrevistaChegada = terminals.HoraPrevistaChegada.AddDays(-1);
                            }
                        }
                    }
                }

                // The row's DELTAINICIO is read as whole seconds and added to both times of every
                // stop after the day shift, so 3600 turns 08:00 into 09:00. An empty or
                // non-numeric value counts as 0 and changes nothing.
                if (indexRoutePrevistaDelta != -1 && item.Terminais != null)
                    foreach (var entidade in item.Terminais)
                    {
                        int timeInSecond;
                        timeInSecond = Int32.TryParse(TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores[indexRoutePrevistaDelta].Valor, out timeInSecond) ? Int32.Parse(TabelaLinhasTabelaImp.Registros[indexRouteRegistro].Valores[indexRoutePrevistaDelta].Valor) : 0;
                        if (timeInSecond != 0)
                        {
                            var resultTimeDelta = TimeSpan.FromSeconds(timeInSecond);
                            Logger.Log($"Delta Horario  - Entidade Chegada_Prevista = {entidade.HoraPrevistaChegada} alterado para {entidade.HoraPrevistaChegada.Add(resultTimeDelta)}- Tempo de delta alterado= {timeInSecond} - Entidade.codigo =  {entidade.CodigoTerminal}");
                            Logger.Log($"Delta Horario  - Entidade Saida_Prevista   = {entidade.HoraPrevistaSaida} alterado para {entidade.HoraPrevistaSaida.Add(resultTimeDelta)}- Tempo de delta alterado= {timeInSecond} - Entidade.codigo =  {entidade.CodigoTerminal}");
                            entidade.HoraPrevistaChegada = entidade.HoraPrevistaChegada.Add(resultTimeDelta);
                            entidade.HoraPrevistaSaida = entidade.HoraPrevistaSaida.Add(resultTimeDelta);
                        }
                    }
            }
            // The sequence of route codes with stops just below is lazy and is evaluated when the
            // terminal rows are filtered.
            if (routes.Rota != null)
            {
                //Controle Routes x FCVs Requisitados, routes que não possuem FCVs ficam de fora
                IEnumerable<string> listafcvsroutes = routes.Rota.Where(x => x.Terminais != null).Select(x => x.codigoImportador);


                // LINHASTERMINAISIMP is optional; without it no terminal rows are written, but
                // lote.Linhas is still rebuilt.
                TabelaExportacao TabelaLinhasTerminaisImp = lote.Tabelas.Where(x => x.Descricao == "LINHASTERMINAISIMP").FirstOrDefault();
                if (TabelaLinhasTerminaisImp != null)
                {
                    int i = TabelaLinhasTerminaisImp.Campos.FindIndex(x => x.Equals("DESCRICAO"));

                    // A missing DESCRICAO column is appended and each existing row gets an empty
                    // value whose Sequencia is the new column count: four columns before give
                    // Sequencia 5.
                    if (i == -1)
                    {
                        TabelaLinhasTerminaisImp.Campos.Add("DESCRICAO");
                        i = TabelaLinhasTerminaisImp.Campos.FindIndex(x => x.Equals("DESCRICAO"));

                        foreach (var item in TabelaLinhasTerminaisImp.Registros)
                        {
                            ValorCampo v = new ValorCampo();
                            v.Sequencia = TabelaLinhasTerminaisImp.Campos.Count;
                            v.Valor = "";
                            item.Valores.Add(v);
                        }
                    }
                    // Existing rows are dropped when any value, in any column, equals the code of
                    // a route with stops, since fresh rows are written for those routes below;
                    // this runs only when the first row has a value list.
                    if (TabelaLinhasTerminaisImp.Registros != null &&
                        TabelaLinhasTerminaisImp.Registros.FirstOrDefault()?.Valores != null)
                    {
                        TabelaLinhasTerminaisImp.Registros = (
                            TabelaLinhasTerminaisImp.Registros.Where(r => !r.Valores.Any(v => listafcvsroutes.Contains(v.Valor)))).ToList();
                    }                    

                    TabelaLinhasTerminaisImp.Registros.RemoveAll(r => r.Formas == null && r.Valores == null);
                }

                List<string> context = new List<string>();
                // context copies the column names, or stays empty without the table; contextLinha
                // sets the order in which every new row's values are written.
                context = TabelaLinhasTerminaisImp?.Campos.ToList() ?? context;
                List<string> contextLinha = new List<string>();

                Logger.Log("Processando LINHASTERMINAISIMP Routes");
                for (int x = 0; x < context.Count; x++)
                {
                    contextLinha.Add(context[x]);
                    int seq = x + 1;
                    Logger.Log("Sequencia " + seq.ToString() + " " + context[x]);
                }

                List<string> listafcvsroutes2 = routes.Rota.Where(x => x.Terminais == null).Select(x => x.codigoImportador).ToList();

                // Each stop of a route with stops gives one row holding one value per column in
                // column order, with a 1-based Sequencia, so values line up with Campos.
                foreach (Rota item in routes.Rota.Where(x => x.Terminais != null).ToList())
                {
                    List<Terminais> listaTerminais = item.Terminais.ToList();

                    foreach (Terminais i in listaTerminais)
                    {

                        RegistroTabela r = new RegistroTabela();
                        r.Valores = new List<ValorCampo>();
                        r.Formas = new List<ValorForma>();
                        Logger.Log("Lista Valores Terminais");
                        for (int x = 0; x < contextLinha.Count; x++)
                        {
                            int cont = x + 1;
                            // Known columns take route or stop data; any other column gets an
                            // empty string.
                            if (contextLinha[x].Equals("CODIGOLINHAS"))
                            {
                                r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = item.codigoImportador.ToString() });
                                Logger.Log("Valor " + cont.ToString() + " " + item.codigoImportador);
                            }
                            else if (contextLinha[x].Equals("CODIGOTERMINAL"))
                            {
                                // With Configuracao.UtilizaPlanejamentoColeta the stop is
                                // identified by its integration code, otherwise by CodigoTerminal;
                                // the links below make the same choice.
                                if (Configuracao.UtilizaPlanejamentoColeta)
                                {
                                    r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = i.codigoIntegracao });
                                    Logger.Log("Valor " + cont.ToString() + " " + i.codigoIntegracao);
                                }
                                else
                                {
                                    r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = i.CodigoTerminal.ToString() });
                                    Logger.Log("Valor " + cont.ToString() + " " + i.CodigoTerminal.ToString());
                                }
                            }
                            else if (contextLinha[x].Equals("HORAPREVISTACHEGADA"))
                            {
                                // Written after the day and delta shifts; in this custom format
                                // '/' and ':' are the current culture's separators.
                                r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = i.HoraPrevistaChegada.ToString("yyyy/MM/dd HH:mm:ss") });
                                Logger.Log("Valor " + cont.ToString() + " " + i.HoraPrevistaChegada.ToString());
                            }
                            else if (contextLinha[x].Equals("HORAPREVISTASAIDA"))
                            {
                                r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = i.HoraPrevistaSaida.ToString("yyyy/MM/dd HH:mm:ss") });
                                Logger.Log("Valor " + cont.ToString() + " " + i.HoraPrevistaSaida.ToString());
                            }
                            else if (contextLinha[x].Equals("DESCRICAO"))
                            {
                                r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = i.Descricao });
                                Logger.Log("Valor " + cont.ToString() + " " + i.Descricao);
                            }
                            else
                            {
                                r.Valores.Add(new ValorCampo { Sequencia = cont, Valor = "" });
                                Logger.Log("Valor " + cont.ToString());
                            }
                        }
                        // Coordinates are stored in millionths of a degree, cut after the sixth
                        // decimal. Example: "-23.5505" becomes -23550500 and "-8.05" -8050000.
                        r.Formas.Add(new ValorForma()
                        {
                            CodigoTerminal = i.CodigoTerminal,
                            Descricao = i.Descricao,
                            Latitude = (int)(decimal.Parse(i.Latitude, CultureInfo.InvariantCulture) * 1000000),
                            Longitude = (int)(decimal.Parse(i.Longitude, CultureInfo.InvariantCulture) * 1000000),
                            Raio = i.Raio
                        });

                        // Without the table the row is built and discarded.
                        TabelaLinhasTerminaisImp?.Registros.Add(r);

                    }
                }

                // Any lines already in the batch are discarded, not extended.
                lote.Linhas = new List<ValorLinha>();
                routes.Rota.Where(x => x.Terminais != null).ToList().ForEach(rota =>
                {
                    // The line's descriptions come from the first and last stop in list order.
                    ValorLinha linha = new ValorLinha()
                    {
                        Identificador = rota.Linha,
                        DescricaoInicial = rota.Terminais?.FirstOrDefault()?.Descricao,
                        DescricaoFinal = rota.Terminais?.LastOrDefault()?.Descricao,
                    };

                    // Every stop, the last included, gives one link to the next stop it names,
                    // carrying the stop's adjusted arrival.
                    rota.Terminais.ForEach(terminal => {
                        Terminais proximoTerminalCfg = rota.Terminais.FirstOrDefault(x => x.CodigoTerminal == terminal.CodigoProximoTerminal);

                        ValorEnlace enlace = new ValorEnlace();
                        if(Configuracao.UtilizaPlanejamentoColeta)
                        {
                            enlace.CodigoTerminalInicial = terminal.codigoIntegracao;
                            enlace.CodigoTerminalFinal = terminal?.codigoIntegracaoProximoTerminal;
                            enlace.DescricaoInicial = terminal.Descricao;
                            // The final description is the description of the stop whose Codigo
                            // matches CodigoProximoTerminal, null when no stop does.
                            enlace.DescricaoFinal = terminal?.codigoIntegracaoProximoTerminal != null ? terminal.codigoIntegracaoProximoTerminal != null ? rota.Terminais.FirstOrDefault(x => x.Codigo.ToString() == terminal.CodigoProximoTerminal.ToString())?.Descricao : null : null;
                            enlace.HoraPrevistaChegada = terminal.HoraPrevistaChegada;
                        } else
                        {
                            enlace.CodigoTerminalInicial = terminal.CodigoTerminal.ToString();
                            enlace.CodigoTerminalFinal = terminal?.CodigoProximoTerminal.ToString();
                            enlace.DescricaoInicial = terminal.Descricao;
                            // As in the branch above, the lookup runs only when
                            // codigoIntegracaoProximoTerminal is set and matches on Codigo, not
                            // CodigoTerminal.
                            enlace.DescricaoFinal = terminal?.codigoIntegracaoProximoTerminal != null ? terminal.codigoIntegracaoProximoTerminal != null ? rota.Terminais.FirstOrDefault(x => x.Codigo.ToString() == terminal.CodigoProximoTerminal.ToString())?.Descricao : null : null;
                            enlace.HoraPrevistaChegada = terminal.HoraPrevistaChegada;
                        }


                        // Points are added in ascending Sequencia whatever their input order; each
                        // stop needs a non-null Itinerario.
                        terminal.Itinerario.OrderBy(x => x.Sequencia).ToList().ForEach(itinerario => {
                            ValorEnlaceItinerario itin = new ValorEnlaceItinerario();                            
                            // Coordinates are converted to millionths of a degree, cut after the
                            // sixth decimal, as the stops' shapes.
                            itin.Latitude = (int)((decimal)itinerario.Latitude * 1000000);
                            itin.Longitude = (int)((decimal)itinerario.Longitude * 1000000);
                            itin.Sequencia = itinerario.Sequencia;
                            enlace.AddItinerario(itin);
                        });

                        linha.AddEnlace(enlace);
                    });

                    lote.Linhas.Add(linha);
                });

            }
        }
    }
}
