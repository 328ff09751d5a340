using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Importador.Common;
using ImportadorDA.Config;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Importador.Tests
{
    /// <summary>
    /// The database the tests use, made anew from database/schema.sql on first use, and the
    /// process set up as Program.Main does (PostgreSQL, pt-BR culture). IMPORTADOR_TESTE_BD
    /// names the connection; the default is database importador_teste on 127.0.0.1.
    /// </summary>
    public static class BancoTeste
    {
        private static bool s_Iniciado;
        private static readonly object s_Lock = new object();

        public static string Conexao
        {
            get
            {
                return Environment.GetEnvironmentVariable("IMPORTADOR_TESTE_BD")
                    ?? "Host=127.0.0.1;Port=5432;Database=importador_teste;Username=importador;Password=importador";
            }
        }

        public static void Iniciar()
        {
            lock (s_Lock)
            {
                var cultura = new CultureInfo("pt-BR");
                CultureInfo.DefaultThreadCurrentCulture = cultura;
                Thread.CurrentThread.CurrentCulture = cultura;
                if (s_Iniciado)
                    return;
                var builder = new NpgsqlConnectionStringBuilder(Conexao);
                string banco = builder.Database;
                builder.Database = "postgres";
                using (var c = new NpgsqlConnection(builder.ConnectionString))
                {
                    c.Open();
                    Executar(c, "drop database if exists " + banco);
                    Executar(c, "create database " + banco);
                }
                string raiz = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(raiz, "database", "schema.sql")))
                    raiz = Path.GetDirectoryName(raiz);
                using (var c = new NpgsqlConnection(Conexao))
                {
                    c.Open();
                    Executar(c, File.ReadAllText(Path.Combine(raiz, "database", "schema.sql")));
                }
                CommonConfig.bd = new BancoDados() { isFirebird = false, ConexaoBanco = Conexao };
                Configuracao.ConexaoFisica = Conexao;
                s_Iniciado = true;
            }
        }

        public static void Executar(string sql)
        {
            using (var c = new NpgsqlConnection(Conexao))
            {
                c.Open();
                Executar(c, sql);
            }
        }

        public static object Valor(string sql)
        {
            using (var c = new NpgsqlConnection(Conexao))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c))
                    return cmd.ExecuteScalar();
            }
        }

        private static void Executar(NpgsqlConnection c, string sql)
        {
            using (var cmd = new NpgsqlCommand(sql, c))
                cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes an appSettings value for this process, as an edited config file would.
        /// </summary>
        public static void Definir(string chave, string valor)
        {
            // Mono builds a new collection from the appSettings section on every read of
            // AppSettings, so there the cached section itself is changed.
            object sistema = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            var configuracao = sistema?.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(sistema, null) as System.Configuration.Configuration;
            if (configuracao != null)
            {
                var secao = (AppSettingsSection)configuracao.GetSection("appSettings");
                secao.Settings.Remove(chave);
                if (valor != null)
                    secao.Settings.Add(chave, valor);
                return;
            }
            NameValueCollection settings = ConfigurationManager.AppSettings;
            var campo = typeof(NameObjectCollectionBase).GetField("_readOnly", BindingFlags.NonPublic | BindingFlags.Instance)
                     ?? typeof(NameObjectCollectionBase).GetField("readOnly", BindingFlags.NonPublic | BindingFlags.Instance);
            campo.SetValue(settings, false);
            if (valor == null)
                settings.Remove(chave);
            else
                settings[chave] = valor;
        }

        /// <summary>
        /// A table of a batch, each record's values in the order of campos.
        /// </summary>
        public static TabelaExportacao Tabela(string descricao, string[] campos, params string[][] registros)
        {
            return new TabelaExportacao()
            {
                Descricao = descricao,
                Campos = campos.ToList(),
                Registros = registros.Select(r => new RegistroTabela()
                {
                    Valores = r.Select((v, i) => new ValorCampo() { Sequencia = i + 1, Valor = v }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// The same, with the fields and each record's values separated by '|'.
        /// </summary>
        public static TabelaExportacao Tabela(string descricao, string campos, params string[] registros)
        {
            return Tabela(descricao, campos.Split('|'), registros.Select(r => r.Split('|')).ToArray());
        }

        /// <summary>
        /// EnviarLote through the service class, as the program's Basic endpoint runs it.
        /// </summary>
        public static LoteResult Enviar(int codigoLote, params TabelaExportacao[] tabelas)
        {
            return new ImportadorHorizontal().EnviarLote(new LoteExportacao() { CodigoLote = codigoLote, Tabelas = tabelas.ToList() });
        }
    }
}
