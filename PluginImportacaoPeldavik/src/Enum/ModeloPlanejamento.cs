/*
 * Defines three planning models, with explicit values zero to two.
 */
namespace PluginImportacaoPeldavik.Enum
{
    public enum ModeloPlanejamento
    {
        Automatico = 0,
        LinhaPorTerminal = 1,
        LinhaPorTabela = 2,
    }
}
