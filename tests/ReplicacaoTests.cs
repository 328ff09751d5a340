/*
 * Runs integration tests of batch replication between two running copies of the importer service.
 * SegundaInstancia is an xUnit class fixture that does the setup. It creates a second PostgreSQL
 * database from the schema and gives both databases the same test table. It then copies the build
 * output to a temporary folder, rewrites that copy's config, starts it under mono and waits until
 * its WSDL answers. ReplicacaoTests sends batches through ImportadorHorizontal in this process,
 * switching the AtivarReplicacao setting for each call. It then polls the second database and
 * compares stored values between the two.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Xml.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using Npgsql;
using Xunit;

namespace Importador.Tests
{
    /// <summary>
    /// The second service: ImportadorDA.exe of this build copied to its own folder, with its own
    /// database (the test database's name + "_replica") and listening on the Basic URL that the
    /// replication client endpoint names. The first service is the service class in this process.
    /// </summary>
    public class SegundaInstancia : IDisposable
    {
        /// <summary>
        /// Connection string of the replica database, read by the tests to query what the second
        /// instance stored.
        /// </summary>
        public readonly string Conexao;
        private readonly Process m_Processo;
        private readonly string m_Pasta;

        public SegundaInstancia()
        {
            // The replica's connection string is derived from BancoTeste.Conexao, so the test
            // database setup runs first.
            BancoTeste.Iniciar();
            var builder = new NpgsqlConnectionStringBuilder(BancoTeste.Conexao);
            string banco = builder.Database + "_replica";
            // Dropping and creating a database needs a connection to another database, so the
            // statement runs against postgres. Dropping first lets a rerun start from an empty
            // replica.
            builder.Database = "postgres";
            Executar(builder.ConnectionString, "drop database if exists " + banco + "; create database " + banco);
            builder.Database = banco;
            Conexao = builder.ConnectionString;
            string raiz = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the bin folder until one holding database/schema.sql is found. If none
            // exists, the directory eventually becomes null and Path.Combine throws.
            while (!File.Exists(Path.Combine(raiz, "database", "schema.sql")))
                raiz = Path.GetDirectoryName(raiz);
            Executar(Conexao, File.ReadAllText(Path.Combine(raiz, "database", "schema.sql")));
            // Both databases get the same table 7001 with fields 7011 CODIGO and 7012 VALOR, so
            // field codes can be compared directly in Repositorio.
            foreach (string c in new[] { BancoTeste.Conexao, Conexao })
                Executar(c, "insert into tabelas_verticais values (7001,'REPLMESTRE',1,'F',2,'F');" +
                    "insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values " +
                    "(7011,7001,'CODIGO',8,'T','F','T','F','F'),(7012,7001,'VALOR',6,'F','F','T','F','F')");

            // The bin directory copied to a second folder, its config pointed at the second database and URL.
            string origem = AppDomain.CurrentDomain.BaseDirectory;
            // A GUID in the folder name keeps concurrent or leftover runs apart; Dispose deletes
            // this folder.
            string pasta = m_Pasta = Path.Combine(Path.GetTempPath(), "importador_replica_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            // Only the DLLs and the executable are copied, because the config is written
            // separately below with changed values.
            foreach (string f in Directory.GetFiles(origem, "*.dll").Concat(new[] { Path.Combine(origem, "ImportadorDA.exe") }))
                File.Copy(f, Path.Combine(pasta, Path.GetFileName(f)));
            var cliente = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            // The address of the first client endpoint in this process's config. The second
            // instance is made to listen there, so replicated batches reach it. The Flat and RPC
            // URLs are this address with "Ws" and "RPC" appended.
            string url = cliente.Endpoints[0].Address.ToString();
            XDocument config = XDocument.Load(Path.Combine(origem, "ImportadorDA.exe.config"));
            var valores = new Dictionary<string, string>() {
                { "CaminhoConnection", Conexao }, { "UrlServico", url }, { "UrlServicoFlat", url + "Ws" },
                { "UrlServicoRPC", url + "RPC" }, { "AtivarReplicacao", "false" } };
            // Only add elements already present with one of these keys are changed; keys the
            // config lacks are not added.
            foreach (XElement add in config.Root.Element("appSettings").Elements("add"))
                if (valores.ContainsKey((string)add.Attribute("key")))
                    add.SetAttributeValue("value", valores[(string)add.Attribute("key")]);
            config.Save(Path.Combine(pasta, "ImportadorDA.exe.config"));

            // Both output streams are redirected and read asynchronously, so the child never
            // stalls on a full pipe.
            var info = new ProcessStartInfo("mono", "ImportadorDA.exe") { WorkingDirectory = pasta, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            m_Processo = Process.Start(info);
            m_Processo.BeginOutputReadLine();
            m_Processo.BeginErrorReadLine();
            // The instance counts as started once url?wsdl can be opened; a WebException means it
            // is not listening yet.
            bool iniciada = Esperar(() =>
            {
                try { using (new WebClient().OpenRead(url + "?wsdl")) return true; }
                catch (WebException) { return false; }
            });
            // A constructor that throws leaves no object for the test framework to dispose, so the
            // process is killed here before the assertion fails.
            if (!iniciada)
                Dispose();
            Assert.True(iniciada, "A segunda instância não iniciou em " + url);
        }

        public void Dispose()
        {
            if (!m_Processo.HasExited)
                m_Processo.Kill();
            // Waits at most 5 s for exit. A failed folder delete is ignored so cleanup never
            // throws.
            m_Processo.WaitForExit(5000);
            try { Directory.Delete(m_Pasta, true); } catch (IOException) { }
        }

        /// <summary>
        /// Waits up to 60 s for the condition.
        /// </summary>
        public bool Esperar(Func<bool> condicao)
        {
            // Checks the condition before each 250 ms sleep and gives up after 60 s, or as soon as
            // the second process has exited.
            for (DateTime fim = DateTime.Now.AddSeconds(60); DateTime.Now < fim && !m_Processo.HasExited; Thread.Sleep(250))
                if (condicao())
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the first column of the first row as a string, so a count(*) comes back as, for
        /// example, "1".
        /// </summary>
        public static string Valor(string conexao, string sql)
        {
            using (var c = new NpgsqlConnection(conexao))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                    return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        private static void Executar(string conexao, string sql)
        {
            using (var c = new NpgsqlConnection(conexao))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                    cmd.ExecuteNonQuery();
            }
        }
    }

    public class ReplicacaoTests : IClassFixture<SegundaInstancia>
    {
        private readonly SegundaInstancia m_Segunda;

        public ReplicacaoTests(SegundaInstancia segunda)
        {
            BancoTeste.Iniciar();
            m_Segunda = segunda;
        }

        /// <summary>
        /// Sets AtivarReplicacao only for this call; the finally block resets it even if EnviarLote
        /// throws. Batch 7001, for example, sends rows (R7001, "1,5") and (S7001, "2,25").
        /// </summary>
        private static LoteResult Enviar(int codigoLote, bool replicar)
        {
            BancoTeste.Definir("AtivarReplicacao", replicar ? "true" : "false");
            try
            {
                var tabela = new TabelaExportacao() { Descricao = "REPLMESTRE", Campos = new List<string>() { "CODIGO", "VALOR" }, Registros = new List<RegistroTabela>() };
                foreach (var v in new[] { new[] { "R" + codigoLote, "1,5" }, new[] { "S" + codigoLote, "2,25" } })
                    tabela.Registros.Add(new RegistroTabela() { Valores = new List<ValorCampo>() { new ValorCampo() { Sequencia = 1, Valor = v[0] }, new ValorCampo() { Sequencia = 2, Valor = v[1] } } });
                return new ImportadorHorizontal().EnviarLote(new LoteExportacao() { CodigoLote = codigoLote, Tabelas = new List<TabelaExportacao>() { tabela } });
            }
            finally
            {
                BancoTeste.Definir("AtivarReplicacao", null);
            }
        }

        private static string Repositorio(string conexao, int lote)
        {
            // Concatenates field=value pairs in row-code order for the batch's control record.
            // VALOR is stored as a float and printed with a dot, so "1,5" reads 7012=1.5.
            return SegundaInstancia.Valor(conexao, "select string_agg(r.codigo_campo || '=' || coalesce(r.valor_string, r.valor_float::text), ';' order by r.codigo) " +
                "from tab_vert_repositorio r join integracao_controle c on c.codigo = r.codigo_controle where c.lote = " + lote);
        }

        [Fact]
        public void LoteRecebidoEGravadoTambemNaSegundaInstancia()
        {
            Assert.True(Enviar(7001, true).Sucesso);
            // Replication reaches the second instance some time after EnviarLote returns, so the
            // control row is polled for.
            Assert.True(m_Segunda.Esperar(() => SegundaInstancia.Valor(m_Segunda.Conexao, "select count(*) from integracao_controle where lote = 7001") == "1"));
            Assert.Equal("7011=R7001;7012=1.5;7011=S7001;7012=2.25", Repositorio(BancoTeste.Conexao, 7001));
            // Identical strings mean the same fields and values in the same order on both
            // databases.
            Assert.Equal(Repositorio(BancoTeste.Conexao, 7001), Repositorio(m_Segunda.Conexao, 7001));
        }

        [Fact]
        public void ComReplicacaoDesligadaNadaChegaASegunda()
        {
            Assert.True(Enviar(7002, false).Sucesso);
            // Batches go out in the order they are queued: once 7003 has reached the second, 7002 would have too.
            Assert.True(Enviar(7003, true).Sucesso);
            Assert.True(m_Segunda.Esperar(() => SegundaInstancia.Valor(m_Segunda.Conexao, "select count(*) from integracao_controle where lote = 7003") == "1"));
            // Checked only after 7003 arrived, so the zero count for 7002 is not a timing
            // artefact.
            Assert.Equal("0", SegundaInstancia.Valor(m_Segunda.Conexao, "select count(*) from integracao_controle where lote = 7002"));
            // Shows batch 7002 was still stored locally with replication off.
            Assert.Equal("1", SegundaInstancia.Valor(BancoTeste.Conexao, "select count(*) from integracao_controle where lote = 7002"));
        }

        [Fact]
        public void MensagemInvalidaVoltaComoFalhaSemDetalhesInternos()
        {
            // The program's own host (the second instance): a batch code that is not a number.
            var cliente = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            var web = new WebClient();
            web.Headers["Content-Type"] = "text/xml; charset=utf-8";
            web.Headers["SOAPAction"] = "\"http://grupoinlog.com/IServicoImportadorHorizontal/EnviarLote\"";
            // Posts a raw SOAP request whose CodigoLote is "abc" to the endpoint address. The
            // error status surfaces as a WebException whose response body is read next.
            var erro = Assert.Throws<WebException>(() => web.UploadString(cliente.Endpoints[0].Address, "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                "<EnviarLote xmlns=\"http://grupoinlog.com\"><lote xmlns:a=\"http://schemas.datacontract.org/2004/07/ImportadorDA.Contract\"><a:CodigoLote>abc</a:CodigoLote></lote></EnviarLote></s:Body></s:Envelope>"));
            string resposta = new StreamReader(erro.Response.GetResponseStream()).ReadToEnd();
            Assert.Contains("Fault>", resposta);
            // The fault body must not carry a server stack trace.
            Assert.DoesNotContain("StackTrace", resposta);
        }
    }
}
