/*
 * Holds one extra information string linked to a vehicle alarm by codigo_veiculos_alarmes.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaVeiculosAlarmes_Inf_Din
    {
        public virtual int codigo { get; set; }
        public virtual int codigo_veiculos_alarmes { get; set; }
        public virtual string informacao { get; set; }
    }
}
