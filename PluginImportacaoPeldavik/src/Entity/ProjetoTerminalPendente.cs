/*
 * Pending project terminal tying a project to an entity group, converted to and from
 * TabelaFisicaProjetosTerminais.
 */
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    internal class ProjetoTerminalPendente
    {
        public int Codigo { get; set; }
        public int CodigoProjeto { get; set; }
        public int CodigoGrupo { get; set; }

        public ProjetoTerminalPendente() { }

        public ProjetoTerminalPendente(TabelaFisicaProjetosTerminais terminal) : this()
        {
            // Both nullable codes are read with .Value and throw when null.
            Codigo = terminal.codigo;
            CodigoProjeto = terminal.codigo_projeto.Value;
            CodigoGrupo = terminal.codigo_grupo_entidade.Value;
        }

        /// <summary>
        /// The output row always has apagado set to "F".
        /// </summary>
        public TabelaFisicaProjetosTerminais ConverterParaEntidade()
        {
            return new TabelaFisicaProjetosTerminais()
            {
                apagado = "F",
                codigo = Codigo,
                codigo_grupo_entidade = CodigoGrupo,
                codigo_projeto = CodigoProjeto
            };
        }
    }
}
