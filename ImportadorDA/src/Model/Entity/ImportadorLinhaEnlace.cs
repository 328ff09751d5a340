/*
 * Row of LINHAS_ENLACES tied to a linha through CodigoLinha. The start grupo is required, while
 * CodigoGrupoEntidadeFim may be null.
 */
namespace ImportadorDA.Model.Entity
{
    public class ImportadorLinhaEnlace
    {
        public virtual int Codigo { get; set; }
        public virtual int CodigoLinha { get; set; }
        public virtual int CodigoGrupoEntidadeIni { get; set; }
        public virtual int? CodigoGrupoEntidadeFim { get; set; }
        public virtual string Descricao { get; set; }
        public virtual string Apagado { get; set; }
        public virtual string Ativo { get; set; }
        public virtual string Minerado { get; set; }
    }
}
