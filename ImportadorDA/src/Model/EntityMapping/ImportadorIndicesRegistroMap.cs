/*
 * Maps ImportadorIndicesRegistro onto tab_vert_rep_indices, with each lower-case property bound to
 * the column of the same name.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorIndicesRegistroMap : ClassMap<ImportadorIndicesRegistro>
    {
        public ImportadorIndicesRegistroMap()
        {
            Table(@"tab_vert_rep_indices");
            // Each new row takes its codigo from the sequence named by
            // Sql_Fb_Pg_Import.ImportadorIndicesRegistro.Increment.
            Id(x => x.codigo).Column("codigo").GeneratedBy.Sequence(Sql_Fb_Pg_Import.ImportadorIndicesRegistro.Increment);
            Map(x => x.codigo_indice).Column("codigo_indice");
            Map(x => x.codigo_tabela).Column("codigo_tabela");
            Map(x => x.codigo_grupo).Column("codigo_grupo");
            Map(x => x.codigo_controle).Column("codigo_controle");
            Map(x => x.indice).Column("indice");
            Map(x => x.apagado).Column("apagado");
        }
    }
}
