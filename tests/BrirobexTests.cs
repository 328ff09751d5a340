/*
 * Checks the sector-identification function in two ways. ImportadorHorizontal.ExecutarFuncao takes
 * parameter names with string values and returns a status, result fields and an error message.
 * PluginIdentificarSetor is also called directly with typed values and a radius. The constructor
 * seeds the function's vertical table, its fields, the script row that names the plugin, and the
 * sectors with their corners. The direct calls read the company code from
 * PluginSharedMemory.Session, which is shared static state.
 */
using System.Collections.Generic;
using ImportadorDA.Service;
using PluginFuncaoBrirobex.Plugin;
using TabelasVerticais.API;
using Xunit;

namespace Importador.Tests
{
    /// <summary>
    /// PluginFuncaoBrirobex's PluginIdentificarSetor through ExecutarFuncao. Two sectors of one
    /// type (SERVICO "SETORTESTE1000") and company 2: 1001 a square from -23.55/-46.64 to
    /// -23.54/-46.63, 1002 the same square 0.02° further north (-23.53 to -23.52); company 3 has
    /// sector 1003 of the same type on 1001's square.
    /// </summary>
    public class BrirobexTests
    {
        /// <summary>
        /// ExecutarFuncao is later called with this name in lower case, so the lookup of the
        /// function name must ignore case.
        /// </summary>
        private const string Funcao = "IDENTIFICARSETOR1000";
        private const string Servico = "SETORTESTE1000";

        public BrirobexTests()
        {
            BancoTeste.Iniciar();
            // Every insert uses on conflict do nothing, because xUnit builds a new instance for
            // each test and this seed runs each time. Corners are stored as degrees times
            // 1,000,000, so -23550000 is -23.55. RAIO is the only field that is not required
            // ('F').
            BancoTeste.Executar(@"
                insert into tabelas_verticais values (1001,'" + Funcao + @"',1,'F',2,'F') on conflict do nothing;
                insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values
                 (1011,1001,'LATITUDE',6,'T','F','T','F','F'),(1012,1001,'LONGITUDE',6,'T','F','T','F','F'),
                 (1013,1001,'PROTOCOLO',8,'T','F','T','F','F'),(1014,1001,'SERVICO',8,'T','F','T','F','F'),
                 (1015,1001,'RAIO',6,'F','F','T','F','F') on conflict do nothing;
                insert into tab_vert_scripts values (1001,1001,1,'setor',convert_to('PluginFuncaoBrirobex.dll, PluginIdentificarSetor','UTF8'),'F') on conflict do nothing;
                insert into setores_tipo values (1001,'F','" + Servico + @"') on conflict do nothing;
                insert into macrosetores values (1001,'Macro Teste','MT','F',2),(1003,'Macro Tres','M3','F',3) on conflict do nothing;
                insert into setores values (1001,'Setor Um','S1','ID-1001',1001,1001,'F'),(1002,'Setor Dois','S2','ID-1002',1001,1001,'F'),(1003,'Setor Tres','S3','ID-1003',1001,1003,'F') on conflict do nothing;
                insert into setores_areas values (1001,1001),(1002,1002),(1003,1003) on conflict do nothing;
                insert into setores_areas_coordenadas values
                 (1001,1001,-23550000,-46640000),(1002,1001,-23540000,-46640000),(1003,1001,-23540000,-46630000),(1004,1001,-23550000,-46630000),
                 (1005,1002,-23530000,-46640000),(1006,1002,-23520000,-46640000),(1007,1002,-23520000,-46630000),(1008,1002,-23530000,-46630000),
                 (1009,1003,-23550000,-46640000),(1010,1003,-23540000,-46640000),(1011,1003,-23540000,-46630000),(1012,1003,-23550000,-46630000)
                 on conflict do nothing;");
        }

        [Fact]
        public void ExecutarFuncaoIdentificaSetorDoPonto()
        {
            // Parameter names are in mixed case. The longitude uses the pt-BR decimal comma set by
            // BancoTeste.Iniciar. RAIO is left out. The point (-23.545, -46.635) lies inside
            // sector 1001's square.
            var r = new ImportadorHorizontal().ExecutarFuncao(Funcao.ToLower(),
                new[] { "latitude", "LONGITUDE", "PROTOCOLO", "SERVICO" }, new[] { "-23.545", "-46,635", "PRT-1000", Servico });

            // Status 1 is success here; the failure cases expect 2.
            Assert.Equal(1, r.Status);
            Assert.Equal(new[] { "MACRO_SETOR_DESCRICAO", "MACRO_SETOR_APELIDO", "SETOR_DESCRICAO", "SETOR_APELIDO", "SETOR_IDENTIFICADOR", "PROTOCOLO" }, r.CamposResultado);
            Assert.Equal(new[] { "Macro Teste", "MT", "Setor Um", "S1", "ID-1001", "PRT-1000" }, r.ValoresResultado);
        }

        [Fact]
        public void ExecutarFuncaoRecusaParametrosInvalidos()
        {
            var servico = new ImportadorHorizontal();
            var nomes = new[] { "LATITUDE", "LONGITUDE", "PROTOCOLO", "SERVICO" };
            // Each entry is keyed by the message it must produce: an unknown function, a missing
            // required SERVICO, an extra COR, a non-numeric LATITUDE, and four names against three
            // values.
            var casos = new Dictionary<string, ImportadorDA.Contract.FuncaoResult>()
            {
                { "A função NAOEXISTE1000 não existe.", servico.ExecutarFuncao("NAOEXISTE1000", new string[0], new string[0]) },
                { "O parâmetro SERVICO da função é obrigatório e deve ser informado.",
                    servico.ExecutarFuncao(Funcao, new[] { "LATITUDE", "LONGITUDE", "PROTOCOLO" }, new[] { "-23.545", "-46.635", "P" }) },
                { "O parâmetro COR não pertence à função.",
                    servico.ExecutarFuncao(Funcao, new[] { "LATITUDE", "LONGITUDE", "PROTOCOLO", "SERVICO", "COR" }, new[] { "-23.545", "-46.635", "P", Servico, "azul" }) },
                { "O valor informado para o parâmetro LATITUDE não é um número real válido(abc).",
                    servico.ExecutarFuncao(Funcao, nomes, new[] { "abc", "-46.635", "P", Servico }) },
                { "O total de parâmetros informados não é igual ao total de valores.",
                    servico.ExecutarFuncao(Funcao, nomes, new[] { "-23.545", "-46.635", "P" }) },
            };
            foreach (var caso in casos)
            {
                Assert.Equal(2, caso.Value.Status);
                // Every message ends in "\r\n".
                Assert.Equal(caso.Key + "\r\n", caso.Value.MensagemErro);
            }
        }

        [Fact]
        public void SetorDentroPertoDaBordaOuFora()
        {
            // Each direct call reads the company from this shared session, so it is set before the
            // calls and put back to 2 at the end.
            PluginSharedMemory.Session["CodigoEmpresa"] = 2;
            // 0.001° (about 111 m) north of sector 1002's northern edge.
            Assert.Equal("ID-1002", Identificar(-23.519, -46.635, 200));
            // A 50 radius does not reach the edge 0.001° away, so no sector is found.
            Assert.Null(Identificar(-23.519, -46.635, 50));
            // Inside 1001 and within the radius of 1002: the containing sector wins.
            Assert.Equal("ID-1001", Identificar(-23.5405, -46.635, 2000));
            // Outside both boxes and far from every edge.
            Assert.Null(Identificar(-23.60, -46.70, 200));
            // Another company asking for the same type on the same day gets its own sectors.
            PluginSharedMemory.Session["CodigoEmpresa"] = 3;
            // Sector 1003 covers the same square as 1001 but belongs to company 3's macrosector,
            // so the result depends on the session company.
            Assert.Equal("ID-1003", Identificar(-23.545, -46.635, 50));
            PluginSharedMemory.Session["CodigoEmpresa"] = 2;
        }

        /// <summary>
        /// Calls the plugin directly, with doubles rather than strings, and returns the found
        /// identifier or null.
        /// </summary>
        private static string Identificar(double latitude, double longitude, double raio)
        {
            using (var plugin = new PluginIdentificarSetor())
            {
                // Iniciar must succeed before Executar is called.
                Assert.True(plugin.Iniciar());
                var resultado = new Dictionary<string, string>();
                string mensagem;
                var parametros = new Dictionary<string, object>()
                {
                    { "LATITUDE", latitude }, { "LONGITUDE", longitude }, { "PROTOCOLO", "P" }, { "SERVICO", Servico }, { "RAIO", raio }
                };
                if (plugin.Executar(parametros, resultado, out mensagem))
                    return resultado["SETOR_IDENTIFICADOR"];
                // A miss must carry exactly this message, so any other failure makes the test fail
                // instead of counting as "no sector".
                Assert.Equal("Setor não encontrado.", mensagem);
                return null;
            }
        }
    }
}
