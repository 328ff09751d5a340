/*
 * One row of the sectors query; property names match that query's column aliases.
 */
namespace PluginFuncaoBrirobex
{
    public class Setores
    {
        public int codigo { get; set; }
        public string descricao { get; set; }
        public string apelido_setor { get; set; }
        public string identificador_setor { get; set; }
        public string macro_setor { get; set; }
        public string apelido_macro_setor { get; set; }
    }
}
