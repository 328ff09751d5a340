/*
 * Pairs a Forma with a group; all three codes are nullable, even codigo.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaFormasGrupo
    {
        public virtual int? codigo { get; set; }
        public virtual int? codigo_forma { get; set; }
        public virtual int? codigo_grupo { get; set; }
    }
}
