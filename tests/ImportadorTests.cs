/*
 * Drives the importer service end to end against the test database and reads back what it stored.
 * The constructor resets through BancoTeste.Iniciar and, once per process, inserts metadata for
 * three tables: a master, a detail tied to it by an association from CODIGO to CODIGOMESTRE, and a
 * physical table backed by i2fisica__1. Each test sends batches through BancoTeste.Enviar and
 * Tabela or through ImportadorHorizontal, then checks rows with BancoTeste.Valor. Each test uses
 * its own batch numbers so that they do not clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using TabelasVerticais.API;
using TabelasVerticais.Entity;
using Xunit;
using static Importador.Tests.BancoTeste;

namespace Importador.Tests
{
    /// <summary>
    /// EnviarLote, EnviarLoteH and ExportarLote on a master table (I2MESTRE, index on CODIGO), its
    /// detail (I2DETALHE) and a physical table (I2FISICA).
    /// </summary>
    public class ImportadorTests
    {
        /// <summary>
        /// Static because xUnit builds a new instance for every test; it keeps the fixed-key
        /// inserts below from running twice in one process.
        /// </summary>
        private static bool s_Metadados;

        public ImportadorTests()
        {
            BancoTeste.Iniciar();
            if (s_Metadados)
                return;
            // Only I2FISICA carries 'T' in the fourth column and gets a real table, whose columns
            // are the field names with a __c suffix plus codigo_controle.
            BancoTeste.Executar(@"
                insert into tabelas_verticais values (2001,'I2MESTRE',1,'F',2,'F'),(2002,'I2DETALHE',1,'F',2,'F'),(2003,'I2FISICA',1,'T',2,'F');
                insert into tab_vert_campos (codigo,codigo_tabela,descricao,codigo_campo_tipo,obrigatorio,apagado) values
                 (2011,2001,'CODIGO',8,'T','F'),(2012,2001,'NOME',8,'T','F'),(2013,2001,'QTD',1,'F','F'),
                 (2021,2002,'CODIGOMESTRE',8,'T','F'),(2022,2002,'VALOR',6,'F','F'),(2023,2002,'DATA',5,'F','F'),
                 (2031,2003,'NOME',8,'F','F'),(2032,2003,'DATA',3,'F','F');
                insert into tab_vert_associacao values (2001,2001,2002,2011,2021,'F');
                insert into tab_vert_indices values (2001,2001,'F');
                insert into tab_vert_indices_campos values (2001,2001,2011,null,'F');
                create table i2fisica__1 (codigo serial primary key, codigo_controle integer, nome__c varchar(100), data__c date);");
            // Set only after the insert returns, so a failing insert leaves the flag off and the
            // next test tries again.
            s_Metadados = true;
        }

        [Fact]
        public void EnviarLoteGravaMestreDetalheIndiceETabelaFisica()
        {
            // The detail's CODIGOMESTRE repeats the master's CODIGO, A1, which is how the
            // association finds the parent; numbers use a comma as the decimal mark.
            var r = Enviar(2100,
                Tabela("I2MESTRE", new[] { "CODIGO", "NOME", "QTD" }, new[] { "A1", "Primeiro", "3" }),
                Tabela("I2DETALHE", new[] { "CODIGOMESTRE", "VALOR", "DATA" }, new[] { "A1", "12,5", "10/05/2024 08:30:00" }),
                Tabela("I2FISICA", new[] { "NOME", "DATA" }, new[] { "abc", "10/05/2024" }));

            Assert.True(r.Sucesso, r.MensagemErro);
            // IdentificadorLote is the control row's key, not the batch number; the number sent,
            // 2100, sits in the lote column.
            Assert.Equal(2100, Convert.ToInt32(BancoTeste.Valor("select lote from integracao_controle where codigo = " + r.IdentificadorLote)));
            // One integracao_tabelas row per table sent, three here.
            Assert.Equal(3L, BancoTeste.Valor("select count(*) from integracao_tabelas where codigo_controle = " + r.IdentificadorLote));
            // The master's first field carries the group code; the detail points at it.
            var grupoMestre = BancoTeste.Valor("select codigo_grupo from tab_vert_repositorio where codigo_campo = 2011 and valor_string = 'A1'");
            Assert.Equal(grupoMestre, BancoTeste.Valor("select codigo from tab_vert_repositorio where codigo_campo = 2011 and valor_string = 'A1'"));
            Assert.Equal(grupoMestre, BancoTeste.Valor("select codigo_pk_pai from tab_vert_repositorio where codigo_campo = 2021 and valor_string = 'A1'"));
            // Assert.Equal compares both sides as objects here, so the column must come back with
            // the same CLR type: float for 12.5f, int for 3 below, long for count(*).
            Assert.Equal(12.5f, BancoTeste.Valor("select valor_float from tab_vert_repositorio where codigo_campo = 2022 and codigo_controle = " + r.IdentificadorLote));
            Assert.Equal(3, BancoTeste.Valor("select valor_inteiro from tab_vert_repositorio where codigo_campo = 2013 and codigo_controle = " + r.IdentificadorLote));
            // The index on CODIGO stores the master's value against its group.
            Assert.Equal("A1", BancoTeste.Valor("select indice from tab_vert_rep_indices where codigo_grupo = " + grupoMestre));
            // The physical table holds its row in its own date column, tagged with the same
            // control key as the repository rows.
            Assert.Equal(new DateTime(2024, 5, 10), BancoTeste.Valor("select data__c from i2fisica__1 where codigo_controle = " + r.IdentificadorLote));
        }

        [Fact]
        public void EnviarLoteHEExportarLoteSeparamOsValoresPorBarra()
        {
            // Each Registros entry is one whole row, its values split by '|' in Campos order.
            var h = new ImportadorHorizontal().EnviarLoteH(new LoteExportacaoH()
            {
                CodigoLote = 2101,
                Tabelas = new List<TabelaExportacaoH>() { new TabelaExportacaoH() { Descricao = "I2MESTRE", Campos = new List<string>() { "CODIGO", "NOME" }, Registros = new List<string>() { "H1|Horizontal" } } }
            });
            // ExportarLote takes no batch number; the last assertion shows that its control row
            // gets lote 0.
            var e = new ImportadorHorizontal().ExportarLote("I2MESTRE", new[] { "CODIGO", "NOME" }, new[] { "E1|Exportado" });

            // Both replies are checked at once, and the failure text joins both messages.
            Assert.True(h.Sucesso && e.Sucesso, h.MensagemErro + e.MensagemErro);
            Assert.Equal("Horizontal", BancoTeste.Valor("select valor_string from tab_vert_repositorio where codigo_campo = 2012 and codigo_controle = " + h.IdentificadorLote));
            Assert.Equal("Exportado", BancoTeste.Valor("select valor_string from tab_vert_repositorio where codigo_campo = 2012 and codigo_controle = " + e.IdentificadorLote));
            Assert.Equal(0, Convert.ToInt32(BancoTeste.Valor("select lote from integracao_controle where codigo = " + e.IdentificadorLote)));
        }

        [Fact]
        public void LotesInvalidosFalhamComSuaMensagemSemGravar()
        {
            // Batch 2200 must succeed first so that sending 2200 again below is rejected as
            // already imported.
            var r = Enviar(2200, Tabela("I2MESTRE", new[] { "CODIGO", "NOME" }, new[] { "R1", "x" }));
            Assert.True(r.Sucesso);
            // A failure before the batch row is written leaves the previous batch as it was.
            var semRegistros = new TabelaExportacao() { Descricao = "I2DETALHE", Campos = new List<string>() { "CODIGOMESTRE" } };
            // A detail table with fields but no Registros makes 2208 fail; the next assertion
            // checks that the session's TABELAS_LOTE entry for table 2001 still holds the control
            // key of batch 2200.
            Assert.False(Enviar(2208, Tabela("I2MESTRE", new[] { "CODIGO", "NOME" }, new[] { "R3", "x" }), semRegistros).Sucesso);
            Assert.Equal(r.IdentificadorLote, ((Dictionary<int, LoteEntity>)PluginSharedMemory.Session["TABELAS_LOTE"])[2001].Codigo);
            // Maps the expected message to its result. Each failing batch has its own number from
            // 2201 to 2207, and the keys must differ or the dictionary initializer throws.
            var casos = new Dictionary<string, LoteResult>()
            {
                { "Lote já importado (2200).", Enviar(2200, Tabela("I2MESTRE", new[] { "CODIGO", "NOME" }, new[] { "R2", "x" })) },
                { "Lote vazio.", Enviar(2201, Tabela("I2MESTRE", new[] { "CODIGO", "NOME" })) },
                { "A tabela I2NADA não existe.", Enviar(2202, Tabela("I2NADA", new[] { "CODIGO" }, new[] { "1" })) },
                { "O campo XPTO não pertence à tabela I2MESTRE.", Enviar(2203, Tabela("I2MESTRE", new[] { "CODIGO", "NOME", "XPTO" }, new[] { "1", "a", "b" })) },
                { "O campo NOME da tabela I2MESTRE é obrigatório e deve ser exportado.", Enviar(2204, Tabela("I2MESTRE", new[] { "CODIGO" }, new[] { "1" })) },
                { "I2MESTRE: Valor QTD do registro 1 não é um(a) número inteiro válido(a) -> abc", Enviar(2205, Tabela("I2MESTRE", new[] { "CODIGO", "NOME", "QTD" }, new[] { "1", "a", "abc" })) },
                { "I2DETALHE: Valor DATA do registro 1 não é um(a) data/hora válido(a) -> 32/13/2024", Enviar(2206, Tabela("I2DETALHE", new[] { "CODIGOMESTRE", "DATA" }, new[] { "R1", "32/13/2024" })) },
                { "O lote não contém um registro mestre para o registro de detalhe 1 da tabela I2DETALHE.", Enviar(2207, Tabela("I2DETALHE", new[] { "CODIGOMESTRE" }, new[] { "SEMMESTRE" })) },
            };
            foreach (var caso in casos)
            {
                Assert.False(caso.Value.Sucesso);
                Assert.Equal(caso.Key, caso.Value.MensagemErro);
            }
            // None of 2201 to 2208 may leave a control row; count(*) comes back as long, hence 0L.
            Assert.Equal(0L, BancoTeste.Valor("select count(*) from integracao_controle where lote between 2201 and 2208"));
        }
    }
}
