/*
 * Builds the one NHibernate session factory for the whole process on first use and opens sessions
 * from it. The database engine and connection string come from CommonConfig.bd, which must be set
 * before the first call. Once the factory is built it is cached, so later changes to
 * CommonConfig.bd do not affect it.
 */
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Importador.Common;
using NHibernate;
using ImportadorDA.Model.EntityMapping;

namespace ImportadorDA.NHibernateConfig
{
    /// <summary>
    /// Builds one NHibernate session factory for the process, from the maps in
    /// Model/EntityMapping, against Firebird or PostgreSQL as CommonConfig selects, and hands out
    /// sessions from it.
    /// </summary>
    public class ImportadorSessionFactory
    {
        private static ISessionFactory s_SessionFactory;
        private static readonly object s_Lock = new object();

        public static ISessionFactory CreateSession()
        {
            // The null check and the build both run under the lock, so threads that arrive
            // together on the first call build only one factory. If BuildSessionFactory throws,
            // the field stays null and the next call tries again.
            lock (s_Lock)
            {
                if (s_SessionFactory != null)
                    return s_SessionFactory;

                IPersistenceConfigurer configuraConexao;
                if (CommonConfig.bd.isFirebird)
                    configuraConexao = new FirebirdConfiguration().ConnectionString(CommonConfig.bd.ConexaoBanco);
                else
                    configuraConexao = PostgreSQLConfiguration.PostgreSQL82.ConnectionString(CommonConfig.bd.ConexaoBanco);

                // Each Mappings call registers one map class; an entity whose map is not added
                // here is unknown to every session.
                FluentConfiguration config =
                    Fluently.Configure()
                       .Database(configuraConexao)
                       .Mappings(m => m.FluentMappings.Add<ImportadorControleMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorEntidadeMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorFormaMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorIndicesRegistroMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorLinhaMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorLinhaEnlaceMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorLinhaEnlaceItinerarioMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorRepositorioFormaMap>())
                       .Mappings(m => m.FluentMappings.Add<ImportadorTabelasControleMap>());

                s_SessionFactory = config.BuildSessionFactory();
                return s_SessionFactory;
            }
        }

        public static ISession AbrirSession()
        {
            // Each call opens a new session on the shared factory; the caller owns that session
            // and must dispose it.
            return CreateSession().OpenSession();
        }
    }
}
