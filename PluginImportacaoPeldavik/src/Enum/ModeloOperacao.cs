/*
 * Defines two ways of modelling an operation, with fixed values zero and one.
 */
namespace PluginImportacaoPeldavik.Enum
{
    public enum ModeloOperacao
    {
        OperacaoPorVinculacao = 0,
        OperacaoPorIntegracao = 1,
    }
}
