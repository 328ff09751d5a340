/*
 * SQL text for the two queries the DAO runs, each exposed as the Sql property of a nested class
 * named after the row type it fills. Parameters use the :name form and are matched to anonymous
 * object members in DAO.
 */
using System.Linq;

namespace PluginFuncaoBrirobex.Model
{
    #region Sql_Fb_Pg_PluginFuncaoBrirobex

    public static class Sql_Fb_Pg_PluginFuncaoBrirobex
    {
        #region Coordenadas
        
		public static class Coordenadas
        {
            public static string Sql {
                get { 
                    // Rows for every area of one sector, ordered by area and then coordinate code;
                    // DAO grouping and the edge loop in Area take this order as each polygon's
                    // vertex sequence. Column names match the Coordenadas properties.
                    return @"
                    select
                        sac.codigo,
                        sac.codigoarea,
                        sac.latitude,
                        sac.longitude
                    from
                        setores_areas sa
                        inner join setores_areas_coordenadas sac on sac.codigoarea = sa.codigo
                    where
                        sa.codigosetor = :codigo_setor
                    order by
                        sac.codigoarea, sac.codigo
                    ";
                }
            }
        }
        #endregion Coordenadas
        
        #region Setores
        
		public static class Setores
        {
            public static string Sql {
                get { 
                    // Sectors whose own row, type and macro-sector all have apagado = 'F', limited
                    // to one company and to the type whose chave_estrangeira equals the requested
                    // service; aliases match the Setores property names.
                    return @"
                    select
                        s.codigo,
                        s.descricao,
                        s.apelido as apelido_setor,
                        s.chave_estrangeira as identificador_setor,
                        ms.descricao as macro_setor,
                        ms.apelido as apelido_macro_setor
                    from
                        setores s
                        inner join setores_tipo st on st.codigo = s.codigotipo
                        inner join macrosetores ms on ms.codigo = s.codigomacrosetor
                    where
                        s.apagado = 'F'
                        and st.apagado = 'F'
                        and ms.apagado = 'F'
                        and ms.codigoempresa = :codigo_empresa
                        and st.chave_estrangeira = :tipo_setor         
                    ";
                }
            }
        }
        #endregion Setores

    }
    #endregion Sql_Fb_Pg_PluginFuncaoBrirobex
}
