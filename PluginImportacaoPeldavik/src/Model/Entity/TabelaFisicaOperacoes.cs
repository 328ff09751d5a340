/*
 * A code and a description; the property names are upper-case, unlike the other entities.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaOperacoes
    {
        public virtual int CODIGO { get; set; }
        public virtual string DESCRICAO { get; set; }
    }
}
