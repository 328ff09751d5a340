/*
 * Pending link between an entity group and a line.
 */
namespace PluginImportacaoPeldavik.Entity
{
    internal class VinculacaoLinhaPendenteEntity
    {
        public int CodigoGrupo { get; set; }
        public int CodigoLinha { get; set; }

        public VinculacaoLinhaPendenteEntity() { }
    }
}
