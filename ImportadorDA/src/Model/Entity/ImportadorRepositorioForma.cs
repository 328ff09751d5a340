/*
 * Row of TAB_VERT_REP_FORMAS that links a forma to a grupo by their codes, plus an Apagado marker.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorRepositorioForma
    {
        public virtual int Codigo { get; set; }
        public virtual int CodigoForma { get; set; }
        public virtual int CodigoGrupo { get; set; }
        public virtual string Apagado { get; set; }
    }
}
