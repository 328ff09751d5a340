/*
 * Defines three planning levels, with explicit values zero to two.
 */
namespace PluginImportacaoPeldavik.Enum
{
    public enum NivelPlanejamento
    {
        Linha = 0,
        Tabela = 1,
        Jornada = 2,
    }
}
