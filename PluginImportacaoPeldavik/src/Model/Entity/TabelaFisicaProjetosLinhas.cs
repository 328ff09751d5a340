/*
 * Holds one line of a project with an identifier, description and deletion flag.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaProjetosLinhas
    {
        public virtual int codigo { get; set; }
        public virtual int? codigo_projeto { get; set; }
        public virtual string identificador { get; set; }
        public virtual string descricao { get; set; }
        public virtual string apagado { get; set; }
    }
}
