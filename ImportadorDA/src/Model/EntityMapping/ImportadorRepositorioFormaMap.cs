/*
 * Maps ImportadorRepositorioForma onto TAB_VERT_REP_FORMAS. The key is drawn from the sequence
 * named by Sql_Fb_Pg_Import.ImportadorRepositorioForma.Increment.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorRepositorioFormaMap : ClassMap<ImportadorRepositorioForma>
    {        
        public ImportadorRepositorioFormaMap ()
        {
            Table(@"TAB_VERT_REP_FORMAS");
            Id(x => x.Codigo).Column("CODIGO").GeneratedBy.Sequence(Sql_Fb_Pg_Import.ImportadorRepositorioForma.Increment);
            Map(x => x.CodigoForma).Column("CODIGO_FORMA");
            Map(x => x.CodigoGrupo).Column("CODIGO_GRUPO");
            Map(x => x.Apagado).Column("APAGADO");
        }
    }
}
