/*
 * Vertex row of a sector area, with latitude and longitude in integer millionths of a degree.
 */
namespace PluginFuncaoBrirobex
{
    public class Coordenadas
    {
        public int codigo { get; set; }
        public int codigoarea { get; set; }
        public int? latitude { get; set; }
        public int? longitude { get; set; }
    }
}
