/*
 * Maps ImportadorLinhaEnlace onto LINHAS_ENLACES, with every property bound to an upper-case
 * column of the same name.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorLinhaEnlaceMap : ClassMap<ImportadorLinhaEnlace>
    {
        public ImportadorLinhaEnlaceMap()
        {
            Table(@"LINHAS_ENLACES");
            Id(x => x.Codigo).Column("CODIGO").GeneratedBy.Sequence(Sql_Fb_Pg_Import.ImportadorLinhaEnlace.Increment);
            Map(x => x.CodigoLinha).Column("CODIGOLINHA");
            Map(x => x.CodigoGrupoEntidadeIni).Column("CODIGOGRUPOENTIDADEINI");
            // The property is nullable, so an enlace without an end grupo is stored with NULL in
            // CODIGOGRUPOENTIDADEFIM.
            Map(x => x.CodigoGrupoEntidadeFim).Column("CODIGOGRUPOENTIDADEFIM");
            Map(x => x.Descricao).Column("DESCRICAO");
            Map(x => x.Apagado).Column("APAGADO");
            Map(x => x.Ativo).Column("ATIVO");
            Map(x => x.Minerado).Column("MINERADO");
        }
    }
}
