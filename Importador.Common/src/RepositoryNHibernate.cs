using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using NHibernate;
using NHibernate.Transform;

namespace Importador.Common
{
    /// <summary>
    /// Native SQL and LINQ reads on sessions from NewSession. A :param takes the parameter
    /// object's property of the same name, compared ignoring case and '_'; the properties left
    /// over go, in order, to the :params left over, in order of first appearance. Result columns
    /// fill T's properties of the same name, ignoring case; other columns are ignored.
    /// </summary>
    public abstract class RepositoryNHibernate
    {
        private static readonly Regex s_Parametro = new Regex(@"'[^']*'|::|(?<!:):([A-Za-z_][A-Za-z0-9_]*)");

        public abstract ISession NewSession { get; }

        public IEnumerable<T> SelectSqlNoMap<T>(string sql, object parametros)
        {
            using (var session = NewSession)
            {
                var linhas = Consulta(session, sql, parametros)
                    .SetResultTransformer(Transformers.AliasToEntityMap).List();
                return linhas.Cast<IDictionary>().Select(Preencher<T>).ToList();
            }
        }

        /// <summary>
        /// The first row as T, or null when there is none.
        /// </summary>
        public T SelectSqlUniqueResult<T>(string sql, object parametros)
        {
            return SelectSqlNoMap<T>(sql, parametros).FirstOrDefault();
        }

        /// <summary>
        /// The first column of the first row, or null.
        /// </summary>
        public object SelectSqlUniqueResult(string sql, object parametros)
        {
            using (var session = NewSession)
            {
                var linhas = Consulta(session, sql, parametros).List();
                if (linhas.Count == 0)
                    return null;
                var linha = linhas[0] as object[];
                return linha != null ? linha[0] : linhas[0];
            }
        }

        public List<T> MyQuery<T>(Expression<Func<T, bool>> filtro)
        {
            using (var session = NewSession)
                return session.Query<T>().Where(filtro).ToList();
        }

        /// <summary>
        /// The query on the given session, with its :params bound from parametros.
        /// </summary>
        protected static ISQLQuery Consulta(ISession session, string sql, object parametros)
        {
            var query = session.CreateSQLQuery(sql);
            var nomes = new List<string>();
            foreach (Match m in s_Parametro.Matches(sql))
                if (m.Groups[1].Success && !nomes.Contains(m.Groups[1].Value))
                    nomes.Add(m.Groups[1].Value);
            if (nomes.Count == 0 || parametros == null)
                return query;

            var propriedades = parametros.GetType().GetProperties().ToList();
            var restantes = new List<string>();
            foreach (var nome in nomes)
            {
                var p = propriedades.FirstOrDefault(x => Chave(x.Name) == Chave(nome));
                if (p == null)
                {
                    restantes.Add(nome);
                    continue;
                }
                Definir(query, nome, p, parametros);
                propriedades.Remove(p);
            }
            for (int i = 0; i < restantes.Count && i < propriedades.Count; i++)
                Definir(query, restantes[i], propriedades[i], parametros);
            return query;
        }

        private static string Chave(string nome)
        {
            return nome.Replace("_", "").ToLowerInvariant();
        }

        private static void Definir(IQuery query, string nome, PropertyInfo propriedade, object parametros)
        {
            object valor = propriedade.GetValue(parametros, null);
            Type tipo = Nullable.GetUnderlyingType(propriedade.PropertyType) ?? propriedade.PropertyType;
            query.SetParameter(nome, valor, NHibernateUtil.GuessType(tipo));
        }

        private static T Preencher<T>(IDictionary linha)
        {
            var colunas = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry c in linha)
                colunas[(string)c.Key] = c.Value;

            var resultado = Activator.CreateInstance<T>();
            foreach (var p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object valor;
                if (!p.CanWrite || !colunas.TryGetValue(p.Name, out valor) || valor == null || valor is DBNull)
                    continue;
                Type tipo = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!tipo.IsInstanceOfType(valor))
                    valor = tipo == typeof(string) ? Convert.ToString(valor)
                          : tipo.IsEnum ? Enum.ToObject(tipo, valor)
                          : Convert.ChangeType(valor, tipo);
                p.SetValue(resultado, valor, null);
            }
            return resultado;
        }
    }
}
