/*
 * Loads sectors and their area polygons through one lazily created repository instance whose
 * sessions come from a shared NHibernate session factory. CarregarAreas groups coordinate rows by
 * area code and initializes each Area before returning it, so callers receive polygons ready for
 * Validar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Importador.Common;
using PluginFuncaoBrirobex.Plugin;
using NHibernateConfig = PluginImportacaoPeldavik.NHibernateConfig;

namespace PluginFuncaoBrirobex.Model
{
    public class DAO : RepositoryNHibernate, IDisposable
    {
        private DAO() { }
        public static DAO Instancia
        {
            get
            {
                // Created on first access, and again after Dispose clears it.
                if (s_Instancia == null)
                    s_Instancia = new DAO();
                return s_Instancia;
            }
        }
        private static DAO s_Instancia;

        public override NHibernate.ISession NewSession
        {
            // Each access opens a new session.
            get { return NHibernateConfig.PluginImpPeldavikSessionFactory.AbrirSession(); }
        }

        public void Dispose()
        {
            // Only drops the shared instance, so the next Instancia call builds a new one.
            s_Instancia = null;
        }

        internal List<Setores> CarregarSetores(int codigoEmpresa, string tipo)
        {
            // The anonymous object's member names fill the :codigo_empresa and :tipo_setor
            // parameters.
            return SelectSqlNoMap<Setores>(Sql_Fb_Pg_PluginFuncaoBrirobex.Setores.Sql, new { codigo_empresa = codigoEmpresa, tipo_setor = tipo }).ToList();
        }

        internal List<Area> CarregarAreas(Setores setor)
        {
            var coordenadas = SelectSqlNoMap<Coordenadas>(Sql_Fb_Pg_PluginFuncaoBrirobex.Coordenadas.Sql, new { codigo_setor = setor.codigo }).ToList();
            var dictAreas = new Dictionary<int, Area>();
            foreach (var coord in coordenadas)
            {
                Area area;
                // The first coordinate of an area code creates its Area and later ones append,
                // keeping query order so vertices stay in polygon sequence.
                if (!dictAreas.TryGetValue(coord.codigoarea, out area))
                {
                    area = new Area();
                    area.Codigo = coord.codigoarea;
                    area.Coordenadas = new List<Coordenadas>();
                    dictAreas[coord.codigoarea] = area;
                }
                area.Coordenadas.Add(coord);
            }
            // Iniciar needs the full vertex list, so it runs only after every row is grouped.
            dictAreas.Values.ToList().ForEach(x => x.Iniciar());
            return dictAreas.Values.ToList();
        }

    }
}
