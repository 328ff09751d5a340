/*
 * Plain holder of five integer codes that pair a parent table and field with a child table and
 * field.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorAssociacoes
    {
        public virtual int codigo { get; set; }
        public virtual int codigo_tabela_pai { get; set; }
        public virtual int codigo_tabela_filho { get; set; }
        public virtual int codigo_campo_pai { get; set; }
        public virtual int codigo_campo_filho { get; set; }
    }
}
