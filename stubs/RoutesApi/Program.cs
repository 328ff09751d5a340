// Stand-in for the outside planning API that ImportadorDA's
// Controller/DalnoliaRoutes/ImportadorApiRoutes posts to (settings UrlApi, TokenRoutes).
// An HTTP server on 127.0.0.1 that answers each posted route from a plan file given at start:
//   mono RoutesApi.exe <porta> <plano.json> [token]
// The plan file is a JSON array of routes in the ListaRota Rota shape. A posted route matches
// the planned route with the same Linha, Tabela, Jornada and date of DataExecucao (time of day
// ignored); the reply is {"Rota":[...]} with the matches, each carrying the posted
// codigoImportador, or {"rota":null} when nothing matches. No canned replies.
using ImportadorDA.Controller.DalnoliaRoutes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace RoutesApi
{
    class Program
    {
        static string arquivoPlano;
        static string token;

        static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int porta))
            {
                Console.Error.WriteLine("Uso: mono RoutesApi.exe <porta> <plano.json> [token]");
                return 1;
            }
            arquivoPlano = args[1];
            token = args.Length > 2 ? args[2] : null;

            // Read once here so a missing or malformed plan file stops the start; it is read
            // again on every request, so it can be edited while the server runs.
            int total;
            try
            {
                total = LerPlano().Count;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"Plano inválido ({arquivoPlano}): {e.Message}");
                return 1;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{porta}/");
            listener.Start();
            Console.WriteLine($"RoutesApi em http://127.0.0.1:{porta}/ ({total} rotas em {arquivoPlano}, token {(string.IsNullOrEmpty(token) ? "não exigido" : "exigido")})");

            while (true)
            {
                HttpListenerContext contexto = listener.GetContext();
                try
                {
                    Atender(contexto);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Falha ao atender: " + e);
                    try { Responder(contexto.Response, 500, "{\"erro\":" + JsonConvert.ToString(e.Message) + "}"); } catch { }
                }
            }
        }

        static List<Rota> LerPlano()
        {
            return JsonConvert.DeserializeObject<List<Rota>>(File.ReadAllText(arquivoPlano, Encoding.UTF8)) ?? new List<Rota>();
        }

        static void Atender(HttpListenerContext contexto)
        {
            HttpListenerRequest request = contexto.Request;

            if (request.HttpMethod != "POST")
            {
                Responder(contexto.Response, 405, "");
                return;
            }

            // The client sends the token raw in Authorization, with no scheme in front.
            if (!string.IsNullOrEmpty(token) && request.Headers["Authorization"] != token)
            {
                Console.WriteLine($"POST {request.Url.AbsolutePath}: Authorization inválido -> 401");
                Responder(contexto.Response, 401, "");
                return;
            }

            string corpo;
            using (var leitor = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                corpo = leitor.ReadToEnd();

            List<Rota> enviadas;
            try
            {
                enviadas = JsonConvert.DeserializeObject<List<Rota>>(corpo) ?? new List<Rota>();
            }
            catch (JsonException e)
            {
                Console.WriteLine($"POST {request.Url.AbsolutePath}: corpo inválido -> 400");
                Responder(contexto.Response, 400, "{\"erro\":" + JsonConvert.ToString(e.Message) + "}");
                return;
            }

            List<Rota> plano = LerPlano();
            var encontradas = new List<Rota>();
            foreach (Rota enviada in enviadas)
            {
                Rota planejada = plano.FirstOrDefault(p => p.Linha == enviada.Linha
                                                        && p.Tabela == enviada.Tabela
                                                        && p.Jornada == enviada.Jornada
                                                        && p.DataExecucao.Date == enviada.DataExecucao.Date);
                if (planejada == null)
                    continue;

                // A copy, so one planned route can answer several posted routes with different codes.
                Rota copia = JsonConvert.DeserializeObject<Rota>(JsonConvert.SerializeObject(planejada));
                copia.codigoImportador = enviada.codigoImportador;
                encontradas.Add(copia);
            }

            Console.WriteLine($"POST {request.Url.AbsolutePath}: {enviadas.Count} rotas enviadas, {encontradas.Count} encontradas no plano");

            // The client compares the body with this exact literal.
            string resposta = encontradas.Count == 0
                ? "{\"rota\":null}"
                : JsonConvert.SerializeObject(new ListaRota() { Rota = encontradas });
            Responder(contexto.Response, 200, resposta);
        }

        static void Responder(HttpListenerResponse response, int status, string corpo)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(corpo);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
