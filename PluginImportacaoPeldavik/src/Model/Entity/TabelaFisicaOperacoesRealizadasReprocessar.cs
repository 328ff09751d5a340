/*
 * Marks one realized operation, by codigo_veiculos_op_real, with a processado string flag.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaOperacoesRealizadasReprocessar
    {
        public virtual int codigo { get; set; }
        public virtual int codigo_veiculos_op_real { get; set; }
        public virtual string processado { get; set; }
    }
}
