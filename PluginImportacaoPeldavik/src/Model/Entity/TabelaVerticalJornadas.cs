/*
 * Holds a nullable group code with line, table and jornada identifiers.
 */
namespace PluginImportacaoPeldavik.Model.Entity
{
    public class TabelaVerticalJornadas
    {
        public virtual int? codigo_grupo { get; set; }
        public virtual string identificador_linha { get; set; }
        public virtual string identificador_tabela { get; set; }
        public virtual string identificador_jornada { get; set; }
    }
}
