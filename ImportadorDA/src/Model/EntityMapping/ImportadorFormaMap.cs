/*
 * Maps ImportadorForma onto the upper-case FORMAS table. The centre coordinates go to
 * CENTRO_LATITUDE and CENTRO_LONGITUDE.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;
using static ImportadorDA.Model.Sql_Fb_Pg_Import;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorFormaMap : ClassMap<ImportadorForma>
    {        
        public ImportadorFormaMap ()
        {
            Table(@"FORMAS");
            // Codigo is filled from the sequence named by ImportadorFormaRegistro.Increment when
            // the row is first saved, so callers leave it unset.
            Id(x => x.Codigo).Column("CODIGO").GeneratedBy.Sequence(ImportadorFormaRegistro.Increment);
            Map(x => x.CodigoEmpresa).Column("CODIGOEMPRESA");
            Map(x => x.Descricao).Column("DESCRICAO");
            Map(x => x.Identificador).Column("IDENTIFICADOR");
            Map(x => x.CentroLatitude).Column("CENTRO_LATITUDE");
            Map(x => x.CentroLongitude).Column("CENTRO_LONGITUDE");
            Map(x => x.Apagado).Column("APAGADO");
            Map(x => x.StatusForma).Column("STATUS_FORMA");
            Map(x => x.Tipo).Column("TIPO");
            Map(x => x.Raio).Column("RAIO");
        }
    }
}
