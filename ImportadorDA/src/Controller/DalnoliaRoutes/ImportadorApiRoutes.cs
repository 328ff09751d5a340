/*
 * Collects the line rows of every LINHASTABELAIMP table in a batch and posts them as a JSON list
 * of Rota objects to the configured routes API. When the reply is usable, it passes the batch and
 * the reply text to ProcessaObjetoPlanejamento. Along the way it merges all LINHASTABELAIMP tables
 * into the first one. If the batch has no LINHASTERMINAISIMP table, it adds an empty one before
 * the reply is processed. The constructor runs the whole sequence once and then disposes the
 * client, so an instance serves a single request, and any error is logged rather than thrown to
 * the caller.
 */
using ImportadorDA.Config;
using ImportadorDA.Contract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using TabelasVerticais.API;

namespace ImportadorDA.Controller.DalnoliaRoutes
{
    /// <summary>
    /// Does all its work in the constructor; callers create it for its effects on the batch.
    /// </summary>
    class ImportadorApiRoutes
    {
        /// <summary>
        /// Read once per instance; the HttpClient belongs to this instance and is disposed once
        /// the request is done.
        /// </summary>
        private readonly string urlroutes = Configuracao.UrlApi;
        private readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Whatever GetApiRoutes throws ends here and is only logged, for example an index of -1
        /// when a table lacks one of the expected columns. The batch keeps whatever changes were
        /// made before the failure.
        /// </summary>
        public ImportadorApiRoutes(LoteExportacao lote)
        {
            try
            {
                GetApiRoutes(lote);
            }
            catch (Exception e)
            {
                Logger.Log("Falha ao buscar Planejamento na Api Dalnolia:" + e);
            }
            finally
            {
                client.Dispose();
            }
        }
        public void GetApiRoutes(LoteExportacao lote)
        {

            List<Rota> ListaRotas = new List<Rota>();

            // Both lookups compare Descricao exactly. The terminal-table position is taken now,
            // before any table is removed or added, and later serves only as a found/not-found
            // flag.
            var tempTabelas = lote.Tabelas.Where(x => x.Descricao == "LINHASTABELAIMP").ToList();
            var indexTerminaisIMP = lote.Tabelas.FindIndex(x => x.Descricao == "LINHASTERMINAISIMP");

            List<RegistroTabela> tempLinhas = new List<RegistroTabela>();

            if (tempTabelas != null && tempTabelas.Any())
            {

                foreach (var table in tempTabelas)
                {
                    // Column positions come from the header names, compared case-sensitively. They
                    // are used directly as positions in each record's Valores.
                    var indexOfValuesCodigo = table.Campos.FindIndex(x => x.Equals("CODIGO"));
                    var indexOfValuesLinha = table.Campos.FindIndex(x => x.Equals("CODIGOLINHA"));
                    var indexOfValuesTabela = table.Campos.FindIndex(x => x.Equals("CODIGOTABELA"));
                    var indexOfValuesJornada = table.Campos.FindIndex(x => x.Equals("CODIGOJORNADA"));
                    var indexOfValuesExecucao = table.Campos.FindIndex(x => x.Equals("DATAEXECUCAO"));
                    var indexOfValuesRoutes = table.Campos.FindIndex(x => x.Equals("CODIGOROUTES"));

                    List<List<ValorCampo>> allValues = table.Registros.Select(x => x.Valores).ToList();
                    // Whole records are kept, so their shapes stay with their values.
                    tempLinhas.AddRange(table.Registros);

                    // When the header lacks CODIGOROUTES, the name is appended to Campos; the
                    // records' Valores are left as they are.
                    if (indexOfValuesRoutes == -1)
                    {
                        table.Campos.Add("CODIGOROUTES");

                    }

                    foreach (var ValoresLinhas in allValues)
                    {
                        var newRota = new Rota();
                        newRota.codigoImportador = ValoresLinhas[indexOfValuesCodigo].Valor.ToString();
                        newRota.Linha = ValoresLinhas[indexOfValuesLinha].Valor.ToString();
                        newRota.Tabela = ValoresLinhas[indexOfValuesTabela].Valor.ToString();
                        newRota.Jornada = ValoresLinhas[indexOfValuesJornada].Valor.ToString();
                        // A date that DateTime.TryParse rejects becomes the fixed date given here
                        // instead of failing the row.
                        newRota.DataExecucao = DateTime.TryParse(ValoresLinhas[indexOfValuesExecucao].Valor.ToString(), out DateTime time)
                                             ? Convert.ToDateTime(ValoresLinhas[indexOfValuesExecucao].Valor.ToString())
                                             : Convert.ToDateTime("1988/01/01");

                        // Only rows with a non-empty code and line are sent to the API; the others
                        // still stay in the merged table.
                        if (newRota.codigoImportador.Count() > 0 && newRota.Linha.Count() > 0)
                        {
                            ListaRotas.Add(newRota);
                        }
                    }

                }

                // Removes every LINHASTABELAIMP table after the first from the batch, always
                // taking the last match: with three such tables the loop removes two, leaving the
                // earliest.
                for (int i = 0; i < tempTabelas.Count(); i++)
                {
                    if (i > 0)
                    {
                        lote.Tabelas.RemoveAt(lote.Tabelas.FindLastIndex(x => x.Descricao == "LINHASTABELAIMP"));
                    }
                }

                // The first table's records are replaced by the records gathered from all tables,
                // in table order. This works because tempLinhas holds its own list of references,
                // collected before the Clear. Example: tables holding 2 and 3 records end as one
                // table of 5.
                tempTabelas.FirstOrDefault().Registros.Clear();
                tempLinhas.ForEach(x => tempTabelas.FirstOrDefault().Registros.Add(x));

                // Sets the process-wide allowed protocols on ServicePointManager, so the setting
                // affects every later connection made through it, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var stringData = JsonConvert.SerializeObject(ListaRotas);
                Logger.Log("JSON REQUEST: " + stringData);

                var requestMessage = new HttpRequestMessage()
                {
                    RequestUri = new Uri(urlroutes),
                    Content = new StringContent(stringData, Encoding.UTF8, "application/json"),
                    Method = HttpMethod.Post
                };

                // The configured token is sent as the whole Authorization header value, with no
                // scheme added; without a token, no header is sent.
                if (!string.IsNullOrEmpty(Configuracao.TokenRoutes))
                {
                    requestMessage.Headers.Add("Authorization", Configuracao.TokenRoutes);
                }

                try
                {
                    // HttpClient accepts a Timeout change only before its first request, and this
                    // is the instance's only request. Blocking on Result makes the call
                    // synchronous.
                    client.Timeout = TimeSpan.FromMinutes(30);
                    var response = client.SendAsync(requestMessage).Result;
                    string responseData = response.Content.ReadAsStringAsync().Result;

                    // The reply counts only with a success status and a body that is not exactly
                    // the given null-route JSON. The comparison is on the raw text, so any
                    // difference in spacing makes the body unequal.
                    if (response.IsSuccessStatusCode && !responseData.Equals("{\"rota\":null}"))
                    {
                        // The five-column table with one empty record is added only when the batch
                        // had no LINHASTERMINAISIMP table before this call.
                        if (indexTerminaisIMP == -1)
                        {
                            var campos = new List<string>() { "CODIGOLINHAS", "CODIGOTERMINAL", "HORAPREVISTACHEGADA", "HORAPREVISTASAIDA", "DESCRICAO" };

                            var emptyRegistro = new RegistroTabela();
                            var listRegistros = new List<RegistroTabela>() { emptyRegistro };

                            lote.Tabelas.Add(new TabelaExportacao() { Descricao = "LINHASTERMINAISIMP", Campos = campos, Registros = listRegistros });
                        }

                        new ProcessaObjetoPlanejamento(lote, responseData);
                    }
                    else
                    {
                        // A failed status or a null-route reply is logged with its status and
                        // body, and the batch gets no further processing.
                        Logger.Error(string.Format("Falha ao buscar Planejamento na Api Dalnolia: {0} {1}", response.StatusCode, responseData));
                    }

                }
                catch (Exception e)
                {
                    Logger.Error("Falha ao buscar Planejamento na Api Dalnolia:" + e);
                }
            }
            else
            {
                // Nothing is sent when the batch has no LINHASTABELAIMP table.
                Logger.Log("Não localizou LINHASTABELAS para consulta:");
            }
        }

    }
}
