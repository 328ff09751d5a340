/*
 * Three integer codes, tabela, indice and campo, with no key property of their own.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorIndices
    {
        public virtual int codigo_tabela { get; set; }
        public virtual int codigo_indice { get; set; }
        public virtual int codigo_campo { get; set; }
    }
}
