/*
 * Holds one link of a project line, from an initial group to a final group, with identifiers for
 * both ends and for the link.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaProjetosEnlaces
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_projeto_linha { get; set; }
        /// <summary>
        /// Both group codes are nullable, so either end may be unset.
        /// </summary>
        public virtual int? codigo_grupo_inicial { get; set; }
        public virtual int? codigo_grupo_final { get; set; }
        public virtual string identificador_inicial { get; set; }
        public virtual string identificador_final { get; set; }
        public virtual string identificador_enlace { get; set; }
        public virtual string apagado { get; set; }
    }
}
