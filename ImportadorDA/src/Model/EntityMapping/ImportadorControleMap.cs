/*
 * Fluent NHibernate mapping of ImportadorControle onto integracao_controle. Each property is bound
 * to a lower-case column of the same name, and nullable properties are stored as SQL NULL when
 * empty.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorControleMap : ClassMap<ImportadorControle>
    {        
        public ImportadorControleMap ()
        {
            Table(@"integracao_controle");
            // No generator is named here, unlike the other keyed maps, which draw their codigo
            // from a sequence.
            Id(x => x.Codigo).Column("codigo");
            Map(x => x.Vigencia_De).Column("vigencia_de");
            Map(x => x.Vigencia_Ate).Column("vigencia_ate");
            Map(x => x.Lote).Column("lote");
            Map(x => x.Status).Column("status");
            Map(x => x.Apagado).Column("apagado");
            Map(x => x.Codigo_Empresa).Column("codigo_empresa");
            Map(x => x.Codigo_Empresa_Planejamento).Column("codigo_empresa_planejamento");
        }
    }
}
