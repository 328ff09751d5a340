/*
 * Links a line to a group with a description and a deletion flag.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasGrupo
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_linha { get; set; }
        public virtual int? codigo_grupo { get; set; }
        /// <summary>
        /// The Insert variant has no descricao, so this class carries one more field than
        /// TabelaFisicaLinhasGrupoInsert.
        /// </summary>
        public virtual string descricao { get; set; }
        public virtual string apagado { get; set; }
    }
}
