/*
 * Integration tests that seed the shared test database with vertical-table metadata for company
 * 80, start the RoutesApi child process on a free loopback port serving a JSON plan file, point
 * the app settings at it, then send batches through Enviar and check stored records, registered
 * terminals and line links with SQL helpers. The constructor saves every setting listed in Chaves
 * before overwriting it, and Dispose writes those values back, kills the child process and deletes
 * the temporary directory. xUnit builds a new instance for each test, so each test gets its own
 * process, port and plan file. Log messages and the child's output are gathered into locked lists,
 * because output events arrive on other threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using TabelasVerticais.API;
using Xunit;
using static Importador.Tests.BancoTeste;

namespace Importador.Tests
{
    /// <summary>
    /// Planning integration (ImportadorDA Controller/DalnoliaRoutes): a LINHASTABELAIMP batch
    /// posted to the planning API stand-in (stubs/RoutesApi), started here as a child process with
    /// a plan file. Metadata of company 80 (tables 8101-8109), so other parts' tables of the same
    /// names do not clash; batches 8001 and up. The PluginImportacaoPeldavik plug-in runs on
    /// LINHASTABELAIMP (lines 8101, stops 8102, drivers 8108, conductors 8109; terminals 8103,
    /// lines 8106 and tables 8107 of the system).
    /// </summary>
    public class PlanejamentoRoutesTests : IDisposable, ILogger
    {
        /// <summary>
        /// The child process is started with this token, so any other TokenRoutes value makes the
        /// API answer Unauthorized, which the tests that set "outro" rely on.
        /// </summary>
        const string Token = "token-teste-8000";

        const string Plano = @"[
 {""Codigo"":7001,""Linha"":""100"",""Tabela"":""01"",""Jornada"":""1"",""Descricao"":""Linha 100 Centro-Bairro"",""DataExecucao"":""2026-03-10T00:00:00"",""Terminais"":[
  {""Codigo"":501,""CodigoTerminal"":501,""codigoIntegracao"":""C501"",""codigoIntegracaoProximoTerminal"":""C502"",""CodigoProximoTerminal"":502,""SequenciaTerminal"":1,""Descricao"":""Terminal Centro"",
   ""HoraPrevistaChegada"":""2026-03-01T23:30:00"",""HoraPrevistaSaida"":""2026-03-01T23:40:00"",""Latitude"":""-23.5505"",""Longitude"":""-46.6333"",""Raio"":10,
   ""Itinerario"":[{""Latitude"":-23.5601,""Longitude"":-46.6402,""Sequencia"":2},{""Latitude"":-23.5505,""Longitude"":-46.6333,""Sequencia"":1}]},
  {""Codigo"":502,""CodigoTerminal"":502,""codigoIntegracao"":""C502"",""codigoIntegracaoProximoTerminal"":"""",""SequenciaTerminal"":2,""Descricao"":""Terminal Bairro"",
   ""HoraPrevistaChegada"":""2026-03-01T00:20:00"",""HoraPrevistaSaida"":""2026-03-01T00:25:00"",""Latitude"":""-23.6012"",""Longitude"":""-46.6801"",""Raio"":50,""Itinerario"":[]}]},
 {""Codigo"":7002,""Linha"":""200"",""Tabela"":""02"",""Jornada"":""1"",""Descricao"":""Linha 200 Bairro-Estacao"",""DataExecucao"":""2026-03-10T00:00:00"",""Terminais"":[
  {""Codigo"":502,""CodigoTerminal"":502,""codigoIntegracao"":""C502"",""codigoIntegracaoProximoTerminal"":""C503"",""CodigoProximoTerminal"":503,""SequenciaTerminal"":1,""Descricao"":""Terminal Bairro"",
   ""HoraPrevistaChegada"":""2026-03-01T06:00:00"",""HoraPrevistaSaida"":""2026-03-01T06:05:00"",""Latitude"":""-23.6012"",""Longitude"":""-46.6801"",""Raio"":50,
   ""Itinerario"":[{""Latitude"":-23.6012,""Longitude"":-46.6801,""Sequencia"":1},{""Latitude"":-8.0612345,""Longitude"":-34.91,""Sequencia"":2}]},
  {""Codigo"":503,""CodigoTerminal"":503,""codigoIntegracao"":""C503"",""SequenciaTerminal"":2,""Descricao"":""Estacao Norte"",
   ""HoraPrevistaChegada"":""2026-03-01T06:50:00"",""HoraPrevistaSaida"":""2026-03-01T06:55:00"",""Latitude"":""-23.6203"",""Longitude"":""-46.6999"",""Raio"":20,""Itinerario"":[]}]},
 {""Codigo"":7003,""Linha"":""300"",""Tabela"":""03"",""Jornada"":""1"",""Descricao"":""Linha 300 sem paradas"",""DataExecucao"":""2026-03-10T00:00:00"",""Terminais"":null},
 {""Codigo"":7004,""Linha"":""400"",""Tabela"":""04"",""Jornada"":""1"",""Descricao"":""Linha 400"",""DataExecucao"":""2026-03-10T00:00:00"",""Terminais"":[
  {""Codigo"":601,""CodigoTerminal"":601,""codigoIntegracao"":""C601"",""codigoIntegracaoProximoTerminal"":""C602"",""CodigoProximoTerminal"":602,""SequenciaTerminal"":1,""Descricao"":""Terminal Sul"",
   ""HoraPrevistaChegada"":""2026-03-10T08:00:00"",""HoraPrevistaSaida"":""2026-03-10T08:10:00"",""Latitude"":""-23.7"",""Longitude"":""-46.7"",""Raio"":40,""Itinerario"":[]},
  {""Codigo"":602,""CodigoTerminal"":602,""codigoIntegracao"":""C602"",""SequenciaTerminal"":2,""Descricao"":""Terminal Oeste"",
   ""HoraPrevistaChegada"":""2026-03-10T09:00:00"",""HoraPrevistaSaida"":""2026-03-10T09:05:00"",""Latitude"":""-8.05"",""Longitude"":""-34.9"",""Raio"":40,""Itinerario"":[]}]},
 {""Codigo"":0,""Linha"":""310"",""Tabela"":""05"",""Jornada"":""1"",""Descricao"":""Linha 310 sem codigo"",""DataExecucao"":""2026-03-10T00:00:00"",""Terminais"":null}
]";

        /// <summary>
        /// Fields of each sent line record, in the order the expected strings follow. The tests
        /// that set a vehicle append TIPOVEICULO, VIAGENS and CODIGOVEICULO.
        /// </summary>
        static readonly string[] CamposLinhas = { "CODIGO", "CODIGOLINHA", "CODIGOTABELA", "CODIGOJORNADA", "DATAEXECUCAO", "DESCRICAO", "DELTAINICIO" };
        /// <summary>
        /// Fields of each stop record. CODIGOLINHAS carries the trip identifier (T1, U1, …) that
        /// ties a stop to its line record through the seeded association of field 81011 with 81021.
        /// </summary>
        static readonly string[] CamposTerminais = { "CODIGOLINHAS", "CODIGOTERMINAL", "HORAPREVISTACHEGADA", "HORAPREVISTASAIDA", "DESCRICAO" };

        /// <summary>
        /// Every app setting the constructor or a test overrides. Their earlier values are saved so
        /// Dispose can restore them, and a setting changed but left out of this list would carry
        /// over into later tests.
        /// </summary>
        static readonly string[] Chaves = { "Empresa", "Empresa_Planejamento", "UtilizaPlanejamentoRoutes", "UtilizaPlanejamentoColeta", "UrlApi", "TokenRoutes",
                                            "CodigoTabelaVerticalTerminais", "CampoCodigoTerminais", "CodigoCampoDescricaoTerminais", "RaioMinimoFormasIntegracao",
                                            "CodigoTabelaLinhasLote", "CodigoTabelaTerminaisLote", "CodigoTabelaMotoristasLote", "CodigoTabelaCobradoresLote",
                                            "CodigoTabelaTerminaisSistema", "TabelasVerticais.Linhas.Tabela", "TabelasVerticais.Linhas.CampoCodigo",
                                            "TabelasVerticais.Linhas.CampoDescricao", "TabelasVerticais.Tabelas.Tabela", "TabelasVerticais.Tabelas.CampoCodigo",
                                            "TabelasVerticais.Tabelas.CampoCodigoLinha", "TabelasVerticais.ListaNegra.Tabela", "CodigoVinculacaoLinhasOperacoes" };

        /// <summary>
        /// Setting values read before any override. A key missing from AppSettings is stored as
        /// null.
        /// </summary>
        readonly Dictionary<string, string> m_Anteriores = new Dictionary<string, string>();
        /// <summary>
        /// Messages received through ILogger.Log. Logou searches them under the same lock.
        /// </summary>
        readonly List<string> m_Log = new List<string>();
        /// <summary>
        /// Lines printed by the child process. Chamadas counts the ones starting with POST, and
        /// tests look for exact summary lines.
        /// </summary>
        readonly List<string> m_SaidaApi = new List<string>();
        readonly string m_Dir;
        readonly Process m_Api;

        public PlanejamentoRoutesTests()
        {
            // The database must be ready before the seed SQL runs.
            BancoTeste.Iniciar();
            BancoTeste.Executar(@"
insert into tabelas_verticais values (8101,'LINHASTABELAIMP',1,'F',80,'F'),(8102,'LINHASTERMINAISIMP',1,'F',80,'F'),(8103,'TERMINAIS',1,'F',80,'F'),(8104,'TROCAVEICULOIMP',1,'F',80,'F') on conflict do nothing;
insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values
 (81011,8101,'CODIGO',8,'T','F','T','F','F'),(81012,8101,'CODIGOLINHA',8,'T','F','T','F','F'),(81013,8101,'CODIGOTABELA',8,'T','F','T','F','F'),
 (81014,8101,'CODIGOJORNADA',8,'T','F','T','F','F'),(81015,8101,'DATAEXECUCAO',5,'T','F','T','F','F'),(81016,8101,'DESCRICAO',8,'F','F','T','F','F'),
 (81017,8101,'DELTAINICIO',1,'F','F','T','F','F'),(81018,8101,'CODIGOROUTES',8,'F','F','T','F','F'),
 (81021,8102,'CODIGOLINHAS',8,'T','F','T','F','F'),(81022,8102,'CODIGOTERMINAL',8,'T','F','T','F','F'),(81023,8102,'HORAPREVISTACHEGADA',5,'F','F','T','F','F'),
 (81024,8102,'HORAPREVISTASAIDA',5,'F','F','T','F','F'),(81025,8102,'DESCRICAO',8,'F','F','T','F','F'),
 (81031,8103,'CODIGO',8,'T','F','T','F','F'),(81032,8103,'DESCRICAO',8,'F','F','T','F','F'),
 (81041,8104,'CODIGOLINHA',8,'T','F','T','F','F'),(81042,8104,'CODIGOVEICULO',8,'T','F','T','F','F') on conflict do nothing;
insert into tab_vert_associacao values (8101,8101,8102,81011,81021,'F') on conflict do nothing;
insert into tab_vert_repositorio (codigo,codigo_grupo,codigo_campo,codigo_tabela,valor_string,apagado) values
 (8000001,8000001,81031,8103,'501','F'),(8000002,8000001,81032,8103,'Terminal Centro','F'),
 (8000101,8000101,81061,8106,'100','F'),(8000102,8000101,81062,8106,'LINHA 100','F'),
 (8000111,8000111,81061,8106,'200','F'),(8000112,8000111,81062,8106,'LINHA 200','F') on conflict do nothing;
insert into tabelas_verticais values (8106,'CAD_LINHAS',1,'F',80,'F'),(8107,'CAD_TABELAS',1,'F',80,'F'),(8108,'MOTORISTASIMP',1,'F',80,'F'),(8109,'COBRADORESIMP',1,'F',80,'F') on conflict do nothing;
insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values
 (81019,8101,'TIPOVEICULO',8,'F','F','T','F','F'),(81010,8101,'VIAGENS',6,'F','F','T','F','F'),(81009,8101,'CODIGOVEICULO',8,'F','F','T','F','F'),
 (81061,8106,'CODIGO',8,'T','F','T','F','F'),(81062,8106,'DESCRICAO',8,'F','F','T','F','F'),
 (81071,8107,'CODIGO',8,'T','F','T','F','F'),(81072,8107,'CODIGOLINHA',8,'T','F','T','F','F'),
 (81081,8108,'CODIGOLINHA',8,'T','F','T','F','F'),(81082,8108,'CODIGOMOTORISTA',8,'T','F','T','F','F'),(81083,8108,'APELIDOMOTORISTA',8,'F','F','T','F','F'),
 (81084,8108,'ENTRADAPREVISTA',5,'T','F','T','F','F'),(81085,8108,'SAIDAPREVISTA',5,'T','F','T','F','F'),
 (81091,8109,'CODIGOLINHA',8,'T','F','T','F','F'),(81092,8109,'CODIGOCOBRADOR',8,'T','F','T','F','F'),(81093,8109,'APELIDOCOBRADOR',8,'F','F','T','F','F'),
 (81094,8109,'ENTRADAPREVISTA',5,'T','F','T','F','F'),(81095,8109,'SAIDAPREVISTA',5,'T','F','T','F','F') on conflict do nothing;
insert into tab_vert_scripts values (8101,8101,1,'Planejamento',convert_to('PluginImportacaoPeldavik.dll, PluginImportacaoPeldavik','UTF8'),'F') on conflict do nothing;
insert into empresas (codigo, gmt_default) values (80,-3) on conflict do nothing;
insert into operacoes values (8101,'OPERACAO 8101',80,'F') on conflict do nothing;
insert into gruposcontrole values (8101,'F') on conflict do nothing;
insert into operacoes_tecnologia values (8101,8101) on conflict do nothing;
insert into veiculos (codigo,codigoempresa,identificador,descricao,placa,utiliza_operacao_temporeal,apagado) values (8101,80,'V8101','VEICULO 8101','AAA8101','F','F') on conflict do nothing;
insert into gruposcontrole_veiculos values (8101,8101,8101,8101) on conflict do nothing;
insert into formas (codigo,codigoempresa,descricao,centro_latitude,centro_longitude,apagado,tipo,raio) values (8000001,80,'Terminal Centro',-23550500,-46633300,'F',3,100) on conflict do nothing;
insert into tab_vert_rep_formas values (8000001,8000001,8000001,'F') on conflict do nothing;
insert into vinculacoes_tabelas values (8101) on conflict do nothing;
insert into vinculacoes_agrupamentos values (8101,8101,'F') on conflict do nothing;
insert into vinculacoes_registros (codigo,codigo_vinculacao_agrupamento,codigo_registro_pai,codigo_grupo_filho,apagado) values
 (8101,8101,8101,8000101,'F'),(8102,8101,8101,8000111,'F') on conflict do nothing;");

            // Saved before any Definir call, so the values restored later are the ones from before
            // the test.
            foreach (var chave in Chaves)
                m_Anteriores[chave] = System.Configuration.ConfigurationManager.AppSettings[chave];

            // A unique directory per instance keeps each test's plan file apart.
            m_Dir = Path.Combine(Path.GetTempPath(), "plan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Dir);
            File.WriteAllText(Path.Combine(m_Dir, "plano.json"), Plano);

            int porta;
            // Port 0 lets the operating system pick a free port. The listener is stopped right
            // away so the child process can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();

            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' directory until it reaches a folder that contains
            // "stubs".
            while (!Directory.Exists(Path.Combine(raiz, "stubs")))
                raiz = Path.GetDirectoryName(raiz);
            // Runs RoutesApi.exe under mono and passes the port, the plan path and the token as
            // arguments. Standard output is redirected so the event handler below can read it.
            m_Api = new Process()
            {
                StartInfo = new ProcessStartInfo("mono", $"\"{Path.Combine(raiz, "stubs", "RoutesApi", "bin", "Debug", "RoutesApi.exe")}\" {porta} \"{Path.Combine(m_Dir, "plano.json")}\" {Token}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            var pronto = new ManualResetEventSlim();
            // The first output event sets the event, and so does the null event at end of stream.
            // The wait therefore ends once the child prints anything or closes its output. Setting
            // it again on later lines has no effect.
            m_Api.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_SaidaApi) m_SaidaApi.Add(e.Data); pronto.Set(); };
            m_Api.Start();
            m_Api.BeginOutputReadLine();
            // If nothing is printed within 30 seconds, construction fails and the test does not
            // run.
            Assert.True(pronto.Wait(30000), "RoutesApi não iniciou");

            BancoTeste.Definir("Empresa", "80");
            BancoTeste.Definir("Empresa_Planejamento", "80");
            BancoTeste.Definir("UtilizaPlanejamentoRoutes", "true");
            BancoTeste.Definir("UtilizaPlanejamentoColeta", "false");
            // The URL is built from the port picked above, so it matches the child process of this
            // instance.
            BancoTeste.Definir("UrlApi", $"http://127.0.0.1:{porta}/api/rotas");
            BancoTeste.Definir("TokenRoutes", Token);
            BancoTeste.Definir("CodigoTabelaVerticalTerminais", "8103");
            BancoTeste.Definir("CampoCodigoTerminais", "81031");
            BancoTeste.Definir("CodigoCampoDescricaoTerminais", "81032");
            // Stop radii below 30 are raised to 30. Stop 503's planned radius of 20 becomes 30,
            // while 502's radius of 50 is kept, as the expected terminal strings show.
            BancoTeste.Definir("RaioMinimoFormasIntegracao", "30");
            // Each pair is split at '=' into key and value, so no value here may contain '='.
            foreach (var par in new[] { "CodigoTabelaLinhasLote=8101", "CodigoTabelaTerminaisLote=8102", "CodigoTabelaMotoristasLote=8108", "CodigoTabelaCobradoresLote=8109",
                                        "CodigoTabelaTerminaisSistema=8103", "TabelasVerticais.Linhas.Tabela=8106", "TabelasVerticais.Linhas.CampoCodigo=81061",
                                        "TabelasVerticais.Linhas.CampoDescricao=81062", "TabelasVerticais.Tabelas.Tabela=8107", "TabelasVerticais.Tabelas.CampoCodigo=81071",
                                        "TabelasVerticais.Tabelas.CampoCodigoLinha=81072", "TabelasVerticais.ListaNegra.Tabela=-1", "CodigoVinculacaoLinhasOperacoes=8101" })
                BancoTeste.Definir(par.Split('=')[0], par.Split('=')[1]);
            // Registered last, so only messages logged during the test are captured.
            Logger.Registrar(this);
        }

        public void Dispose()
        {
            // The logger is removed first, so no messages are added while the object is torn down.
            Logger.Remover(this);
            foreach (var par in m_Anteriores)
                BancoTeste.Definir(par.Key, par.Value);
            // Kill throws InvalidOperationException when the process has already exited, and that
            // case is ignored.
            try { m_Api.Kill(); m_Api.WaitForExit(5000); } catch (InvalidOperationException) { }
            m_Api.Dispose();
            // Runs after the process is stopped, so the plan file is no longer in use.
            Directory.Delete(m_Dir, true);
        }

        /// <summary>
        /// Keeps messages of every level, and Logou matches on their endings.
        /// </summary>
        void ILogger.Log(LogLevel level, string message) { lock (m_Log) m_Log.Add(message); }
        void ILogger.Assert(string message) { }

        /// <summary>
        /// The stored records of one table in one batch, "v1|v2|…" per record, joined by ";".
        /// </summary>
        static string Registros(int controle, int tabela)
        {
            // Groups repository rows by codigo_grupo. For each row it takes the first non-null
            // value among string, formatted datetime, integer and float. Values are joined with
            // '|' in repository-code order and records with ';' in group order. For example, trip
            // T1's record becomes "T1|100|01|1|…|7001". With no rows, string_agg yields null.
            return (string)BancoTeste.Valor($@"select string_agg(x, ';' order by g) from (
                select codigo_grupo g, string_agg(coalesce(valor_string, to_char(valor_datetime, 'DD/MM/YYYY HH24:MI'), valor_inteiro::text, valor_float::text), '|' order by codigo) x
                from tab_vert_repositorio where codigo_controle = {controle} and codigo_tabela = {tabela} group by codigo_grupo) s");
        }

        /// <summary>
        /// The registered terminal with this code: "code|description|radius of each shape".
        /// </summary>
        static string Terminal(string codigo)
        {
            // For each group whose field 81031 holds the code, joins that value with field 81032
            // of the same group and with "radius:identifier" for each linked shape. Registered
            // terminal 501 is expected with an empty shape part.
            return (string)BancoTeste.Valor($@"select string_agg(t.valor_string || '|' || d.valor_string || '|' ||
                coalesce((select string_agg(f.raio::text || ':' || f.identificador, ',') from tab_vert_rep_formas rf join formas f on f.codigo = rf.codigo_forma where rf.codigo_grupo = t.codigo_grupo), ''), ';')
                from tab_vert_repositorio t join tab_vert_repositorio d on d.codigo_grupo = t.codigo_grupo and d.codigo_campo = 81032
                where t.codigo_campo = 81031 and t.valor_string = '{codigo}'");
        }

        static string Grupo(string codigo)
        {
            // Group codes of created terminals are assigned at run time, so the expected strings
            // are built from this query rather than from fixed numbers.
            return BancoTeste.Valor($"select codigo_grupo from tab_vert_repositorio where codigo_campo = 81031 and valor_string = '{codigo}'").ToString();
        }

        bool Logou(string fim)
        {
            // Matches on the end of each message, so a logged message may carry any prefix before
            // the text checked.
            lock (m_Log) return m_Log.Any(x => x.EndsWith(fim));
        }

        int Chamadas()
        {
            // Counts the POST requests the child has reported so far. Comparing two counts shows
            // whether a batch called the API.
            lock (m_SaidaApi) return m_SaidaApi.Count(x => x.StartsWith("POST"));
        }

        [Fact]
        public void LoteDeLinhasTomaParadasDoPlanejamento()
        {
            // Batch 8001 sends trips T1 and T2, which match plan routes 7001 and 7002. Their sent
            // stops 999 and 998 are expected to be replaced by the plan's stops.
            var r = Enviar(8001,
                Tabela("LINHASTABELAIMP", CamposLinhas.Concat(new[] { "TIPOVEICULO", "VIAGENS", "CODIGOVEICULO" }).ToArray(),
                                          new[] { "T1", "100", "01", "1", "10/03/2026 00:00:00", "enviada 1", "0", "ONIBUS", "1", "V8101" },
                                          new[] { "T2", "200", "02", "1", "10/03/2026 00:00:00", "enviada 2", "0", "ONIBUS", "1", "V8101" }),
                Tabela("LINHASTERMINAISIMP", CamposTerminais, new[] { "T1", "999", "10/03/2026 05:00:00", "10/03/2026 05:05:00", "velho 1" },
                                                              new[] { "T2", "998", "10/03/2026 07:00:00", "10/03/2026 07:05:00", "velho 2" }));

            Assert.True(r.Sucesso, r.MensagemErro);
            // The child reports how many routes a request asked for and how many it found in the
            // plan.
            lock (m_SaidaApi) Assert.Contains("POST /api/rotas: 2 rotas enviadas, 2 encontradas no plano", m_SaidaApi);
            // Each sent description is replaced by the plan's, and the route code (7001, 7002) is
            // stored as the last value, in CODIGOROUTES.
            Assert.Equal("T1|100|01|1|10/03/2026 00:00|Linha 100 Centro-Bairro|0|ONIBUS|1|V8101|7001;T2|200|02|1|10/03/2026 00:00|Linha 200 Bairro-Estacao|0|ONIBUS|1|V8101|7002",
                         Registros(r.IdentificadorLote, 8101));
            // Stops moved onto DATAEXECUCAO; the one after midnight goes to the next day.
            Assert.Equal("T1|501|10/03/2026 23:30|10/03/2026 23:40|Terminal Centro;T1|502|11/03/2026 00:20|11/03/2026 00:25|Terminal Bairro;" +
                         "T2|502|10/03/2026 06:00|10/03/2026 06:05|Terminal Bairro;T2|503|10/03/2026 06:50|10/03/2026 06:55|Estacao Norte",
                         Registros(r.IdentificadorLote, 8102));
            // 501 was registered; 502 (in both trips) and 503 are created once, radius at least 30.
            Assert.Equal("501|Terminal Centro|", Terminal("501"));
            // Terminal 502 is created once, even though both trips use it. It keeps its planned
            // radius of 50, and the shape identifier is the terminal's group code.
            Assert.Equal("502|Terminal Bairro|50:" + Grupo("502"), Terminal("502"));
            Assert.Equal("503|Estacao Norte|30:" + Grupo("503"), Terminal("503"));
            // PluginImportacaoPeldavik: each trip's link between the terminals' groups, with the
            // plan's itinerary in order, in millionths of a degree whatever the digits of the
            // degrees.
            Assert.Equal($"{Grupo("501")}>{Grupo("502")}:-23550500 -46633300,-23560100 -46640200", Enlace("T1"));
            // The plan latitude -8.0612345 is stored as -8061234. The millionths are kept and the
            // remaining fraction is dropped, and the result does not depend on how many integer
            // digits the degrees have.
            Assert.Equal($"{Grupo("502")}>{Grupo("503")}:-23601200 -46680100,-8061234 -34910000", Enlace("T2"));
        }

        [Fact]
        public void LoteQueAApiRecusaNaoTomaOsItinerariosDoAnterior()
        {
            var campos = CamposLinhas.Concat(new[] { "TIPOVEICULO", "VIAGENS", "CODIGOVEICULO" }).ToArray();
            // Batch 8010 is sent with the right token, so route 200 table 02 is looked up in the
            // plan along with its itinerary.
            Assert.True(Enviar(8010, Tabela("LINHASTABELAIMP", campos, new[] { "X1", "200", "02", "1", "10/03/2026 00:00:00", "x", "0", "ONIBUS", "1", "V8101" }),
                                     Tabela("LINHASTERMINAISIMP", CamposTerminais, new[] { "X1", "999", "10/03/2026 05:00:00", "10/03/2026 05:05:00", "x" })).Sucesso);
            // With a wrong token the next batch's lookup fails with Unauthorized.
            BancoTeste.Definir("TokenRoutes", "outro");
            // Trip X2 uses table 07, which the plan does not hold, and brings its own stops 502
            // and 503.
            var r = Enviar(8011, Tabela("LINHASTABELAIMP", campos, new[] { "X2", "200", "07", "1", "10/03/2026 00:00:00", "x", "0", "ONIBUS", "1", "V8101" }),
                                 Tabela("LINHASTERMINAISIMP", CamposTerminais, new[] { "X2", "502", "10/03/2026 10:00:00", "10/03/2026 10:05:00", "a" },
                                                                               new[] { "X2", "503", "10/03/2026 11:00:00", "10/03/2026 11:05:00", "b" }));

            Assert.True(r.Sucesso, r.MensagemErro);
            // The link 502>503 of the second trip, without the itinerary of the first batch's plan.
            Assert.Equal($"{Grupo("502")}>{Grupo("503")}:", Enlace("X2"));
        }

        /// <summary>
        /// The link of the trip's planning line: "start group>end group:lat long,…" in sequence.
        /// </summary>
        static string Enlace(string viagem)
        {
            // Finds the links of lines whose linhas_tabelas row for company 80 has the trip as its
            // client integration identifier. Each link is written as "start group>end group:"
            // followed by its points ordered by sequence, or by nothing when it has no points.
            return (string)BancoTeste.Valor($@"select string_agg(e.codigogrupoentidadeini || '>' || e.codigogrupoentidadefim || ':' ||
                coalesce((select string_agg(i.latitude || ' ' || i.longitude, ',' order by i.sequencia) from linhas_enlaces_itinerarios i where i.codigoenlace = e.codigo), ''), ';')
                from linhas_enlaces e join linhas_tabelas lt on lt.codigo_linha = e.codigolinha
                where lt.codigo_empresa = 80 and lt.identificador_integra_cliente = '{viagem}'");
        }

        [Fact]
        public void SemPlanejamentoOLoteEntraComoEnviado()
        {
            // Factories build a new table for each send, so no batch shares table objects with
            // another.
            Func<string, TabelaExportacao> linhas = linha => Tabela("LINHASTABELAIMP", CamposLinhas, new[] { "U1", linha, "01", "1", "10/03/2026 00:00:00", "enviada", "0" });
            Func<TabelaExportacao> terminais = () => Tabela("LINHASTERMINAISIMP", CamposTerminais, new[] { "U1", "999", "10/03/2026 05:00:00", "10/03/2026 05:05:00", "velho" });
            const string enviadas = "U1|100|01|1|10/03/2026 00:00|enviada|0";
            const string paradas = "U1|999|10/03/2026 05:00|10/03/2026 05:05|velho";

            // A wrong token: the API answers 401.
            BancoTeste.Definir("TokenRoutes", "outro");
            // Batch 8002 hits Unauthorized. The failure is logged, the batch still succeeds and
            // its records are stored exactly as sent.
            var r = Enviar(8002, linhas("100"), terminais());
            Assert.True(r.Sucesso, r.MensagemErro);
            Assert.True(Logou("Falha ao buscar Planejamento na Api Dalnolia: Unauthorized "));
            Assert.Equal(enviadas, Registros(r.IdentificadorLote, 8101));
            Assert.Equal(paradas, Registros(r.IdentificadorLote, 8102));

            // A trip the plan does not hold: {"rota":null}.
            BancoTeste.Definir("TokenRoutes", Token);
            r = Enviar(8003, linhas("900"), terminais());
            Assert.True(Logou("Falha ao buscar Planejamento na Api Dalnolia: OK {\"rota\":null}"));
            Assert.Equal(enviadas.Replace("|100|", "|900|"), Registros(r.IdentificadorLote, 8101));
            Assert.Equal(paradas, Registros(r.IdentificadorLote, 8102));

            // A stop record that cannot register its terminal (no terminal value) fails the batch.
            BancoTeste.Definir("TokenRoutes", "outro");
            // The stop record carries only the trip value, and with the wrong token no plan
            // replaces it. The batch then fails with InvalidOperationException.
            r = Enviar(8009, linhas("100"), Tabela("LINHASTERMINAISIMP", CamposTerminais, new[] { "U1" }));
            Assert.Equal("Erro no recebimento do lote: InvalidOperationException", r.MensagemErro);
            // The expected value is 0L because count(*) returns a bigint. No integracao_controle
            // row exists for the failed batch.
            Assert.Equal(0L, BancoTeste.Valor("select count(*) from integracao_controle where lote = 8009"));
            BancoTeste.Definir("TokenRoutes", Token);

            // A vehicle change in the batch: the API is not called.
            int chamadas = Chamadas();
            // A batch that includes TROCAVEICULOIMP makes no POST, so the count stays the same and
            // the sent stops are kept.
            r = Enviar(8004, linhas("100"), terminais(), Tabela("TROCAVEICULOIMP", new[] { "CODIGOLINHA", "CODIGOVEICULO" }, new[] { "100", "V1" }));
            Assert.True(r.Sucesso, r.MensagemErro);
            Assert.Equal(chamadas, Chamadas());
            Assert.Equal(paradas, Registros(r.IdentificadorLote, 8102));
        }

        [Fact]
        public void EmModoColetaOTerminalEOCodigoIntegracao()
        {
            // Collection mode replaces Routes mode for this test. Both settings are in Chaves, so
            // Dispose restores them.
            BancoTeste.Definir("UtilizaPlanejamentoRoutes", "false");
            BancoTeste.Definir("UtilizaPlanejamentoColeta", "true");
            // Only the line table is sent, so every stop comes from the plan.
            var r = Enviar(8005, Tabela("LINHASTABELAIMP", CamposLinhas, new[] { "V2", "200", "02", "1", "10/03/2026 00:00:00", "enviada", "0" }));

            Assert.True(r.Sucesso, r.MensagemErro);
            // In this mode the stop's terminal is its codigoIntegracao (C502, C503) instead of the
            // numeric code.
            Assert.Equal("V2|C502|10/03/2026 06:00|10/03/2026 06:05|Terminal Bairro;V2|C503|10/03/2026 06:50|10/03/2026 06:55|Estacao Norte",
                         Registros(r.IdentificadorLote, 8102));
            // C503 is created with the minimum radius of 30, and its shape identifier is C503
            // itself, not a group code.
            Assert.Equal("C503|Estacao Norte|30:C503", Terminal("C503"));
        }

        [Fact]
        public void VariasTabelasDeLinhasERotasSemParadas()
        {
            // Three LINHASTABELAIMP tables become one; the route the plan holds without stops
            // takes its code and description and keeps the stops sent (one with code 0 takes only the
            // description); DELTAINICIO shifts the plan's stops (900 s); a trip the plan does not
            // hold stays as sent.
            var r = Enviar(8006,
                Tabela("LINHASTABELAIMP", CamposLinhas, new[] { "W3", "300", "03", "1", "10/03/2026 00:00:00", "enviada 3", "0" }),
                Tabela("LINHASTABELAIMP", CamposLinhas, new[] { "W4", "400", "04", "1", "10/03/2026 00:00:00", "enviada 4", "900" }),
                Tabela("LINHASTABELAIMP", CamposLinhas, new[] { "W9", "900", "09", "1", "10/03/2026 00:00:00", "enviada 9", "0" },
                                                        new[] { "W5", "310", "05", "1", "10/03/2026 00:00:00", "enviada 5", "0" }),
                Tabela("LINHASTERMINAISIMP", CamposTerminais, new[] { "W3", "997", "10/03/2026 05:00:00", "10/03/2026 05:05:00", "velho 3" }));

            Assert.True(r.Sucesso, r.MensagemErro);
            Assert.Equal("W3|300|03|1|10/03/2026 00:00|Linha 300 sem paradas|0|7003;W4|400|04|1|10/03/2026 00:00|Linha 400|900|7004;W9|900|09|1|10/03/2026 00:00|enviada 9|0;" +
                         "W5|310|05|1|10/03/2026 00:00|Linha 310 sem codigo|0", Registros(r.IdentificadorLote, 8101));
            // Route 7004's stops shift by W4's DELTAINICIO of 900 seconds. For example, 08:00 and
            // 08:10 become 08:15 and 08:25, and 09:00 and 09:05 become 09:15 and 09:20. W3, W9 and
            // W5 get no stops from the plan.
            Assert.Equal("W3|997|10/03/2026 05:00|10/03/2026 05:05|velho 3;W4|601|10/03/2026 08:15|10/03/2026 08:25|Terminal Sul;W4|602|10/03/2026 09:15|10/03/2026 09:20|Terminal Oeste",
                         Registros(r.IdentificadorLote, 8102));
            // The new terminal's shape in millionths of a degree, whatever the digits of its degrees.
            Assert.Equal("-8050000 -34900000", BancoTeste.Valor("select f.centro_latitude || ' ' || f.centro_longitude from formas f join tab_vert_rep_formas rf on rf.codigo_forma = f.codigo where rf.codigo_grupo = " + Grupo("602")));
        }
    }
}
