/*
 * Pending link of a terminal group to a line from a given date.
 */
namespace PluginImportacaoPeldavik.Entity
{
    internal class VinculacaoTerminalPendenteEntity : ObjetoLinha
    {
        public int CodigoGrupoTerminal { get; set; }
        
        public VinculacaoTerminalPendenteEntity(){}
    }
}
