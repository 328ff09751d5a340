/*
 * Plain data holder for a link between two terminal codes, with a description, an identifier and a
 * total distance, extending ObjetoLinha.
 */
using PluginImportacaoPeldavik.Model.Entity;

namespace PluginImportacaoPeldavik.Entity
{
    class EnlacePendenteEntity : ObjetoLinha
    {
        public int TerminalInicial { get; set; }
        public int TerminalFinal { get; set; }
        public string Descricao { get; set; }
        public string Identificador { get; set; }
        public int DistanciaTotal { get; set; }
    }
}
