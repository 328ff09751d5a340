/*
 * Pending project link between two groups of a project line, converted to and from a
 * TabelaFisicaProjetosEnlaces row.
 */
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    internal class ProjetoEnlacePendente
    {
        public int Codigo { get; set; }
        public int CodigoLinha { get; set; }
        public int CodigoGrupoInicial { get; set; }
        public int CodigoGrupoFinal { get; set; }
        public string IdentificadorInicial { get; set; }
        public string IdentificadorFinal { get; set; }
        public string IdentificadorEnlace { get; set; }

        public ProjetoEnlacePendente() { }

        /// <summary>
        /// Reads .Value on the three nullable codes, so a row with any of them null throws
        /// InvalidOperationException.
        /// </summary>
        public ProjetoEnlacePendente(TabelaFisicaProjetosEnlaces enlace) : this()
        {
            Codigo = enlace.codigo;
            CodigoGrupoFinal = enlace.codigo_grupo_final.Value;
            CodigoGrupoInicial = enlace.codigo_grupo_inicial.Value;
            // CodigoLinha takes codigo_projeto_linha, the project line's code.
            CodigoLinha = enlace.codigo_projeto_linha.Value;
            IdentificadorEnlace = enlace.identificador_enlace;
            IdentificadorFinal = enlace.identificador_final;
            IdentificadorInicial = enlace.identificador_inicial;
        }

        /// <summary>
        /// Builds a row always marked not deleted (apagado "F"), whatever the source row held.
        /// </summary>
        public TabelaFisicaProjetosEnlaces ConverterParaEntidade()
        {
            return new TabelaFisicaProjetosEnlaces()
            {
                apagado = "F",
                codigo = Codigo,
                codigo_grupo_final = CodigoGrupoFinal,
                codigo_grupo_inicial = CodigoGrupoInicial,
                codigo_projeto_linha = CodigoLinha,
                identificador_enlace = IdentificadorEnlace,
                identificador_final = IdentificadorFinal,
                identificador_inicial = IdentificadorInicial
            };
        }
    }
}
