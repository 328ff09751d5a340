/*
 * Maps ImportadorTabelasControle onto integracao_tabelas.
 */
using FluentNHibernate.Mapping;
using ImportadorDA.Model.Entity;

namespace ImportadorDA.Model.EntityMapping
{
    public class ImportadorTabelasControleMap : ClassMap<ImportadorTabelasControle>
    {        
        public ImportadorTabelasControleMap ()
        {
            Table(@"integracao_tabelas");
            // No Column calls appear, so Fluent NHibernate's default takes each column name from
            // its property name (codigo, codigo_controle, codigo_tabela).
            Id(x => x.codigo).GeneratedBy.Sequence(Sql_Fb_Pg_Import.ImportadorTabelasControle.Increment);
            Map(x => x.codigo_controle);
            Map(x => x.codigo_tabela);
        }
    }
}
