/*
 * Same shape as TabelaFisicaLinhasGrupo minus descricao, used as a separate row type.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasGrupoInsert
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_linha { get; set; }
        public virtual int? codigo_grupo { get; set; }
        public virtual string apagado { get; set; }
    }
}
