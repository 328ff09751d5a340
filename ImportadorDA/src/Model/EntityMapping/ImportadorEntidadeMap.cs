/*
 * Maps ImportadorEntidade onto tab_vert_repositorio, binding each property to the lower-case
 * column of the same name. A null value in any nullable property is written as SQL NULL.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;
using ImportadorTerminaisData = ImportadorDA.Model.Sql_Fb_Pg_Import.ImportadorTerminaisData;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorEntidadeMap : ClassMap<ImportadorEntidade>
    {        
        public ImportadorEntidadeMap ()
        {
            Table(@"tab_vert_repositorio");
            // On first save, NHibernate takes the next value of the sequence named by
            // ImportadorTerminaisData.Increment and assigns it to Codigo. That name reaches this
            // file through the alias declared above.
            Id(x => x.Codigo).Column("codigo").GeneratedBy.Sequence(ImportadorTerminaisData.Increment);
            Map(x => x.Codigo_Controle).Column("codigo_controle");
            Map(x => x.Codigo_Grupo).Column("codigo_grupo");
            Map(x => x.Codigo_Pk_Pai).Column("codigo_pk_pai");
            Map(x => x.Codigo_Campo).Column("codigo_campo");
            Map(x => x.Codigo_Tabela).Column("codigo_tabela");
            Map(x => x.Valor_String).Column("valor_string");
            Map(x => x.Valor_Inteiro).Column("valor_inteiro");
            // Valor_Float is single precision, so values are held to float accuracy, not double.
            Map(x => x.Valor_Float).Column("valor_float");
            Map(x => x.Valor_DateTime).Column("valor_datetime");
            Map(x => x.Apagado).Column("apagado");
        }
    }
}
