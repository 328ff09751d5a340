/*
 * Links a vehicle, by code and identifier, to a line table.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaLinhasVeiculos
    {
        public virtual int codigo { get; set; }
        public virtual int codigo_veiculo { get; set; }
        public virtual string identificador_veiculo { get; set; }
        public virtual int codigo_linha_tabela { get; set; }
    }
}
