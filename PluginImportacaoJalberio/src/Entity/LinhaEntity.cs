/*
 * Plain data record of a code, an identifier and a description, with no behaviour.
 */
namespace PluginImportacaoJalberio.Entity
{
    public class LinhaEntity
    {
        public int Codigo { get; set; }

        public string Identificador { get; set; }

        public string Descricao { get; set; }
    }

}
