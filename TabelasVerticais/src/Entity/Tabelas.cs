/*
 * Holds vertical-table metadata in memory: tables with their fields, master/detail links, indexes
 * and scripts, plus the enums for field kinds and storage types. Tables and fields sit in
 * process-wide static caches keyed by code, which callers fill and clear. The entity objects point
 * at each other, so a field knows its table and a link knows both of its tables and both of its
 * fields.
 */
using System.Collections.Generic;

namespace TabelasVerticais.Entity
{
    /// <summary>
    /// A vertical table of the company, with its fields, links, indexes and scripts. A physical
    /// table (Fisica) lives in the real table Descricao + "__" + CodigoTipo.
    /// </summary>
    public class TabelaEntity
    {
        private static readonly List<TabelaEntity> s_Tabelas = new List<TabelaEntity>();
        private static readonly Dictionary<int, TabelaEntity> s_Cache = new Dictionary<int, TabelaEntity>();

        public static List<TabelaEntity> Tabelas { get { return s_Tabelas; } }
        public static Dictionary<int, TabelaEntity> Cache { get { return s_Cache; } }

        /// <summary>
        /// Clears the table list and the table cache together; CampoEntity's field cache has its
        /// own ReiniciarCache and is not touched here.
        /// </summary>
        public static void ReiniciarCache()
        {
            s_Tabelas.Clear();
            s_Cache.Clear();
        }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public bool Fisica { get; set; }
        /// <summary>
        /// Part of a physical table's real name: Descricao linha with CodigoTipo 3 gives the table
        /// linha__3.
        /// </summary>
        public int CodigoTipo { get; set; }
        public List<CampoEntity> Campos { get; set; } = new List<CampoEntity>();
        /// <summary>
        /// These lists are get-only and start empty, so they are filled in place; only Campos can
        /// be replaced as a whole.
        /// </summary>
        public List<CampoEntity> CamposObrigatorios { get; } = new List<CampoEntity>();
        public List<AssociacaoTabelaEntity> AssociacoesPai { get; } = new List<AssociacaoTabelaEntity>();
        public List<AssociacaoTabelaEntity> AssociacoesFilho { get; } = new List<AssociacaoTabelaEntity>();
        public List<TabelaEntity> Filhos { get; } = new List<TabelaEntity>();
        public List<IndiceTabelaEntity> Indices { get; } = new List<IndiceTabelaEntity>();
        public List<ScriptEntity> Scripts { get; } = new List<ScriptEntity>();
        public List<RegistroHorizontalEntity> Registros { get; } = new List<RegistroHorizontalEntity>();
    }

    public class CampoEntity
    {
        private static readonly Dictionary<int, CampoEntity> s_Cache = new Dictionary<int, CampoEntity>();

        public static Dictionary<int, CampoEntity> Cache { get { return s_Cache; } }

        public static void ReiniciarCache()
        {
            s_Cache.Clear();
        }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string NomeAmigavel { get; set; }
        public TiposCampo TipoCampo { get; set; }
        public TiposFisicosCampo TipoFisicoCampo { get; set; }
        public string Mascara { get; set; }
        public int Tamanho { get; set; }
        public byte[] Script { get; set; }
        public TabelaEntity Tabela { get; set; }
        public bool Obrigatorio { get; set; }
        public bool Visivel { get; set; }
        public bool Exclusivo { get; set; }
        public bool Label { get; set; }
        public List<AssociacaoTabelaEntity> AssociacoesPai { get; } = new List<AssociacaoTabelaEntity>();
        public List<AssociacaoTabelaEntity> AssociacoesFilho { get; } = new List<AssociacaoTabelaEntity>();
    }

    /// <summary>
    /// Master/detail link: a detail's CampoFilho holds the value of its master's CampoPai.
    /// </summary>
    public class AssociacaoTabelaEntity
    {
        public int Codigo { get; set; }
        public TabelaEntity TabelaPai { get; set; }
        public TabelaEntity TabelaFilho { get; set; }
        public CampoEntity CampoPai { get; set; }
        public CampoEntity CampoFilho { get; set; }
    }

    public class IndiceTabelaEntity
    {
        public int Codigo { get; set; }
        public List<CampoEntity> Campos { get; set; } = new List<CampoEntity>();
        public TabelaEntity Tabela { get; set; }
    }

    public class ScriptEntity
    {
        public int Codigo { get; set; }
        /// <summary>
        /// "Assembly.dll[, Class]".
        /// </summary>
        public string Script { get; set; }
        public TabelaEntity Tabela { get; set; }
    }

    /// <summary>
    /// Field kinds, by their code in tab_vert_campos.codigo_campo_tipo.
    /// </summary>
    public enum TiposCampo
    {
        /// <summary>
        /// The numbers are the codes stored in the database, so changing one changes the meaning of
        /// rows already saved.
        /// </summary>
        ListaPesquisaCodigo = 1,
        ListaPesquisaDescricao = 2,
        ListaSelecao = 3,
        ListaSelecaoNumerica = 4,
        ListaSelecaoCondicional = 5,
        Numerico = 6,
        ListaPesquisaCoordenada = 7,
        Texto = 8,
        TextoNaoConvertivel = 9,
        Complemento = 10,
        Justificativa = 11,
        TextoEditavel = 12
    }

    /// <summary>
    /// How a value is stored. The spellings of each kind share one value.
    /// </summary>
    public enum TiposFisicosCampo
    {
        /// <summary>
        /// Because the aliases share a value, parsing any spelling, such as INT or int_, gives 1,
        /// the same as Inteiro, and a switch case on Inteiro covers all of them. Converting a value
        /// back to text yields one of its names, not necessarily the one that was parsed. A value
        /// outside 0 to 3 falls to the valor_string default in RegistroCampoEntity.
        /// </summary>
        Texto = 0, String = 0, string_ = 0,
        Inteiro = 1, Integer = 1, INT = 1, Inte = 1, int_ = 1,
        Numero = 2, Float = 2, DECIMAL = 2, Real = 2, float_ = 2,
        Data = 3, DateTime = 3, DATETIME = 3, data = 3
    }
}
