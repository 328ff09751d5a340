/*
 * Holds the SQL text and sequence names the importer uses against either Firebird or PostgreSQL,
 * with the choice made on each get from CommonConfig.bd.isFirebird. Each nested class groups the
 * query, the Increment name, or both, for one kind of data. Increment returns a GEN_ generator
 * name for Firebird and a SEQ_ sequence name otherwise. Queries bind named parameters marked with
 * a colon, such as :codigo_empresa, and most keep only rows whose apagado flag is 'F'. Of the
 * queries with content, only ImportadorTerminaisData.Sql rewrites its text for PostgreSQL; the
 * others are shared verbatim.
 */
using Importador.Common;
using System.Linq;

namespace ImportadorDA.Model
{
   public static class Sql_Fb_Pg_Import
    {
        public static class ImportadorTabelas
        {
            public static string Sql
            {
                get
                {
                    // Returns one row per live field of each live table of the company and skips
                    // tables with codigo_tipo 2. Ordering by table code and then field code keeps
                    // a table's fields adjacent, so table 5 with fields 10 and 12 yields two
                    // consecutive rows. The outer select over the alias sql only rewraps the inner
                    // result.
                    string s = @"
                    select sql.* from (
                    select
                        tv.codigo,
                        tv.descricao,
                        tv.codigo_tipo,
                        tv.fisica,
                        tvc.codigo as codigo_campo,
                        tvc.descricao as descricao_campo,
                        tvc.codigo_campo_tipo,
                        tvc.mascara,
                        tvc.tamanho,
                        tvc.nome_amigavel,
                        tvc.script,
                        tvc.exclusivo,
                        tvc.visivel,
                        tvc.obrigatorio,
                        tvc.label
                    from
                        tabelas_verticais tv
                        inner join tab_vert_campos tvc on tvc.codigo_tabela = tv.codigo
                    where
                        tv.codigo_empresa = :codigo_empresa
                        and tv.apagado = 'F'
                        and tvc.apagado = 'F'
                        and tv.codigo_tipo <> 2
                    order by
                        tv.codigo, tvc.codigo) as sql
                    ";
            
                    return s;
                }
            }
        }

        public static class ImportadorLinha
        {
            public static string Increment
            {
                // With isFirebird true this yields GEN_LINHAS, otherwise SEQ_LINHAS. Because the
                // property is evaluated on every get, a change to CommonConfig.bd shows up on the
                // next read.
                get { return (CommonConfig.bd.isFirebird) ? "GEN_LINHAS" : "SEQ_LINHAS"; }           
            }
                
        }

        public static class ImportadorLinhaEnlace
        {
            public static string Increment
            {
                get
                {
                    return (CommonConfig.bd.isFirebird) ? "GEN_LINHAS_ENLACES" : "SEQ_LINHAS_ENLACES";
                }
            }
        }

        public static class ImportadorLinhaEnlaceItinerario
        {
            public static string Increment
            {
                get
                {
                    return (CommonConfig.bd.isFirebird) ? "GEN_LINHAS_ENLACES_ITINERARIOS" : "SEQ_LINHAS_ENLACES_ITINERARIOS";
                }
            }
        }

        public static class ImportadorControle
        {            
            public static string Increment
            {
                get 
                {
                    return (CommonConfig.bd.isFirebird) ? "GEN_INTEGRACAO_CONTROLE" : "SEQ_INTEGRACAO_CONTROLE_CODIGO"; 
                }
            }

            public static string Sql
            {
                get
                {
                    // Matches control rows by the external batch number bound to :lote, not by
                    // their own codigo.
                    string s = @"
                    select
                       itc.codigo,
                       itc.vigencia_de,
                       itc.vigencia_ate,
                       itc.lote,
                       itc.status,
                       itc.apagado,
                       itc.codigo_empresa
                    from
                       integracao_controle itc
                    where
                       itc.lote = :lote
                       and itc.apagado = 'F'
                    ";

                    return s;
                }
            }
        }

        public static class ImportadorLotesData
        {
            public static string Sql
            {
                get
                {
                    // The between test is inclusive at both ends, so a row whose vigencia_de
                    // equals :datafinal is returned.
                    string s = @"
                    select
                        ic.codigo,
                        ic.lote,
                        ic.status
                    from
                        integracao_controle ic
                    where
                        ic.apagado = 'F'
                        and ic.codigo_empresa = :codigo_empresa
                        and ic.vigencia_de between :datainicial and :datafinal
                    ";

                    return s;
                }
            }
        }

        public static class ImportadorTerminaisData
        {
             public static string Increment
            {
                get 
                { 
                    // This is the same generator and sequence pair that
                    // ImportadorTabVertRepositorio.Increment returns.
                    return (CommonConfig.bd.isFirebird) ? "GEN_TAB_VERT_REPOSITORIO" : "SEQ_TAB_VERT_REPOSITORIO_CODIGO";               
                }
            }

            public static string Sql
            {
                get
                {
                    // "first (1)" is Firebird syntax for taking a single row; PostgreSQL takes
                    // "limit 1" instead.
                    string s = @"
                    select first (1)
                        tvr.codigo_grupo,
                        tvr.valor_string
                    from
                        tab_vert_repositorio tvr
                    where
                        tvr.apagado = 'F'
                        and tvr.codigo_tabela = :codigo_tabela
                        and tvr.codigo_campo = :codigo_campo
                        and tvr.valor_string = :codigo_terminal
                    ";

                    // The Replace must match "select first (1)" exactly as written in the literal
                    // above; if that text changes, the PostgreSQL form keeps the Firebird clause.
                    // The rewritten query starts with a plain select and ends with " limit 1"
                    // appended after the where clause. Since there is no order by, which matching
                    // row comes back is not fixed.
                    if (!CommonConfig.bd.isFirebird)
                        s = s.Replace("select first (1)", "select") + " limit 1";
                    return s;
                }
            }

            public static string SqlCodigoGrupo
            {
                get
                {
                    // Uses the same filter as Sql but with no row limit, so duplicate valor_string
                    // entries for one table and field give one row each.
                    string s = @"
                    select
                        tvr.CODIGO_GRUPO
                    from
                        tab_vert_repositorio tvr
                    where
                        tvr.apagado = 'F'
                        and tvr.codigo_tabela = :codigo_tabela
                        and tvr.codigo_campo = :codigo_campo
                        and tvr.valor_string = :codigo_terminal
                    ";

                    return s;
                }
            }
        }

        //SEQ_TAB_VERT_REP_FORMAS
        public static class ImportadorRepositorioForma
        {
            public static string Increment
            {
                get { return (CommonConfig.bd.isFirebird) ? "GEN_TAB_VERT_REP_FORMAS" : "SEQ_TAB_VERT_REP_FORMAS"; }
            }            
        }

        public static class ImportadorTabelasControle
        {
            public static string Increment
            {
                get 
                { 
                    return (CommonConfig.bd.isFirebird) ? "GEN_INTEGRACAO_TABELAS" : "SEQ_INTEGRACAO_TABELAS_CODIGO"; 
                }
            }
        }

        public static class ImportadorIndicesRegistro
        {
            public static string Increment
            {
                get 
                { 
                    return (CommonConfig.bd.isFirebird) ? "GEN_TAB_VERT_REP_INDICES_ID" : "SEQ_TAB_VERT_REP_INDICES_CODIGO"; 
                }
            }

            public static string Sql
            {
                get
                {
                    // Loads the live index rows of one record group, given in :codigo_grupo.
                    string s = @"
                    select
                        tvi.codigo,
                        tvi.codigo_indice,
                        tvi.codigo_tabela,
                        tvi.codigo_grupo,
                        tvi.codigo_controle,
                        tvi.indice,
                        tvi.apagado
                    from
                        tab_vert_rep_indices tvi
                    where
                        tvi.codigo_grupo = :codigo_grupo
                        and tvi.apagado = 'F'
                    ";

                    return s;
                }
            }
        }

        public static class ImportadorTabVertRepositorio
        {
            public static string Increment
            {
                get 
                { 
                    return (CommonConfig.bd.isFirebird) ? "GEN_TAB_VERT_REPOSITORIO" : "SEQ_TAB_VERT_REPOSITORIO_CODIGO";
                }
            }
        }

        public static class ImportadorLote
        {
            public static string Sql
            {
                get
                {
                    // The :codigoinlog flag picks the key column for the same :codigo value. With
                    // flag 1 and codigo 40 it matches ic.codigo = 40, and with flag 0 it matches
                    // ic.lote = 40. Any other flag value matches no row.
                    string s = @"
                    select
                        ic.codigo,
                        ic.lote,
                        ic.status
                    from
                        integracao_controle ic
                    where
                        ((:codigoinlog = 1 and ic.codigo = :codigo)
                        or (:codigoinlog = 0 and ic.lote = :codigo))
                        and ic.codigo_empresa = :codigo_empresa
                        and ic.apagado = 'F'
                    ";

                    return s;
                }
            }
        }

        public static class ImportadorTabelasLote
        {
            public static string Sql
            {
                get
                {
                    // Collects the tables tied to one control row from both tab_vert_repositorio
                    // and integracao_tabelas. The union removes duplicates, so a table present in
                    // both appears once. Neither branch filters on apagado, so deleted rows still
                    // count.
                    string s = @"
                    select distinct
                        tvr.codigo_tabela
                    from
                        tab_vert_repositorio tvr
                    where
                        tvr.codigo_controle = :codigolote
                    union
                    select
                        it.codigo_tabela
                    from
                        integracao_tabelas it
                    where
                        it.codigo_controle = :codigolote
                    ";

                    return s;
                }
            }
        }

        public static class ImportadorEntidade
        {
            public static string Sql
            {
                get
                {
                    // The external batch number arrives as :chave_estrangeira and is matched to
                    // ic.lote. Only repository rows are filtered on apagado; the control row's
                    // flag is not checked. Ordering by group and then codigo keeps each group's
                    // rows contiguous.
                    string s = @"
                    select
                        tvr.codigo,
                        tvr.codigo_controle,
                        tvr.codigo_grupo,
                        tvr.codigo_pk_pai,
                        tvr.codigo_campo,
                        tvr.codigo_tabela,
                        tvr.valor_string,
                        tvr.valor_inteiro,
                        tvr.valor_float,
                        tvr.valor_datetime,
                        tvr.apagado
                    from
                        integracao_controle ic
                        inner join tab_vert_repositorio tvr on tvr.codigo_controle = ic.codigo
                    where
                        ic.lote = :chave_estrangeira
                        and tvr.apagado = 'F'
                    order by
                        tvr.codigo_grupo, tvr.codigo
                    ";
                    return s;
                }
            }
        }

        public static class ImportadorScripts
        {
            public static string Sql
            {
                get
                {
                    // Returns the live scripts of every live table of the company; the join to
                    // tabelas_verticais serves only to filter by company and by the table's
                    // apagado flag.
                    string s = @"
                    select
                        tvs.codigo,
                        tvs.codigo_tabela,
                        tvs.codigo_tipo,
                        tvs.descricao,
                        tvs.script,
                        tvs.apagado
                    from
                        tab_vert_scripts tvs
                        inner join tabelas_verticais tv on tv.codigo = tvs.codigo_tabela
                    where
                        tv.codigo_empresa = :codigo_empresa
                        and tv.apagado = 'F'
                        and tvs.apagado = 'F'
                    ";
                    return s;
                }
            }
        }

        public static class ImportadorIndices
        {
            public static string Sql
            {
                get
                {
                    // The join to tab_vert_campos only drops index fields whose field is deleted.
                    // Ordering by index and then tic.codigo keeps each index's fields adjacent.
                    string s = @"
                    select
                        tvi.codigo_tabela,
                        tvi.codigo as codigo_indice,
                        tic.codigo_campo,
                        tic.script
                    from
                        tab_vert_indices tvi
                        inner join tab_vert_indices_campos tic on tic.codigo_indice = tvi.codigo
                        inner join tabelas_verticais tv on tv.codigo = tvi.codigo_tabela
                        inner join tab_vert_campos tvc on tvc.codigo = tic.codigo_campo
                    where
                        tv.codigo_empresa = :codigo_empresa
                        and tic.apagado = 'F'
                        and tvi.apagado = 'F'
                        and tv.apagado = 'F'
                        and tvc.apagado = 'F'                    
                    order by
                        tvi.codigo, tic.codigo
                    ";
                    return s;
                }
            }
        }

        public static class ImportadorAssociacoes
        {
            public static string Sql
            {
                get
                {
                    // The company is checked on the parent table only; the child table must be
                    // live but is not tested against :codigo_empresa.
                    string s = @"
                    select
                        tva.codigo,
                        tva.codigo_tabela_pai,
                        tva.codigo_tabela_filho,
                        tva.codigo_campo_pai,
                        tva.codigo_campo_filho
                    from
                        tab_vert_associacao tva
                        inner join tabelas_verticais tvp on tvp.codigo = tva.codigo_tabela_pai
                        inner join tabelas_verticais tvf on tvf.codigo = tva.codigo_tabela_filho
                    where
                        tvp.codigo_empresa = :codigo_empresa
                        and tva.apagado = 'F'
                        and tvp.apagado = 'F'
                        and tvf.apagado = 'F'
                    ";
                    return s;
                }
            }
        }

        public static class esqueleto
        {
            public static string Sql
            {
                get
                {
                    string s = string.Empty;
                    if (CommonConfig.bd.isFirebird)
                    {

                        s = @"
                        ";
                    }
                    else
                    {

                        s = @"
                        ";
                    }

                    return s;
                }
            }
        }

        #region Sequence
        public static class ImportadorFormaRegistro
        {
            public static string Increment
            {
                get { return (CommonConfig.bd.isFirebird) ? "GEN_FORMAS" : "SEQ_FORMAS"; }
            }
        }
        #endregion

    }
}
