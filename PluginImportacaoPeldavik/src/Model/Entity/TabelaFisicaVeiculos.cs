/*
 * Holds a vehicle with identifiers, placa, two string flags and a non-nullable operation code.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaFisicaVeiculos
    {
        public virtual int codigo { get; set; }
        public virtual string identificador { get; set; }
        public virtual string descricao { get; set; }
        public virtual string placa { get; set; }
        /// <summary>
        /// Vehicle-level and company-level flags are separate strings.
        /// </summary>
        public virtual string veiculo_usa_temporeal { get; set; }
        public virtual string empresa_usa_temporeal { get; set; }
        public virtual int codigo_operacao { get; set; }
    }
}
