/*
 * Plugin function that takes a latitude and longitude, finds the sector whose area polygons
 * contain the point or come within a radius of it, and writes that sector's descriptions into the
 * result dictionary. Iniciar resets the static caches when the calendar day changes and takes the
 * shared DAO. Executar then reads the parameters, loads sectors for the company and service, and
 * ranks each sector by its best area distance. Sector lists and area polygons stay in static
 * dictionaries shared by all instances until the day changes.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.API;
using PluginFuncaoBrirobex.Model;
using System.Configuration;

namespace PluginFuncaoBrirobex.Plugin
{
    public class PluginIdentificarSetor : IPluginFuncao, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose so later calls do nothing.
        /// </summary>
        private volatile bool m_Disposed = false;

        public bool Iniciar()
        {
            try
            {
                // The caches start null, so the first call ever (s_UltimaRequisicao = MinValue)
                // creates them; on a new date, sector lists and polygons loaded the previous day
                // are discarded.
                if (s_UltimaRequisicao.Date != DateTime.Now.Date)
                {
                    s_SetoresTipo = new Dictionary<string, List<Setores>>();
                    s_AreasSetores = new Dictionary<Setores, List<Area>>();
                }
                s_UltimaRequisicao = DateTime.Now;
                // Executar uses m_DAO, so Iniciar must run before it.
                m_DAO = DAO.Instancia;
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Dispose();
                return false;
            }
        }

        public bool Executar(Dictionary<string, object> parametros, Dictionary<string, string> resultado, out string mensagemErro)
        {
            try
            {
                foreach (var parametro in parametros)
                    Logger.Debug(string.Format("{0}: {1}", parametro.Key, parametro.Value));

                // Coordinates must be boxed doubles; an int or string value is treated as missing.
                if (!(parametros.ContainsKey("LATITUDE") &&
                     parametros["LATITUDE"] is double &&
                     parametros.ContainsKey("LONGITUDE") &&
                     parametros["LONGITUDE"] is double))
                {
                    Logger.Debug("Sem coordenadas, não encontrado por padrão.");
                    mensagemErro = "Setor não encontrado.";
                    return false;
                }
                mensagemErro = null;

                DateTime inicio = DateTime.Now;

                // A missing key or wrong type here throws and ends in the catch, which returns
                // false with the logged message.
                var codigoEmpresa = (int)PluginSharedMemory.Session["CodigoEmpresa"];
                var latitude = (double)parametros["LATITUDE"];
                var longitude = (double)parametros["LONGITUDE"];
                var protocolo = (string)parametros["PROTOCOLO"];
                var servico = (string)parametros["SERVICO"];

                double raio;
                // Radius in meters comes from the RAIO parameter, else the RaioBuscaSetor setting,
                // else 50.
                if (parametros.ContainsKey("RAIO") && parametros["RAIO"] is double)
                    raio = (double)parametros["RAIO"];
                else if (!double.TryParse(ConfigurationManager.AppSettings["RaioBuscaSetor"], out raio))
                    raio = 50;
                var alvo = new Circulo(latitude, longitude, raio);

                Logger.Debug(string.Format("protocolo: {0}, tipo: {1}, latitude: {2}, longitude: {3}, codigoEmpresa: {4}", protocolo, servico, latitude, longitude, codigoEmpresa));

                bool achou = false;

                // carregar setores
                List<Setores> setores;
                // Sectors are cached by company and service type.
                string chaveSetores = codigoEmpresa + "|" + servico;
                // The list objects are reused until the day changes, so they also serve as stable
                // keys for s_AreasSetores.
                if (!s_SetoresTipo.TryGetValue(chaveSetores, out setores))
                {
                    setores = m_DAO.CarregarSetores(codigoEmpresa, servico);
                    s_SetoresTipo[chaveSetores] = setores;
                }
                Setores setorEncontrado = null;
                double distMin = double.MaxValue;
                foreach (var setor in setores)
                {
                    Logger.Debug(string.Format("Validando macrosetor {0}, setor {1}-{2}", setor.macro_setor, setor.identificador_setor, setor.descricao));

                    // carregar areas (tracado setor)
                    double distancia;
                    // achou stays true once any sector has matched; distancia is this sector's
                    // best area distance, or double.MaxValue when none matched.
                    achou |= ValidarAreas(setor, alvo, out distancia);
                    // Keeps the matched sector with the smallest distance; for example, a sector
                    // 30 m away is replaced by a later one whose area contains the point (-1).
                    if (achou && distancia < distMin)
                    {
                        setorEncontrado = setor;
                        distMin = distancia;
                    }
                    // No distance can beat a containing area (-1), so the search stops.
                    if (distancia < 0)
                        break; // asume que só existe um setor por area
                }

                if (achou)
                {
                    // setorEncontrado is set here, because achou turns true only together with a
                    // distance below double.MaxValue, which is below distMin on the first match.
                    resultado["MACRO_SETOR_DESCRICAO"] = setorEncontrado.macro_setor;
                    resultado["MACRO_SETOR_APELIDO"] = setorEncontrado.apelido_macro_setor;
                    resultado["SETOR_DESCRICAO"] = setorEncontrado.descricao;
                    resultado["SETOR_APELIDO"] = setorEncontrado.apelido_setor;
                    resultado["SETOR_IDENTIFICADOR"] = setorEncontrado.identificador_setor;
                    resultado["PROTOCOLO"] = protocolo;

                    Logger.Debug("Resultado:");
                    foreach (var r in resultado)
                        Logger.Debug(string.Format("  {0}: {1}", r.Key, r.Value));
                }
                else
                {
                    Logger.Debug("Setor não encontrado.");
                    mensagemErro = "Setor não encontrado.";
                }

                Logger.Debug("Tempo total (ms): " + (DateTime.Now - inicio).TotalMilliseconds);

                return achou;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The caller gets a message built from the exception instead of the not-found
                // text.
                mensagemErro = Logger.ErrorMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks every area and reports the smallest distance of those that match, so an area
        /// that contains the point (-1) wins; double.MaxValue when none matches.
        /// </summary>
        private bool ValidarAreas(Setores setor, Circulo alvo, out double distancia)
        {
            // Areas are loaded once per Setores object; the dictionary compares keys by reference,
            // since Setores does not override equality.
            distancia = double.MaxValue;
            bool achou = false;

            List<Area> areas;
            if (!s_AreasSetores.TryGetValue(setor, out areas))
            {
                areas = m_DAO.CarregarAreas(setor);
                s_AreasSetores[setor] = areas;
            }
            foreach (var area in areas)
            {
                double distanciaArea;
                // On a tie the earlier area is kept.
                if (area.Validar(alvo, out distanciaArea) && distanciaArea < distancia)
                {
                    distancia = distanciaArea;
                    achou = true;
                }
            }
            return achou;
        }

        public void Dispose()
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            if (m_DAO != null)
            {
                try
                {
                    // Clears the shared DAO instance; any error is swallowed so Dispose does not
                    // throw.
                    m_DAO.Dispose();
                }
                catch { }
                m_DAO = null;
            }
        }

        /// <summary>
        /// Static, so every plugin instance shares these caches; Iniciar replaces them when the day
        /// changes.
        /// </summary>
        private static Dictionary<string, List<Setores>> s_SetoresTipo = null;
        private static Dictionary<Setores, List<Area>> s_AreasSetores = null;
        private static DateTime s_UltimaRequisicao = DateTime.MinValue;

        private DAO m_DAO;
    }
}
