/*
 * Pending project line, converted to and from TabelaFisicaProjetosLinhas with the same field
 * mapping both ways.
 */
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    internal class ProjetoLinhaPendente
    {
        public int Codigo { get; set; }
        public int CodigoProjeto { get; set; }
        public string Identificador { get; set; }
        public string Descricao { get; set; }

        public ProjetoLinhaPendente() { }

        public ProjetoLinhaPendente(TabelaFisicaProjetosLinhas linha) : this()
        {
            Codigo = linha.codigo;
            // codigo_projeto must be non-null; .Value throws otherwise.
            CodigoProjeto = linha.codigo_projeto.Value;
            Descricao = linha.descricao;
            Identificador = linha.identificador;
        }

        /// <summary>
        /// The built row is always marked not deleted.
        /// </summary>
        public TabelaFisicaProjetosLinhas ConverterParaEntidade()
        {
            return new TabelaFisicaProjetosLinhas()
            {
                apagado = "F",
                codigo = Codigo,
                codigo_projeto = CodigoProjeto,
                descricao = Descricao,
                identificador = Identificador
            };
        }
    }
}
