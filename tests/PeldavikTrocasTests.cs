using System;
using System.Collections.Generic;
using System.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using TabelasVerticais.API;
using Xunit;
using static Importador.Tests.BancoTeste;
using static Importador.Tests.PeldavikTests;

namespace Importador.Tests
{
    /// <summary>
    /// PluginImportacaoPeldavik's change plug-ins on trips made by a planned-timetable batch
    /// (PeldavikTests' metadata): vehicle, driver and conductor changes, section cancellation, and
    /// reprocessing. Table codes 5001-5004, batches 5000+, one execution date per test.
    /// </summary>
    public class PeldavikTrocasTests : IDisposable
    {
        const string Troca = "CODIGOLINHA|CODIGOTABELA|CODIGOJORNADA|DATAEXECUCAO|CODIGOVEICULO|HORAPREVISTAINICIO|HORAPREVISTATERMINO";
        const string Chave = "CODIGOLINHA|CODIGOTABELA|CODIGOJORNADA|DATAEXECUCAO|";

        private static bool s_Metadados;
        private readonly Registro m_Log = new Registro();

        public PeldavikTrocasTests()
        {
            BancoTeste.Iniciar();
            CriarMetadados();
            Logger.Registrar(m_Log);
            if (s_Metadados)
                return;
            // The tables App.config names (CodigoTabelaTrocas, CodigoTabelaLINHASMOTORISTAIMP,
            // CodigoTabelaLINHASCOBRADORIMP, TabelasVerticais.SupressaoEnlace.Tabela); the vehicle
            // change is the physical table TROCAVEICULOIMP (trocaveiculoimp__3). New vehicle V5001.
            BancoTeste.Executar(@"
insert into tabelas_verticais values (5001,'TROCAVEICULOIMP',3,'T',2,'F'),(5002,'LINHASMOTORISTAIMP',1,'F',2,'F'),
 (5003,'LINHASCOBRADORIMP',1,'F',2,'F'),(5004,'SUPRESSAOENLACE',1,'F',2,'F');
insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,apagado) values
 (5011,5001,'CODIGOLINHA',8,'T','F'),(5012,5001,'CODIGOTABELA',8,'T','F'),(5013,5001,'CODIGOJORNADA',8,'T','F'),
 (5014,5001,'DATAEXECUCAO',3,'T','F'),(5015,5001,'CODIGOVEICULO',8,'T','F'),(5016,5001,'HORAPREVISTAINICIO',5,'T','F'),
 (5017,5001,'HORAPREVISTATERMINO',5,'F','F'),
 (5021,5002,'CODIGOLINHA',8,'T','F'),(5022,5002,'CODIGOTABELA',8,'T','F'),(5023,5002,'CODIGOJORNADA',8,'T','F'),
 (5024,5002,'DATAEXECUCAO',3,'T','F'),(5025,5002,'CODIGOMOTORISTA',8,'T','F'),(5026,5002,'APELIDOMOTORISTA',8,'F','F'),
 (5027,5002,'ENTRADAPREVISTA',5,'T','F'),(5028,5002,'SAIDAPREVISTA',5,'T','F'),
 (5031,5003,'CODIGOLINHA',8,'T','F'),(5032,5003,'CODIGOTABELA',8,'T','F'),(5033,5003,'CODIGOJORNADA',8,'T','F'),
 (5034,5003,'DATAEXECUCAO',3,'T','F'),(5035,5003,'CODIGOCOBRADOR',8,'T','F'),(5036,5003,'APELIDOCOBRADOR',8,'F','F'),
 (5037,5003,'ENTRADAPREVISTA',5,'T','F'),(5038,5003,'SAIDAPREVISTA',5,'T','F'),
 (5041,5004,'CODIGOLINHA',8,'T','F'),(5042,5004,'CODIGOTABELA',8,'T','F'),(5043,5004,'CODIGOJORNADA',8,'T','F'),
 (5044,5004,'DATAEXECUCAO',3,'T','F'),(5045,5004,'HORAINICIO',5,'T','F'),(5046,5004,'HORATERMINO',5,'F','F');
insert into tab_vert_scripts values
 (5001,5001,1,'Troca de veículo',convert_to('PluginImportacaoPeldavik.dll, PluginTrocaVeiculo','UTF8'),'F'),
 (5002,5002,1,'Troca de motorista',convert_to('PluginImportacaoPeldavik.dll, PluginTrocaMotorista','UTF8'),'F'),
 (5003,5003,1,'Troca de cobrador',convert_to('PluginImportacaoPeldavik.dll, PluginTrocaCobrador','UTF8'),'F'),
 (5004,5004,1,'Cancelamento de seção',convert_to('PluginImportacaoPeldavik.dll, PluginCancelamentoSecao','UTF8'),'F');
create table trocaveiculoimp__3 (codigo serial primary key, codigo_controle integer, codigolinha__c varchar(100),
 codigotabela__c varchar(100), codigojornada__c varchar(100), dataexecucao__c date, codigoveiculo__c varchar(100),
 horaprevistainicio__c timestamp, horaprevistatermino__c timestamp);
insert into veiculos (codigo,codigoempresa,identificador,descricao,placa,utiliza_operacao_temporeal,apagado) values (5001,2,'V5001','VEICULO 5001','AAA5001','F','F');
insert into gruposcontrole_veiculos values (5001,5001,4001,4001);");
            s_Metadados = true;
        }

        public void Dispose()
        {
            Logger.Remover(m_Log);
        }

        /// <summary>
        /// A planned batch with one trip on line L4001 per table, vehicle V4001, driver M4001 and
        /// conductor C4001, stops T4001 h:00-h:05, T4002 h:40-h:45, T4001 h+1:20-h+1:25, the n-th
        /// trip two hours after the one before.
        /// </summary>
        private static LoteResult Planejar(int lote, string data, params string[] tabelas)
        {
            Func<int, int, string> h = (i, m) => string.Format("{0} {1:00}:{2:00}:00", data, 7 + 2 * i + (m + 60) / 60, (m + 60) % 60);
            var t = tabelas.Select((tab, i) => new { tab, i }).ToList();
            string cabecalho = "CODIGOLINHA|CODIGOMOTORISTA|APELIDOMOTORISTA|ENTRADAPREVISTA|SAIDAPREVISTA";
            return Enviar(lote,
                Tabela("PELDAVIK_LINHAS", "CODIGO|CODIGOLINHA|CODIGOTABELA|CODIGOJORNADA|DATAEXECUCAO|DESCRICAO|TIPOVEICULO|VIAGENS|CODIGOVEICULO",
                    t.Select(x => "F" + x.tab + "|L4001|" + x.tab + "|1|" + data + " 00:00:00|Linha 4001|ONIBUS|2|V4001").ToArray()),
                Tabela("PELDAVIK_TERMINAIS", "CODIGOLINHAS|CODIGOTERMINAL|HORAPREVISTACHEGADA|HORAPREVISTASAIDA",
                    t.SelectMany(x => new[] { "T4001|" + h(x.i, 0) + "|" + h(x.i, 5), "T4002|" + h(x.i, 40) + "|" + h(x.i, 45), "T4001|" + h(x.i, 80) + "|" + h(x.i, 85) }
                        .Select(s => "F" + x.tab + "|" + s)).ToArray()),
                Tabela("PELDAVIK_MOTORISTAS", cabecalho, t.Select(x => "F" + x.tab + "|M4001|JOAO|" + h(x.i, -10) + "|" + h(x.i, 90)).ToArray()),
                Tabela("PELDAVIK_COBRADORES", cabecalho.Replace("MOTORISTA", "COBRADOR"), t.Select(x => "F" + x.tab + "|C4001|MARIA|" + h(x.i, -10) + "|" + h(x.i, 90)).ToArray()));
        }

        private static int Planejado(LoteResult r)
        {
            Assert.True(r.Sucesso, r.MensagemErro);
            return r.IdentificadorLote;
        }

        private static string Valor(string sql)
        {
            return Convert.ToString(BancoTeste.Valor(sql));
        }

        /// <summary>The trips of a table: start-end, troca, cancelled, vehicle; then each stop's times and voided arrival/departure.</summary>
        private static string Fcvs(string tabela)
        {
            return Valor("select string_agg(to_char(lt.data_hora_inicio, 'HH24:MI-') || to_char(lt.data_hora_fim_previsto, 'HH24:MI ') || lt.troca || lt.cancelado" +
                " || coalesce(' ' || (select v.identificador_veiculo from linhas_tabelas_veiculos v where v.codigo_linha_tabela = lt.codigo), '')" +
                " || coalesce(' ' || (select string_agg(to_char(t.hora_prevista_chegada, 'HH24:MI') || t.chegada_anulada || t.saida_anulada, ' ' order by t.codigo)" +
                " from linhas_terminais t where t.codigo_linhas_tabelas = lt.codigo), ''), '; ' order by lt.codigo)" +
                " from linhas_tabelas lt where lt.codigo_empresa = 2 and lt.identificador_tabela = '" + tabela + "'");
        }

        [Fact]
        public void TrocaDeVeiculoCortaAFcvNaTrocaECriaOutraComOVeiculoNovo()
        {
            Planejado(Planejar(5001, "20/05/2025", "501", "502"));

            var r = Enviar(5002, Tabela("TROCAVEICULOIMP", Troca, "L4001|501|1|20/05/2025 00:00:00|V5001|20/05/2025 08:40:00|20/05/2025 09:25:00",
                "L4001|502|1|20/05/2025 00:00:00|V5001|20/05/2025 09:50:00|20/05/2025 10:50:00"));

            Assert.True(r.Sucesso, r.MensagemErro);
            // The trip ends at the change, its stops from there void; the new trip (troca T) takes
            // them with V5001, its first arrival void, and the crew of the window.
            Assert.Equal("08:00-08:40 FF V4001 08:00FF 08:40FT 09:20TT; 08:40-09:20 TF V5001 08:40TF 09:20FF", Fcvs("501"));
            Assert.Equal("M4001 C4001", Valor("select (select identificador_motorista from linhas_motorista m where m.codigo_linhas_tabelas = lt.codigo) || ' ' ||" +
                " (select identificador_cobrador from linhas_cobradores c where c.codigo_linhas_tabelas = lt.codigo) from linhas_tabelas lt where lt.identificador_tabela = '501' and lt.troca = 'T'"));
            // A trip that starts inside the window keeps only the part after it.
            Assert.Equal("10:50-11:25 FF V4001 10:00FT 10:40TF 11:20FF; 10:00-10:40 TF V5001 10:00FF 10:40FT", Fcvs("502"));
        }

        [Fact]
        public void TrocaDeVeiculoRecusadaFicaNoLog()
        {
            Planejado(Planejar(5011, "21/05/2025", "511"));
            string planejada = "08:00-09:25 FF V4001 08:00FF 08:40FF 09:20FF";

            // Same vehicle, a window between two stops, no trip: refused, nothing written.
            Assert.True(Enviar(5012, Tabela("TROCAVEICULOIMP", Troca,
                "L4001|511|1|21/05/2025 00:00:00|V4001|21/05/2025 08:40:00|21/05/2025 09:25:00",
                "L4001|511|1|21/05/2025 00:00:00|V5001|21/05/2025 08:06:00|21/05/2025 08:39:00",
                "L4001|519|1|21/05/2025 00:00:00|V5001|21/05/2025 08:40:00|21/05/2025 09:25:00")).Sucesso);
            Assert.Contains("A FCV já pertence ao veículo informado.", m_Log.Texto);
            Assert.Contains("Não existe FCV para trocar.", m_Log.Texto);
            Assert.Contains("Sem FCV atual.", m_Log.Texto);
            Assert.Equal(planejada, Fcvs("511"));

            // Retroactive changes off: a past date is not changed.
            BancoTeste.Definir("AceitarTrocasRetroativas", "false");
            try
            {
                Assert.True(Enviar(5013, Tabela("TROCAVEICULOIMP", Troca, "L4001|511|1|21/05/2025 00:00:00|V5001|21/05/2025 08:40:00|21/05/2025 09:25:00")).Sucesso);
                Assert.Contains("Troca retroativa desativada no config do importador.", m_Log.Texto);
                Assert.Equal(planejada, Fcvs("511"));
            }
            finally
            {
                BancoTeste.Definir("AceitarTrocasRetroativas", null);
            }

            // An unknown vehicle: refused before anything is written.
            Assert.True(Enviar(5014, Tabela("TROCAVEICULOIMP", Troca, "L4001|511|1|21/05/2025 00:00:00|V5999|21/05/2025 08:40:00|21/05/2025 09:25:00")).Sucesso);
            Assert.Contains("O veículo V5999 não existe.", m_Log.Texto);
            Assert.Equal(planejada, Fcvs("511"));
        }

        [Fact]
        public void TrocaDeMotoristaECobradorMudamSoASuaFcv()
        {
            Planejado(Planejar(5021, "22/05/2025", "521", "522"));

            // 521: the new crew enters at 08:40, the old period ends there; 522: same period,
            // another person; 529: no trip.
            var m = Enviar(5022, Tabela("LINHASMOTORISTAIMP", Chave + "CODIGOMOTORISTA|APELIDOMOTORISTA|ENTRADAPREVISTA|SAIDAPREVISTA",
                "L4001|521|1|22/05/2025 00:00:00|M5001|PEDRO|22/05/2025 08:40:00|22/05/2025 09:30:00",
                "L4001|522|1|22/05/2025 00:00:00|M5002|PAULO|22/05/2025 09:50:00|22/05/2025 11:30:00",
                "L4001|529|1|22/05/2025 00:00:00|M5003|ZE|22/05/2025 09:50:00|22/05/2025 11:30:00"));
            var c = Enviar(5023, Tabela("LINHASCOBRADORIMP", Chave + "CODIGOCOBRADOR|APELIDOCOBRADOR|ENTRADAPREVISTA|SAIDAPREVISTA",
                "L4001|521|1|22/05/2025 00:00:00|C5001|ANA|22/05/2025 08:40:00|22/05/2025 09:30:00",
                "L4001|522|1|22/05/2025 00:00:00|C5002|BIA|22/05/2025 09:50:00|22/05/2025 11:30:00"));

            Assert.True(m.Sucesso && c.Sucesso, m.MensagemErro + c.MensagemErro);
            Func<string, string, string> tripulacao = (tabela, papel) => Valor("select string_agg(identificador_" + papel + " || to_char(entrada_prevista, ' HH24:MI-') || to_char(saida_prevista, 'HH24:MI'), ' ' order by entrada_prevista)" +
                " from linhas_" + (papel == "motorista" ? "motorista" : "cobradores") + " x join linhas_tabelas lt on lt.codigo = x.codigo_linhas_tabelas where lt.identificador_tabela = '" + tabela + "'");
            // Drivers: the old period is cut (the new driver goes on the stops); conductors: the
            // new one is added.
            Assert.Equal("M4001 07:50-08:40", tripulacao("521", "motorista"));
            Assert.Equal("M4001 M5001 M5001", Valor("select string_agg(t.identificador_motorista, ' ' order by t.codigo) from linhas_terminais t join linhas_tabelas lt on lt.codigo = t.codigo_linhas_tabelas where lt.identificador_tabela = '521'"));
            Assert.Equal("M5002 09:50-11:30", tripulacao("522", "motorista"));
            Assert.Equal("C4001 07:50-08:40 C5001 08:40-09:30", tripulacao("521", "cobrador"));
            Assert.Equal("C5002 09:50-11:30", tripulacao("522", "cobrador"));
            Assert.Contains("Não encontrou fcv para realizar a troca", m_Log.Texto);
        }

        [Fact]
        public void TrocaDeTripulacaoQueFalhaNaoApagaATripulacaoAntiga()
        {
            Planejado(Planejar(5051, "26/05/2025", "551", "552"));
            BancoTeste.Executar("update linhas_cobradores set saida_prevista = null where codigo_linhas_tabelas = (select codigo from linhas_tabelas where identificador_tabela = '552')");
            string longo = new string('A', 201);

            // 552: its conductor has no exit time and the record fails; 551: the new conductor's
            // name does not fit and the save fails; 552: the same for a driver.
            Enviar(5052, Tabela("LINHASCOBRADORIMP", Chave + "CODIGOCOBRADOR|APELIDOCOBRADOR|ENTRADAPREVISTA|SAIDAPREVISTA",
                "L4001|552|1|26/05/2025 00:00:00|C5002|BIA|26/05/2025 10:40:00|26/05/2025 11:30:00",
                "L4001|551|1|26/05/2025 00:00:00|C5001|" + longo + "|26/05/2025 08:40:00|26/05/2025 09:30:00"));
            Enviar(5053, Tabela("LINHASMOTORISTAIMP", Chave + "CODIGOMOTORISTA|APELIDOMOTORISTA|ENTRADAPREVISTA|SAIDAPREVISTA",
                "L4001|552|1|26/05/2025 00:00:00|M5002|" + longo + "|26/05/2025 09:50:00|26/05/2025 11:30:00"));

            Func<string, string> tripulacao = papel => Valor("select string_agg(lt.identificador_tabela || ' ' || identificador_" + papel + ", ' ' order by lt.identificador_tabela) from linhas_" +
                (papel == "motorista" ? "motorista" : "cobradores") + " x join linhas_tabelas lt on lt.codigo = x.codigo_linhas_tabelas where lt.identificador_tabela in ('551', '552')");
            Assert.Equal("551 C4001 552 C4001", tripulacao("cobrador"));
            Assert.Equal("551 M4001 552 M4001", tripulacao("motorista"));
        }

        [Fact]
        public void CancelamentoDeSecaoAnulaOsTerminaisDaJanelaECortaAFcv()
        {
            Planejado(Planejar(5031, "23/05/2025", "531", "532"));

            var r = Enviar(5032, Tabela("SUPRESSAOENLACE", Chave + "HORAINICIO|HORATERMINO",
                "L4001|531|1|23/05/2025 00:00:00|23/05/2025 08:40:00|23/05/2025 09:25:00",
                "L4001|532|1|23/05/2025 00:00:00|23/05/2025 10:00:00|23/05/2025 12:00:00"));

            Assert.True(r.Sucesso, r.MensagemErro);
            // End in the window: the trip ends at its start, the first stop in it keeps its arrival.
            Assert.Equal("08:00-08:40 FF V4001 08:00FF 08:40FT 09:20TT", Fcvs("531"));
            // Trip inside the window: cancelled, every stop void.
            Assert.Equal("10:00-11:25 FT V4001 10:00TT 10:40TT 11:20TT", Fcvs("532"));
        }

        [Fact]
        public void ReprocessarRodaOsScriptsDosLotesGuardados()
        {
            // A change sent before its trip exists waits; the planned batch of that day reprocesses it.
            Assert.True(Enviar(5041, Tabela("TROCAVEICULOIMP", Troca, "L4001|541|1|24/05/2025 00:00:00|V5001|24/05/2025 08:40:00|24/05/2025 09:25:00")).Sucesso);
            Assert.Equal("", Fcvs("541"));
            int planejado = Planejado(Planejar(5042, "24/05/2025", "541"));
            Assert.Equal("08:00-08:40 FF V4001 08:00FF 08:40FT 09:20TT; 08:40-09:20 TF V5001 08:40TF 09:20FF", Fcvs("541"));

            // A later planned batch: reprocessing reads the batch reprocessed, not the last one imported.
            Planejado(Planejar(5043, "25/05/2025", "542"));
            var servico = new ImportadorHorizontal();
            Func<string> jaImportada = () => Valor("select count(*) from integracao_logs where lote = 5042 and mensagem like '%F541 - FCV já importada'");
            // By control code: the planned script runs on its own batch again.
            servico.ReprocessarLote(planejado, true);
            Assert.Equal("1", jaImportada());
            // By batch number: the change runs again and finds the trip on V5001 already.
            m_Log.Linhas.Clear();
            servico.ReprocessarLote(5041, false);
            Assert.Contains("A FCV já pertence ao veículo informado.", m_Log.Texto);
            // By day of receipt.
            BancoTeste.Executar("update integracao_controle set vigencia_de = '2001-02-03 10:00' where codigo = " + planejado);
            servico.ReprocessarLotes(new DateTime(2001, 2, 3));
            Assert.Equal("2", jaImportada());
            Assert.Equal(2, Fcvs("541").Split(';').Length);
        }

        /// <summary>Keeps the log lines written while a test runs.</summary>
        private sealed class Registro : ILogger
        {
            public readonly List<string> Linhas = new List<string>();

            public string Texto
            {
                get { lock (Linhas) return string.Join("\n", Linhas); }
            }

            public void Log(LogLevel level, string message)
            {
                lock (Linhas) Linhas.Add(message);
            }

            public void Assert(string message)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
