/*
 * Builds one NHibernate session factory on first use, picking Firebird or PostgreSQL 8.2 from the
 * shared CommonConfig.bd settings and registering a fixed list of fluent entity maps. The factory
 * is cached in a static field, so later calls reuse it and the database choice and connection
 * string are read only once per process. AbrirSession sits on top of CreateSession and hands each
 * caller a fresh ISession from that shared factory.
 */
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Importador.Common;
using NHibernate;
using PluginImportacaoPeldavik.Model.EntityMap;

namespace PluginImportacaoPeldavik.NHibernateConfig
{
    public class PluginImpPeldavikSessionFactory
    {
        /// <summary>
        /// Stays null until a build completes; if BuildSessionFactory throws, it remains null and
        /// the next call tries the whole configuration again.
        /// </summary>
        private static ISessionFactory s_SessionFactory;

        /// <summary>
        /// Returns the factory, not a session; callers that want a session go through AbrirSession.
        /// </summary>
        public static ISessionFactory CreateSession()
        {
            // Once built, the factory is returned as is, so later changes to CommonConfig.bd are
            // not picked up.
            if(s_SessionFactory != null)
                return s_SessionFactory;

            IPersistenceConfigurer configuraConexao;
            // When isFirebird is false, PostgreSQL is used; ShowSql with FormatSql makes
            // NHibernate log each generated statement in indented form for either database.
            if (CommonConfig.bd.isFirebird)
                configuraConexao = new FirebirdConfiguration()
                                        .ConnectionString(CommonConfig.bd.ConexaoBanco)
                                        .ShowSql()
                                        .FormatSql();
            else configuraConexao = PostgreSQLConfiguration.PostgreSQL82
                                        .ConnectionString(CommonConfig.bd.ConexaoBanco)
                                        .ShowSql()
                                        .FormatSql();

            // Each Mappings call adds one class map, and all of them must be in place before
            // BuildSessionFactory, because a built factory cannot take more maps; an entity
            // missing here cannot be loaded or saved through sessions from this factory.
            FluentConfiguration config = 
                Fluently.Configure()
                   .Database(configuraConexao)
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaEnlacesMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaEnlacesItinerariosMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasCobradoresMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasEntidadesMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasGrupoInsertMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasInsertMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasItinerariosCoordenadasMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasItinerariosMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasTabelasJornadasMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasJornadasEnlaceMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasMotoristaMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasTabelasMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasTerminaisMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLinhasVeiculosMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaLogsMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaOperacaoRealizadaMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaOperacoesRealizadasReprocessarMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaProjetosEnlacesMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaProjetosLinhasMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaProjetosMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaProjetosTerminaisMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaVeiculosAlarmes_Inf_DinMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaVeiculosAlarmesMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaVeiculosMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaVerticalRegistrosTabelaMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaFusosHorariosMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaFormasMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaFormasCoordenadasMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaTabVertRepositorioMap>())
                   .Mappings(m => m.FluentMappings.Add<TabelaFisicaTabVertRepFormasMap>());

            // Assigned only after a successful build, so a failed build leaves no half-made
            // factory behind.
            s_SessionFactory = config.BuildSessionFactory();

            return s_SessionFactory;
        }

        /// <summary>
        /// Each call opens a new ISession that the caller owns and must dispose; only the factory
        /// is shared.
        /// </summary>
        public static ISession AbrirSession()
        {
            return CreateSession().OpenSession();
        }
    }
}
