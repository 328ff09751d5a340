/*
 * Checks how a batch with line and terminal tables is stored when garages are used. The optional
 * garage stops are placed before the first arrival and after the last departure of each line. The
 * helper Enviar switches the garage settings for a single call and then restores them. Terminais
 * reads the stored terminal records back as one string for comparison. Each test uses its own
 * batch number, so the rows it reads are only its own.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using Xunit;
using static Importador.Tests.BancoTeste;

namespace Importador.Tests
{
    /// <summary>
    /// ImportadorController.ExtrairGaragens: tables 9100 (lines) and 9101 (terminals), batches 9100+.
    /// </summary>
    public class GaragensTests
    {
        public GaragensTests()
        {
            BancoTeste.Iniciar();
            // Table 9100 holds, for each line, the exit and return garages and the minutes to add
            // before and after. In table 9101, only the two times use field type 5, and Terminais
            // formats those as HH24:MI.
            BancoTeste.Executar(@"
insert into tabelas_verticais values (9100,'LINHASGAR',1,'F',2,'F'),(9101,'LINHASTERMINAISGAR',1,'F',2,'F') on conflict do nothing;
insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values
 (91001,9100,'CODIGO',8,'T','F','T','F','F'),(91002,9100,'GARAGEMSAIDA',8,'F','F','T','F','F'),(91003,9100,'GARAGEMRECOLHIDA',8,'F','F','T','F','F'),
 (91004,9100,'ACRESCIMOANTES',8,'F','F','T','F','F'),(91005,9100,'ACRESCIMODEPOIS',8,'F','F','T','F','F'),
 (91011,9101,'CODIGOLINHAS',8,'T','F','T','F','F'),(91012,9101,'CODIGOTERMINAL',8,'T','F','T','F','F'),
 (91013,9101,'HORAPREVISTACHEGADA',5,'F','F','T','F','F'),(91014,9101,'HORAPREVISTASAIDA',5,'F','F','T','F','F'),
 (91015,9101,'SENTIDO',8,'F','F','T','F','F') on conflict do nothing;");
        }

        [Fact]
        public void EnviarLoteComGaragensGravaSaidaERecolhidaPorLinha()
        {
            // The terminal rows of L1 and L2 are sent interleaved. The expected result groups them
            // by line, in time order.
            var r = Enviar(9100, true, false, new[] { "L1|G10|G11|15|20", "L2|G20|G21|10|5" }, new[] {
                "L1|T1|10/03/2025 06:30:00|10/03/2025 06:35:00|I", "L2|T4|10/03/2025 07:00:00|10/03/2025 07:02:00|I",
                "L1|T2|10/03/2025 07:00:00|10/03/2025 07:05:00|I", "L2|T5|10/03/2025 07:30:00|10/03/2025 07:32:00|I",
                "L1|T3|10/03/2025 22:30:00|10/03/2025 22:40:00|V", "L2|T6|10/03/2025 08:00:00|10/03/2025 08:10:00|V" });

            Assert.True(r.Sucesso, r.MensagemErro);
            // L1: 06:30 first arrival minus 15 gives G10 at 06:15, and 22:40 last departure plus
            // 20 gives G11 at 23:00. L2: 07:00 minus 10 gives 06:50, and 08:10 plus 5 gives 08:15.
            // Garage stops have direction G and the same arrival and departure time.
            Assert.Equal(
                "L1 G10 06:15 06:15 G;L1 T1 06:30 06:35 I;L1 T2 07:00 07:05 I;L1 T3 22:30 22:40 V;L1 G11 23:00 23:00 G;" +
                "L2 G20 06:50 06:50 G;L2 T4 07:00 07:02 I;L2 T5 07:30 07:32 I;L2 T6 08:00 08:10 V;L2 G21 08:15 08:15 G",
                Terminais(9100));
        }

        [Fact]
        public void AcrescimoVazioNaoGeraParadaEInvalidoUsaPadraoSoQuandoConfigurado()
        {
            // L1 has an empty "before" and an invalid "after"; L2 has an invalid "before" and an
            // empty "after".
            var linhas = new[] { "L1|G10|G11||abc", "L2|G20|G21|x|" };
            var terminais = new[] { "L1|T1|10/03/2025 06:30:00|10/03/2025 06:35:00|I", "L1|T3|10/03/2025 22:30:00|10/03/2025 22:40:00|V",
                "L2|T4|10/03/2025 07:00:00|10/03/2025 07:02:00|I", "L2|T6|10/03/2025 08:00:00|10/03/2025 08:10:00|V" };

            Assert.True(Enviar(9101, true, false, linhas, terminais).Sucesso);
            Assert.Equal("L1 T1 06:30 06:35 I;L1 T3 22:30 22:40 V;L2 T4 07:00 07:02 I;L2 T6 08:00 08:10 V", Terminais(9101));

            // With the default on, the invalid values use 30 and the empty ones still add nothing.
            // L1 gets 22:40 plus 30, so G11 is at 23:10. L2 gets 07:00 minus 30, so G20 is at
            // 06:30.
            Assert.True(Enviar(9102, true, true, linhas, terminais).Sucesso);
            Assert.Equal("L1 T1 06:30 06:35 I;L1 T3 22:30 22:40 V;L1 G11 23:10 23:10 G;L2 G20 06:30 06:30 G;L2 T4 07:00 07:02 I;L2 T6 08:00 08:10 V",
                Terminais(9102));
        }

        [Fact]
        public void SemUtilizaGaragensLoteGravadoComoEnviado()
        {
            var terminais = new[] { "L1|T1|10/03/2025 06:30:00|10/03/2025 06:35:00|I", "L2|T4|10/03/2025 07:00:00|10/03/2025 07:02:00|I",
                "L1|T3|10/03/2025 22:30:00|10/03/2025 22:40:00|V" };

            // With Utiliza_Garagens off, no garage stops are added and the rows keep their sent
            // order (L1, L2, L1).
            Assert.True(Enviar(9103, false, true, new[] { "L1|G10|G11|15|20", "L2|G20|G21|10|5" }, terminais).Sucesso);
            Assert.Equal("L1 T1 06:30 06:35 I;L2 T4 07:00 07:02 I;L1 T3 22:30 22:40 V", Terminais(9103));
        }

        /// <summary>
        /// Sends the batch with the garage settings changed for the call (default offset 30), then
        /// puts the previous values back.
        /// </summary>
        private static LoteResult Enviar(int codigoLote, bool utilizaGaragens, bool utilizaPadrao, string[] linhas, string[] terminais)
        {
            // The two CodigoTabela settings point the import at the tables seeded above.
            // bool.ToString() writes "True" or "False".
            var valores = new Dictionary<string, string>() {
                { "Utiliza_Garagens", utilizaGaragens.ToString() }, { "Utiliza_ValorPadraoAcrescimoGaragens", utilizaPadrao.ToString() },
                { "GaragensValorAcrescimoPadrao", "30" }, { "CodigoTabelaLinhasLote", "9100" }, { "CodigoTabelaTerminaisLote", "9101" } };
            // A key that was missing before is saved as null. Definir then removes it again on
            // restore.
            var anteriores = valores.Keys.ToDictionary(k => k, k => ConfigurationManager.AppSettings[k]);
            try
            {
                foreach (var v in valores) BancoTeste.Definir(v.Key, v.Value);
                return BancoTeste.Enviar(codigoLote,
                    Tabela("LINHASGAR", "CODIGO|GARAGEMSAIDA|GARAGEMRECOLHIDA|ACRESCIMOANTES|ACRESCIMODEPOIS", linhas),
                    Tabela("LINHASTERMINAISGAR", "CODIGOLINHAS|CODIGOTERMINAL|HORAPREVISTACHEGADA|HORAPREVISTASAIDA|SENTIDO", terminais));
            }
            finally
            {
                // The settings are restored in finally, so a failing call does not leave changed
                // settings for the next test.
                foreach (var a in anteriores) BancoTeste.Definir(a.Key, a.Value);
            }
        }

        /// <summary>
        /// The stored terminal records of the batch, in stored order: "line terminal arrival departure direction;...".
        /// </summary>
        private static string Terminais(int codigoLote)
        {
            // Each codigo_grupo is one stored record. Its fields are joined in codigo_campo order,
            // taking either the string value or the time as HH24:MI. The records are then joined
            // with ';' in codigo_grupo order, which is the order they were stored in.
            return Convert.ToString(BancoTeste.Valor(@"
select string_agg(registro, ';' order by codigo_grupo) from (
  select r.codigo_grupo, string_agg(coalesce(r.valor_string, to_char(r.valor_datetime, 'HH24:MI')), ' ' order by r.codigo_campo) registro
  from tab_vert_repositorio r join integracao_controle i on i.codigo = r.codigo_controle
  where r.codigo_tabela = 9101 and i.lote = " + codigoLote + @" group by r.codigo_grupo) t"));
        }
    }
}
