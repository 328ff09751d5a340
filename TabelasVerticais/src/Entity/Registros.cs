using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace TabelasVerticais.Entity
{
    /// <summary>
    /// A stored batch: Codigo is its control code, ChaveEstrangeira the sender's batch number.
    /// </summary>
    public class LoteEntity
    {
        public int Codigo { get; set; }
        public int ChaveEstrangeira { get; set; }
        public StatusLote Status { get; set; }
    }

    /// <summary>
    /// The first letter of integracao_controle.status.
    /// </summary>
    public enum StatusLote : byte
    {
        Importado = (byte)'I'
    }

    public enum TipoStatusIntegracaoFCV
    {
        Sucesso = 1
    }

    public enum TipoFinalPrevisto
    {
        FinalizacaoSistema = 3
    }

    /// <summary>
    /// One record of a table, with one RegistroCampoEntity per field.
    /// </summary>
    public class RegistroHorizontalEntity
    {
        private readonly Dictionary<string, string> m_Valores = new Dictionary<string, string>();

        public TabelaEntity Tabela { get; set; }
        public int CodigoGrupo { get; set; }
        public int? CodigoControle { get; set; }
        public List<RegistroCampoEntity> Registros { get; set; } = new List<RegistroCampoEntity>();
        public List<IndiceRegistroEntity> Indices { get; set; } = new List<IndiceRegistroEntity>();
        public Dictionary<string, string> ValoresNome { get; } = new Dictionary<string, string>();
        public Dictionary<int, string> ValoresCodigo { get; } = new Dictionary<int, string>();

        /// <summary>
        /// The value by field code; a field without a value reads as "".
        /// </summary>
        public string this[string codigoCampo]
        {
            get
            {
                string valor;
                return m_Valores.TryGetValue(codigoCampo, out valor) && valor != null ? valor : string.Empty;
            }
            set { m_Valores[codigoCampo] = value; }
        }

        public Dictionary<int, RegistroCampoEntity> GetHashCampos()
        {
            var hash = new Dictionary<int, RegistroCampoEntity>();
            foreach (var registro in Registros)
                hash[registro.Campo.Codigo] = registro;
            return hash;
        }
    }

    /// <summary>
    /// One field's value in a record. Entidade is the stored row behind it.
    /// </summary>
    public class RegistroCampoEntity
    {
        private string m_Valor;
        private bool m_ValorDefinido;

        public int Codigo { get; set; }
        public RegistroHorizontalEntity Registro { get; set; }
        public CampoEntity Campo { get; set; }
        public bool Novo { get; set; }
        public object Entidade { get; set; }

        /// <summary>
        /// When nothing set it, the typed value of Entidade that the field's physical type picks
        /// (valor_string, valor_inteiro, valor_float or valor_datetime), as text.
        /// </summary>
        public string Valor
        {
            get { return m_ValorDefinido ? m_Valor : ValorEntidade(); }
            set
            {
                m_Valor = value;
                m_ValorDefinido = true;
            }
        }

        private string ValorEntidade()
        {
            if (Entidade == null || Campo == null)
                return null;
            string coluna;
            switch (Campo.TipoFisicoCampo)
            {
                case TiposFisicosCampo.Inteiro: coluna = "valor_inteiro"; break;
                case TiposFisicosCampo.Numero: coluna = "valor_float"; break;
                case TiposFisicosCampo.Data: coluna = "valor_datetime"; break;
                default: coluna = "valor_string"; break;
            }
            PropertyInfo propriedade = Entidade.GetType().GetProperty(coluna,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            object valor = propriedade == null ? null : propriedade.GetValue(Entidade, null);
            return valor == null ? null : Convert.ToString(valor, CultureInfo.CurrentCulture);
        }
    }

    public class IndiceRegistroEntity
    {
        /// <summary>
        /// Shared counter for the temporary (negative) codes of new index rows.
        /// </summary>
        public static int IDEntidade;

        public object Entidade { get; set; }
        public bool Novo { get; set; }
        public IndiceTabelaEntity Indice { get; set; }
        public RegistroHorizontalEntity Registro { get; set; }
        public string Valor { get; set; }
    }
}
