/*
 * Sends planned-timetable batches through the service and checks that the Peldavik script turns
 * them into trips and related rows, or logs why a trip is refused. Line records are keyed by their
 * CODIGO, and stop, driver and conductor rows point at that key. Each test uses its own day, table
 * codes and batch number to keep its data apart. The constructor resets and calls CriarMetadados,
 * which PeldavikTrocasTests also uses. Fcv and Log read results back, and tests that change a
 * setting restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using Xunit;
using static Importador.Tests.BancoTeste;

namespace Importador.Tests
{
    /// <summary>
    /// PluginImportacaoPeldavik: a planned-timetable batch sent through the service becomes
    /// lines, trips (FCVs), stops, vehicle, crew and projects. Table codes 4001-4008, batches 4000+.
    /// </summary>
    public class PeldavikTests
    {
        /// <summary>
        /// These must match the descriptions inserted into tabelas_verticais, since a batch table
        /// is found by its name.
        /// </summary>
        const string Linhas = "PELDAVIK_LINHAS", Terminais = "PELDAVIK_TERMINAIS", Motoristas = "PELDAVIK_MOTORISTAS", Cobradores = "PELDAVIK_COBRADORES";
        /// <summary>
        /// Field headers as one '|'-separated string; each row string sent with them lists its
        /// values in the same order.
        /// </summary>
        const string CamposLinhas = "CODIGO|CODIGOLINHA|CODIGOTABELA|CODIGOJORNADA|DATAEXECUCAO|DESCRICAO|TIPOVEICULO|VIAGENS|CODIGOVEICULO";
        /// <summary>
        /// Leaves out the optional ITINERARIO field, which one test appends.
        /// </summary>
        const string CamposTerminais = "CODIGOLINHAS|CODIGOTERMINAL|HORAPREVISTACHEGADA|HORAPREVISTASAIDA";

        /// <summary>
        /// Shared by every caller of CriarMetadados, PeldavikTrocasTests included, so the rows go
        /// in once per process whichever class runs first.
        /// </summary>
        private static bool s_Metadados;

        public PeldavikTests()
        {
            BancoTeste.Iniciar();
            // Runs for every test: the settings part runs each time, the row inserts only once.
            CriarMetadados();
        }

        /// <summary>
        /// What a user inserts before sending planning batches, and the settings that name it:
        /// - batch tables 4001 lines (CODIGO, CODIGOLINHA, CODIGOTABELA, CODIGOJORNADA, DATAEXECUCAO,
        ///   DESCRICAO, TIPOVEICULO, VIAGENS, CODIGOVEICULO; the script row is on it), 4002 stops
        ///   (CODIGOLINHAS = the line record's CODIGO, CODIGOTERMINAL, HORAPREVISTACHEGADA,
        ///   HORAPREVISTASAIDA, ITINERARIO), 4003 drivers and 4004 conductors (CODIGOLINHA = the line record's CODIGO);
        /// - system tables 4005 terminals (CODIGO, DESCRICAO; each terminal with a shape), 4006 lines
        ///   (CODIGO, DESCRICAO), 4007 tables of a line (CODIGO, CODIGOLINHA), 4008 physical blacklist
        ///   (CODIGOLINHA, CODIGOTABELA, CODIGOJORNADA);
        /// - company 2, operation 4001 with vehicle V4001, terminals T4001/T4002, line L4001 linked
        ///   to operation 4001 through link table 4001.
        /// </summary>
        internal static void CriarMetadados()
        {
            // Maps each setting name to the code it must hold. The TabelasVerticais.*.Campo*
            // entries name field codes inserted below (4061, 4062, 4071, 4072); the others name
            // table or link codes.
            var config = new Dictionary<string, string>
            {
                { "CodigoTabelaLinhasLote", "4001" }, { "CodigoTabelaTerminaisLote", "4002" },
                { "CodigoTabelaMotoristasLote", "4003" }, { "CodigoTabelaCobradoresLote", "4004" },
                { "CodigoTabelaTerminaisSistema", "4005" },
                { "TabelasVerticais.Linhas.Tabela", "4006" }, { "TabelasVerticais.Linhas.CampoCodigo", "4061" },
                { "TabelasVerticais.Linhas.CampoDescricao", "4062" },
                { "TabelasVerticais.Tabelas.Tabela", "4007" }, { "TabelasVerticais.Tabelas.CampoCodigo", "4071" },
                { "TabelasVerticais.Tabelas.CampoCodigoLinha", "4072" },
                { "TabelasVerticais.ListaNegra.Tabela", "4008" }, { "CodigoVinculacaoLinhasOperacoes", "4001" },
            };
            // Written on each call, before the guard, so each test starts from these values even
            // if an earlier test changed them.
            foreach (var c in config)
                BancoTeste.Definir(c.Key, c.Value);
            // The inserts below use fixed keys and, apart from empresas, no conflict clause, so a
            // second run would fail.
            if (s_Metadados)
                return;
            // Each terminal's repository group, 4000101 and 4000111, is also the code of its
            // formas row, and the two are joined again in tab_vert_rep_formas.
            BancoTeste.Executar(@"
insert into tabelas_verticais values
 (4001,'PELDAVIK_LINHAS',1,'F',2,'F'),(4002,'PELDAVIK_TERMINAIS',1,'F',2,'F'),
 (4003,'PELDAVIK_MOTORISTAS',1,'F',2,'F'),(4004,'PELDAVIK_COBRADORES',1,'F',2,'F'),
 (4005,'PELDAVIK_CAD_TERMINAIS',1,'F',2,'F'),(4006,'PELDAVIK_CAD_LINHAS',1,'F',2,'F'),
 (4007,'PELDAVIK_CAD_TABELAS',1,'F',2,'F'),(4008,'PELDAVIK_LISTANEGRA',1,'T',2,'F');
insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values
 (4011,4001,'CODIGO',8,'T','F','T','F','F'),(4012,4001,'CODIGOLINHA',8,'T','F','T','F','F'),
 (4013,4001,'CODIGOTABELA',8,'T','F','T','F','F'),(4014,4001,'CODIGOJORNADA',8,'T','F','T','F','F'),
 (4015,4001,'DATAEXECUCAO',3,'T','F','T','F','F'),(4016,4001,'DESCRICAO',8,'F','F','T','F','F'),
 (4017,4001,'TIPOVEICULO',8,'F','F','T','F','F'),(4018,4001,'VIAGENS',6,'F','F','T','F','F'),
 (4019,4001,'CODIGOVEICULO',8,'F','F','T','F','F'),
 (4021,4002,'CODIGOLINHAS',8,'T','F','T','F','F'),(4022,4002,'CODIGOTERMINAL',8,'T','F','T','F','F'),
 (4023,4002,'HORAPREVISTACHEGADA',5,'T','F','T','F','F'),(4024,4002,'HORAPREVISTASAIDA',5,'T','F','T','F','F'),
 (4025,4002,'ITINERARIO',8,'F','F','T','F','F'),
 (4031,4003,'CODIGOLINHA',8,'T','F','T','F','F'),(4032,4003,'CODIGOMOTORISTA',8,'T','F','T','F','F'),
 (4033,4003,'APELIDOMOTORISTA',8,'F','F','T','F','F'),(4034,4003,'ENTRADAPREVISTA',5,'T','F','T','F','F'),
 (4035,4003,'SAIDAPREVISTA',5,'T','F','T','F','F'),
 (4041,4004,'CODIGOLINHA',8,'T','F','T','F','F'),(4042,4004,'CODIGOCOBRADOR',8,'T','F','T','F','F'),
 (4043,4004,'APELIDOCOBRADOR',8,'F','F','T','F','F'),(4044,4004,'ENTRADAPREVISTA',5,'T','F','T','F','F'),
 (4045,4004,'SAIDAPREVISTA',5,'T','F','T','F','F'),
 (4051,4005,'CODIGO',8,'T','F','T','F','F'),(4052,4005,'DESCRICAO',8,'F','F','T','F','F'),
 (4061,4006,'CODIGO',8,'T','F','T','F','F'),(4062,4006,'DESCRICAO',8,'F','F','T','F','F'),
 (4071,4007,'CODIGO',8,'T','F','T','F','F'),(4072,4007,'CODIGOLINHA',8,'T','F','T','F','F'),
 (4081,4008,'CODIGOLINHA',8,'T','F','T','F','F'),(4082,4008,'CODIGOTABELA',8,'F','F','T','F','F'),
 (4083,4008,'CODIGOJORNADA',8,'F','F','T','F','F');
insert into tab_vert_scripts values (4001,4001,1,'Planejamento',convert_to('PluginImportacaoPeldavik.dll, PluginImportacaoPeldavik','UTF8'),'F');
create table peldavik_listanegra__1 (codigo serial primary key, codigo_controle integer,
 codigolinha__c varchar(100), codigotabela__c varchar(100), codigojornada__c varchar(100));
insert into empresas (codigo, gmt_default) values (2,-3) on conflict do nothing;
insert into operacoes values (4001,'OPERACAO 4001',2,'F');
insert into gruposcontrole values (4001,'F');
insert into operacoes_tecnologia values (4001,4001);
insert into veiculos (codigo,codigoempresa,identificador,descricao,placa,utiliza_operacao_temporeal,apagado) values (4001,2,'V4001','VEICULO 4001','AAA4001','F','F');
insert into gruposcontrole_veiculos values (4001,4001,4001,4001);
insert into tab_vert_repositorio (codigo,codigo_grupo,codigo_campo,codigo_tabela,valor_string,apagado) values
 (4000101,4000101,4051,4005,'T4001','F'),(4000102,4000101,4052,4005,'TERMINAL 4001','F'),
 (4000111,4000111,4051,4005,'T4002','F'),(4000112,4000111,4052,4005,'TERMINAL 4002','F'),
 (4000201,4000201,4061,4006,'L4001','F'),(4000202,4000201,4062,4006,'LINHA 4001','F');
insert into formas (codigo,codigoempresa,descricao,centro_latitude,centro_longitude,apagado,tipo,raio) values
 (4000101,2,'TERMINAL 4001',-23550000,-46630000,'F',3,100),(4000111,2,'TERMINAL 4002',-23560000,-46640000,'F',3,100);
insert into tab_vert_rep_formas values (4000101,4000101,4000101,'F'),(4000111,4000111,4000111,'F');
insert into vinculacoes_tabelas values (4001);
insert into vinculacoes_agrupamentos values (4001,4001,'F');
insert into vinculacoes_registros (codigo,codigo_vinculacao_agrupamento,codigo_registro_pai,codigo_grupo_filho,apagado) values (4001,4001,4001,4000201,'F');");
            // Set only after every statement above has run.
            s_Metadados = true;
        }

        /// <summary>
        /// coluna is any SQL expression over lt, the company-2 trip whose client identifier is
        /// cliente, so subqueries can use lt.codigo; an empty string comes back when no trip
        /// matches.
        /// </summary>
        private static string Fcv(string cliente, string coluna)
        {
            return Convert.ToString(BancoTeste.Valor("select " + coluna + " from linhas_tabelas lt where lt.codigo_empresa = 2 and lt.identificador_integra_cliente = '" + cliente + "'"));
        }

        /// <summary>
        /// Returns the level of the batch's log entry whose message ends with texto; the like
        /// pattern adds only a leading wildcard.
        /// </summary>
        private static string Log(int lote, string texto)
        {
            return Convert.ToString(BancoTeste.Valor("select nivel from integracao_logs where lote = " + lote + " and mensagem like '%" + texto + "'"));
        }

        [Fact]
        public void LotePlanejadoCriaLinhasFcvsTerminaisVeiculoTripulacaoEProjetos()
        {
            // Two line records, F4001 and F4002, on line L4001 with tables 001 and 002; each has
            // two stops, F4001 has a driver and F4002 has a conductor.
            var r = Enviar(4001,
                Tabela(Linhas, CamposLinhas,
                    "F4001|L4001|001|1|10/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001",
                    "F4002|L4001|002|1|10/03/2025 00:00:00|Linha 4001|ONIBUS|1,5|V4001"),
                Tabela(Terminais, CamposTerminais,
                    "F4001|T4001|10/03/2025 08:00:00|10/03/2025 08:05:00", "F4001|T4002|10/03/2025 08:40:00|10/03/2025 08:45:00",
                    "F4002|T4002|10/03/2025 09:00:00|10/03/2025 09:05:00", "F4002|T4001|10/03/2025 09:40:00|10/03/2025 09:45:00"),
                Tabela(Motoristas, "CODIGOLINHA|CODIGOMOTORISTA|APELIDOMOTORISTA|ENTRADAPREVISTA|SAIDAPREVISTA",
                    "F4001|M4001|JOAO|10/03/2025 07:50:00|10/03/2025 09:00:00"),
                Tabela(Cobradores, "CODIGOLINHA|CODIGOCOBRADOR|APELIDOCOBRADOR|ENTRADAPREVISTA|SAIDAPREVISTA",
                    "F4002|C4001|MARIA|10/03/2025 08:50:00|10/03/2025 10:00:00"));

            Assert.True(r.Sucesso, r.MensagemErro);
            // One planning line per line/table, the trip on it with the vehicle's operation.
            Assert.Equal("L4001 - 001", Fcv("F4001", "(select l.identificador from linhas l where l.codigo = lt.codigo_linha)"));
            // Operation 4001 reaches the trip through V4001's control group.
            Assert.Equal("4001", Fcv("F4001", "codigo_operacao"));
            Assert.Equal("1,5", Fcv("F4002", "viagens"));
            // The stops keep the planned times, in GMT with the default offset -2.
            Assert.Equal("T4001 08:00 08:05 10:00;T4002 08:40 08:45 10:40", Fcv("F4001",
                "(select string_agg(t.identificador_terminal || to_char(t.hora_prevista_chegada, ' HH24:MI') || to_char(t.hora_prevista_saida, ' HH24:MI')" +
                " || to_char(t.hora_prevista_chegada_gmt, ' HH24:MI'), ';' order by t.hora_prevista_chegada) from linhas_terminais t where t.codigo_linhas_tabelas = lt.codigo)"));
            Assert.Equal("V4001", Fcv("F4002", "(select v.identificador_veiculo from linhas_tabelas_veiculos v where v.codigo_linha_tabela = lt.codigo)"));
            // Driver and conductor rows land on the trip named by their CODIGOLINHA: the driver on
            // F4001, the conductor on F4002.
            Assert.Equal("JOAO", Fcv("F4001", "(select m.descricao_motorista from linhas_motorista m where m.codigo_linhas_tabelas = lt.codigo)"));
            Assert.Equal("MARIA", Fcv("F4002", "(select c.descricao_cobrador from linhas_cobradores c where c.codigo_linhas_tabelas = lt.codigo)"));
            // One project per line/table/journey, with its terminals and its link.
            Assert.Equal("2 T4002>T4001", Convert.ToString(BancoTeste.Valor(
                "select (select count(*) from projetos_terminais t where t.codigo_projeto = p.codigo) || ' ' || e.identificador_inicial || '>' || e.identificador_final" +
                " from projetos p join projetos_linhas l on l.codigo_projeto = p.codigo join projetos_enlaces e on e.codigo_projeto_linha = l.codigo" +
                " where p.codigo_empresa = 2 and p.identificador_linha = 'L4001' and p.identificador_tabela = '002'")));
        }

        [Fact]
        public void FcvsRecusadasFicamNoLogComNivelE()
        {
            // The blacklist is a physical table read whole (no batch) through the host.
            BancoTeste.Executar("insert into peldavik_listanegra__1 (codigolinha__c, codigotabela__c) values ('L4001', '013')");
            // Every stop here shares the same times, so only which terminal and which trip matter.
            var viagem = "10/03/2025 10:00:00|10/03/2025 10:05:00";
            // Imports F4011 first so that batch 4012 finds it already there.
            Assert.True(Enviar(4011, Tabela(Linhas, CamposLinhas, "F4011|L4001|011|1|11/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001"),
                Tabela(Terminais, CamposTerminais, "F4011|T4001|" + viagem, "F4011|T4002|" + viagem)).Sucesso);

            // F4011 repeats, F4012 stops at T4999, which has no terminal record, and F4013's line
            // and table match the blacklist row, whose journey column is left null.
            var r = Enviar(4012,
                Tabela(Linhas, CamposLinhas,
                    "F4011|L4001|011|1|11/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001",
                    "F4012|L4001|012|1|11/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001",
                    "F4013|L4001|013|1|11/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001"),
                Tabela(Terminais, CamposTerminais, "F4011|T4001|" + viagem, "F4011|T4002|" + viagem,
                    "F4012|T4001|" + viagem, "F4012|T4999|" + viagem, "F4013|T4001|" + viagem, "F4013|T4002|" + viagem));

            // Refusing single trips does not fail the batch.
            Assert.True(r.Sucesso, r.MensagemErro);
            Assert.Equal("E", Log(4012, "F4011 - FCV já importada"));
            Assert.Equal("E", Log(4012, "F4012 - Terminal T4999 não existe."));
            Assert.Equal("E", Log(4012, "F4013 - FCV em lista negra"));
            // Only the F4011 trip from batch 4011 exists; batch 4012 wrote none of its three.
            Assert.Equal("1", Convert.ToString(BancoTeste.Valor("select count(*) from linhas_tabelas where identificador_integra_cliente in ('F4011', 'F4012', 'F4013')")));
        }

        [Fact]
        public void VeiculoDesconhecidoFicaNoLogComNivelIEAFcvEhCriadaSemVeiculo()
        {
            // Both settings are off for this test and are set back to null in finally, however the
            // assertions end.
            BancoTeste.Definir("SetarVeiculoTrocaFcvPlanejamento", "false");
            BancoTeste.Definir("IntegrarVeiculosSemCadastroFCVSemVeiculos", "false");
            try
            {
                // V4999 matches no vehicle.
                var r = Enviar(4021,
                    Tabela(Linhas, CamposLinhas, "F4021|L4001|021|1|12/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4999"),
                    Tabela(Terminais, CamposTerminais,
                        "F4021|T4001|12/03/2025 08:00:00|12/03/2025 08:05:00", "F4021|T4002|12/03/2025 08:40:00|12/03/2025 08:45:00"));

                Assert.True(r.Sucesso, r.MensagemErro);
                // Level I, not E: the unknown vehicle is reported, but the trip is still created.
                Assert.Equal("I", Log(4021, "F4021 - Veículo V4999 não existe."));
                // The trip takes the line's linked operation and has no vehicle row.
                Assert.Equal("4001", Fcv("F4021", "codigo_operacao"));
                Assert.Equal("0", Fcv("F4021", "(select count(*) from linhas_tabelas_veiculos v where v.codigo_linha_tabela = lt.codigo)"));
            }
            finally
            {
                BancoTeste.Definir("SetarVeiculoTrocaFcvPlanejamento", null);
                BancoTeste.Definir("IntegrarVeiculosSemCadastroFCVSemVeiculos", null);
            }
        }

        [Fact]
        public void FalhaAoGravarUmaFcvNaoPerdeAsOutrasEFalhaDoLoteVaiNaMensagem()
        {
            // The same two times for every stop of both trips.
            var viagem = "13/03/2025 08:00:00|13/03/2025 08:05:00";
            // F4031's driver name does not fit its column: F4031 is rolled back, F4032 is kept.
            var r = Enviar(4031,
                Tabela(Linhas, CamposLinhas, "F4031|L4001|031|1|13/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001", "F4032|L4001|032|1|13/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001"),
                Tabela(Terminais, CamposTerminais, "F4031|T4001|" + viagem, "F4031|T4002|" + viagem, "F4032|T4001|" + viagem, "F4032|T4002|" + viagem),
                Tabela(Motoristas, "CODIGOLINHA|CODIGOMOTORISTA|APELIDOMOTORISTA|ENTRADAPREVISTA|SAIDAPREVISTA",
                    "F4031|M4001|" + new string('A', 201) + "|13/03/2025 07:50:00|13/03/2025 09:00:00"));
            Assert.True(r.Sucesso, r.MensagemErro);
            // F4031 has no stops left: its whole save was undone, not only the driver row.
            Assert.Equal("0", Convert.ToString(BancoTeste.Valor("select count(*) from linhas_terminais t join linhas_tabelas lt on lt.codigo = t.codigo_linhas_tabelas where lt.identificador_integra_cliente = 'F4031'")));
            // F4032, in the same batch, is stored normally.
            Assert.Equal("032", Fcv("F4032", "identificador_tabela"));

            // A conductors table that does not exist stops the job: the reply says so.
            BancoTeste.Definir("CodigoTabelaCobradoresLote", "4099");
            // 4099 names no batch table, so the job fails when it reads conductors.
            try
            {
                r = Enviar(4032, Tabela(Linhas, CamposLinhas, "F4033|L4001|033|1|13/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001"),
                    Tabela(Terminais, CamposTerminais, "F4033|T4001|" + viagem, "F4033|T4002|" + viagem));
                // ?? "" turns a missing message into an empty string for Assert.Contains.
                Assert.Contains("Erro ao processar lote", r.MensagemErro ?? "");
            }
            finally
            {
                // Back to 4004, the value CriarMetadados writes.
                BancoTeste.Definir("CodigoTabelaCobradoresLote", "4004");
            }
        }

        [Fact]
        public void EnlaceComItinerarioEhCriadoUmaVezNoLote()
        {
            // T4001>T4002 twice on itinerary I1: one link each way.
            var r = Enviar(4041,
                Tabela(Linhas, CamposLinhas, "F4041|L4001|041|1|14/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001"),
                Tabela(Terminais, CamposTerminais + "|ITINERARIO",
                    "F4041|T4001|14/03/2025 08:00:00|14/03/2025 08:05:00|I1", "F4041|T4002|14/03/2025 08:40:00|14/03/2025 08:45:00|I1",
                    "F4041|T4001|14/03/2025 09:20:00|14/03/2025 09:25:00|I1", "F4041|T4002|14/03/2025 10:00:00|14/03/2025 10:05:00|I1"));

            Assert.True(r.Sucesso, r.MensagemErro);
            // Counted on the planning line 'L4001 - 041'.
            Assert.Equal("2", Convert.ToString(BancoTeste.Valor("select count(*) from linhas_enlaces e join linhas l on l.codigo = e.codigolinha where l.identificador = 'L4001 - 041'")));
        }

        [Fact]
        public void AjustarChavesCompletaATabelaAtePadTabelasEFusoSemFormaNaoParaOLote()
        {
            // With AjustarChaves on and PadTabelas at 4, a table code is padded with zeros on the
            // left to four characters.
            BancoTeste.Definir("AjustarChaves", "true");
            BancoTeste.Definir("PadTabelas", "4");
            // A time zone whose shape is gone.
            BancoTeste.Executar("insert into fusos_horarios (descricao,valor,datahora_ini,datahora_fim,codigoempresa,codigoforma,apagado) values ('SEM FORMA',-3,'0001-01-01','0001-01-01',2,4999999,'F')");
            try
            {
                // The table code is sent as 51, shorter than the pad width, and the batch must
                // still succeed despite the time zone row inserted above.
                var r = Enviar(4051, Tabela(Linhas, CamposLinhas, "F4051|L4001|51|1|15/03/2025 00:00:00|Linha 4001|ONIBUS|1|V4001"),
                    Tabela(Terminais, CamposTerminais, "F4051|T4001|15/03/2025 08:00:00|15/03/2025 08:05:00", "F4051|T4002|15/03/2025 08:40:00|15/03/2025 08:45:00"));

                Assert.True(r.Sucesso, r.MensagemErro);
                // The line identifier is unchanged and the table identifier is padded: 51 becomes
                // 0051.
                Assert.Equal("L4001 0051", Fcv("F4051", "identificador_linha || ' ' || identificador_tabela"));
            }
            finally
            {
                // Settings are cleared and the extra time zone is removed so that later tests see
                // neither.
                BancoTeste.Definir("AjustarChaves", null);
                BancoTeste.Definir("PadTabelas", null);
                BancoTeste.Executar("delete from fusos_horarios where descricao = 'SEM FORMA'");
            }
        }
    }
}
