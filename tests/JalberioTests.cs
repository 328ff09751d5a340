/*
 * Runs the PluginImportacaoJalberio script on AGENDAMENTO_COLETA batches and checks the dynamic
 * tables it builds per vehicle. The constructor seeds the fields, a script row naming the plug-in
 * assembly, an operation with its macro tree and dynamic-table template, and two vehicles. Every
 * insert uses on conflict do nothing, so repeating them for each test is harmless. Enviar sends
 * orders and insists on success. Ler aggregates over the batch's rows joined to itinerary and
 * vehicle, and Textos turns them into plate[text] entries.
 */
using System.Collections.Generic;
using System.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using Xunit;

namespace Importador.Tests
{
    /// <summary>
    /// PluginImportacaoJalberio: AGENDAMENTO_COLETA (table 34, the CodigoTabelaAGENDAMENTOCOLETA
    /// default) becomes dynamic tables per vehicle. Keys of this part: 3000-3999.
    /// </summary>
    public class JalberioTests
    {
        public JalberioTests()
        {
            BancoTeste.Iniciar();
            BancoTeste.Executar(@"
                insert into tabelas_verticais values (34,'AGENDAMENTO_COLETA',1,'F',2,'F') on conflict do nothing;
                insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,exclusivo,visivel,label,apagado) values
                    (3401,34,'NUMERO_OS',8,'T','F','T','F','F'),(3402,34,'DESCRICAO',8,'F','F','T','F','F'),(3403,34,'QUANTIDADE',8,'F','F','T','F','F'),
                    (3404,34,'UNIDADE',8,'F','F','T','F','F'),(3405,34,'IDENTIFICADOR_VEICULO',8,'T','F','T','F','F') on conflict do nothing;
                insert into tab_vert_scripts values (3034,34,1,'Jalberio',convert_to('PluginImportacaoJalberio.dll, PluginImportacaoJalberio','UTF8'),'F') on conflict do nothing;
                insert into operacoes values (3001,'OP GRANDE GERADORES SP',2,'F') on conflict do nothing;
                insert into macros_arvore values (3001,3001,'RSS_SP') on conflict do nothing;
                insert into macros_tabela_dinamica (codigo,codigo_macro_arvore,modelo,tipo,nivel,visualizacao_circular,execucao_imediata,exige_sequencia,regra,posicao,descricao_campo_referencia)
                    values (3001,3001,5,7,9,'T','F','T',2,'TOPO','CD CLIENTE') on conflict do nothing;
                insert into veiculos (codigo,codigoempresa,identificador,placa,apagado) values
                    (3001,2,'J1','JLB3001','F'),(3002,2,'J2','JLB3002','F') on conflict do nothing;");
        }

        /// <summary>
        /// Each order lists the five values in the header's order; a failed batch stops the test
        /// here with the importer's message.
        /// </summary>
        private static LoteResult Enviar(int codigoLote, params string[][] ordens)
        {
            var r = BancoTeste.Enviar(codigoLote, BancoTeste.Tabela("AGENDAMENTO_COLETA", new[] { "NUMERO_OS", "DESCRICAO", "QUANTIDADE", "UNIDADE", "IDENTIFICADOR_VEICULO" }, ordens));
            Assert.True(r.Sucesso, r.MensagemErro);
            return r;
        }

        /// <summary>
        /// One value over the batch's registros joined to their table, itinerary and vehicle.
        /// </summary>
        private static string Ler(LoteResult r, string selecao)
        {
            // selecao is pasted in as the select list, so callers pass aggregates. A row belongs
            // to the batch when its codigo_grupo has repository values under the batch's control
            // key. When nothing matches, the result converts to an empty string.
            return System.Convert.ToString(BancoTeste.Valor(@"
                select " + selecao + @"
                from tabelas_dinamicas_registros r
                    join tabelas_dinamicas td on td.codigo = r.codigo_tabelas_dinamicas
                    join tabelas_dinamicas_itinerario i on i.codigo = td.codigo_itinerario
                    join tabelas_dinamicas_veiculos tv on tv.codigo_itinerario = i.codigo
                    join veiculos v on v.codigo = tv.codigo_veiculo
                where r.codigo_grupo in (select codigo_grupo from tab_vert_repositorio where codigo_controle = " + r.IdentificadorLote + ")"));
        }

        private static string[] Textos(LoteResult r)
        {
            // Ordered by r.codigo, the order in which rows were written; with no rows the split
            // gives one empty entry.
            return Ler(r, "string_agg(v.placa||'['||r.texto_exibicao||']', ';' order by r.codigo)").Split(';');
        }

        [Fact]
        public void LoteCriaTabelaDinamicaPorVeiculo()
        {
            // The vehicle field holds a prefix, a bar and the plate; JLB3001 gets two orders and
            // JLB3002 gets one.
            var r = Enviar(3001,
                new[] { "OS1", "PAPEL", "1250", "KG", "1|JLB3001" },
                new[] { "OS2", "VIDRO", "300", "UN", "1|JLB3002" },
                new[] { "OS3", "METAL", "75", "KG", "1|JLB3001" });

            // QUANTIDADE is divided by 100 and shown with two decimals: 1250 becomes 12,50 and 75
            // becomes 0,75. Both JLB3001 rows come before JLB3002, so rows are written vehicle by
            // vehicle.
            Assert.Equal(new[] { "JLB3001[       OS1       PAPEL 12,50KG]", "JLB3001[       OS3       METAL  0,75KG]", "JLB3002[       OS2       VIDRO  3,00UN]" }, Textos(r));
            // One itinerary, one vehicle row and one table per vehicle.
            Assert.Equal("2 2 2", Ler(r, "count(distinct i.codigo)||' '||count(distinct tv.codigo)||' '||count(distinct td.codigo)"));
            // The table copies the template (NIVEL comes from CampoNivelTabelasDinamicas).
            Assert.Equal("NIN ATI 3001 F TOPO 7 5 2 1 T T F", Ler(r, "string_agg(distinct i.status||' '||i.situacao_atual||' '||i.operacao||' '||tv.ativo||' '||td.posicao||' '||td.tipo||' '||td.modelo||' '||td.regra||' '||td.nivel||' '||td.exige_sequencia||' '||td.visualizacao_circular||' '||td.execucao_imediata, ';')"));
        }

        /// <summary>
        /// NUMERO_OS(10) + DESCRICAO(12) + QUANTIDADE/100 (6) + UNIDADE(2), each right-aligned and
        /// cut to its width from the left.
        /// </summary>
        [Fact]
        public void TextoExibicaoTemLargurasFixas()
        {
            // Widths traced: OS123456789XY keeps OS12345678, RESIDUO HOSPITALAR keeps RESIDUO
            // HOSP, 12345678 / 100 = 123456,78 keeps 123456, and LITRO keeps LI. The short row
            // pads 7, A, 0,05 and K with spaces on the left.
            var r = Enviar(3002,
                new[] { "OS123456789XY", "RESIDUO HOSPITALAR", "12345678", "LITRO", "1|JLB3001" },
                new[] { "7", "A", "5", "K", "1|JLB3001" });

            Assert.Equal(new[] { "JLB3001[OS12345678RESIDUO HOSP123456LI]", "JLB3001[         7           A  0,05 K]" }, Textos(r));
        }

        /// <summary>
        /// A vehicle whose plate matches no vehicle, or whose orders all fail, leaves no rows;
        /// the other vehicle's rows stay and the batch succeeds.
        /// </summary>
        [Fact]
        public void VeiculoComFalhaDesfazSuasLinhas()
        {
            // Itineraries of operation 3001 are counted before and after, since other tests add
            // their own.
            string itinerarios = "select count(*) from tabelas_dinamicas_itinerario where operacao = 3001";
            long antes = (long)BancoTeste.Valor(itinerarios);

            // OS1's plate matches no vehicle and OS3's quantity is not a number, so only OS2
            // should remain.
            var r = Enviar(3003,
                new[] { "OS1", "SEM VEICULO", "100", "KG", "1|JLB3999" },
                new[] { "OS2", "OK", "200", "KG", "1|JLB3001" },
                new[] { "OS3", "QTD RUIM", "abc", "KG", "1|JLB3002" });

            Assert.Equal(new[] { "JLB3001[       OS2          OK  2,00KG]" }, Textos(r));
            // Exactly one new itinerary: the failed vehicle's itinerary is undone along with its
            // rows.
            Assert.Equal(antes + 1, (long)BancoTeste.Valor(itinerarios));
        }
    }
}
