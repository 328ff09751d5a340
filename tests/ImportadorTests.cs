using System.Collections.Generic;
using ImportadorDA.Contract;
using ImportadorDA.Service;
using Xunit;

namespace Importador.Tests
{
    public class ImportadorTests
    {
        public ImportadorTests()
        {
            BancoTeste.Iniciar();
        }

        [Fact]
        public void EnviarLoteSemTabelasFalha()
        {
            var r = new ImportadorHorizontal().EnviarLote(new LoteExportacao() { CodigoLote = 9001, Tabelas = new List<TabelaExportacao>() });
            Assert.False(r.Sucesso);
            Assert.Equal("Lote vazio.", r.MensagemErro);
        }
    }
}
