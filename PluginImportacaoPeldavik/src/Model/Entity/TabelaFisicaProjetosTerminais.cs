/*
 * Links a project to a group entity with a deletion flag.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaProjetosTerminais
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_projeto { get; set; }
        public virtual int? codigo_grupo_entidade { get; set; }
        public virtual string apagado { get; set; }
    }
}
