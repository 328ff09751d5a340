/*
 * Holds a vehicle code with its identifier, description and placa.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaVeiculoIdentificador
    {
        public virtual int codigo { get; set; }
        public virtual string identificador { get; set; }
        public virtual string descricao { get; set; }
        public virtual string placa { get; set; }
    }
}
