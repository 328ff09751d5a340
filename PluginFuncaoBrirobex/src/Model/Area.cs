/*
 * Models one sector area as a polygon and tests whether a search circle touches it. Iniciar must
 * run first: it turns the integer micro-degree vertices into Ponto values and builds the bounding
 * box edges. Validar then rejects circles that neither center in nor reach that box. Otherwise it
 * runs a ray-casting parity test over the vertex list and tracks the nearest edge distance,
 * reporting -1 when the center lies inside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PluginFuncaoBrirobex;

namespace PluginFuncaoBrirobex.Model
{
    class Area
    {
        internal int Codigo { get; set; }
        /// <summary>
        /// Vertices read in list order as the polygon outline; the last one connects back to the
        /// first.
        /// </summary>
        internal List<Coordenadas> Coordenadas { get; set; }
        /// <summary>
        /// Same vertices as Coordenadas converted to degrees, index-aligned with it; filled by
        /// Iniciar.
        /// </summary>
        internal List<Ponto> Pontos { get; set; }

        /// <summary>
        /// Bounding box edges, built by Iniciar and used only by ValidarBounds.
        /// </summary>
        private SegmentoReta Norte { get; set; }
        private SegmentoReta Leste { get; set; }
        private SegmentoReta Oeste { get; set; }
        private SegmentoReta Sul { get; set; }

        private Ponto TopLeft { get; set; }
        private Ponto BottomRight { get; set; }

        internal void Iniciar()
        {
            Pontos = new List<Ponto>();
            double minLat = double.MaxValue;
            double minLng = double.MaxValue;
            double maxLat = double.MinValue;
            double maxLng = double.MinValue;
            foreach (var coord in this.Coordenadas)
            {
                // Stored values are millionths of a degree, e.g. -23500000 becomes -23.5; a null
                // value makes .Value throw InvalidOperationException.
                double latitude = (coord.latitude.Value / 1000000.0);
                double longitude = (coord.longitude.Value / 1000000.0);
                Ponto ponto = new Ponto(latitude, longitude);
                minLat = Math.Min(minLat, ponto.Latitude);
                minLng = Math.Min(minLng, ponto.Longitude);
                maxLat = Math.Max(maxLat, ponto.Latitude);
                maxLng = Math.Max(maxLng, ponto.Longitude);
                Pontos.Add(ponto);
            }
            // Bounding box corners: top is the largest latitude, left the smallest longitude.
            Ponto pTL = new Ponto(maxLat, minLng);
            Ponto pTR = new Ponto(maxLat, maxLng);
            Ponto pBL = new Ponto(minLat, minLng);
            Ponto pBR = new Ponto(minLat, maxLng);
            this.Norte = new SegmentoReta(pTL, pTR);
            this.Leste = new SegmentoReta(pTR, pBR);
            this.Sul = new SegmentoReta(pBR, pBL);
            this.Oeste = new SegmentoReta(pTL, pBL);
            TopLeft = pTL;
            BottomRight = pBR;
        }

        internal bool Validar(Circulo c, out double distancia)
        {
            // The bounding box check runs first, so areas far from the circle skip the per-edge
            // loop.
            distancia = double.MaxValue;
            if (!ValidarBounds(c))
                return false;
            return ValidarArestas(c, out distancia);
        }
        
        /// <summary>
        /// Point in polygon algorithm
        /// </summary>
        private bool ValidarArestas(Circulo c, out double distancia)
        {
            bool inside = false;

            // The center is converted back to micro-degrees so it can be compared with the integer
            // vertex values.
            int lon = Convert.ToInt32(c.Centro.Longitude * 1000000);
            int lat = Convert.ToInt32(c.Centro.Latitude * 1000000);
            int j = 0;
            distancia = double.MaxValue;
            var list = this.Coordenadas;
            var points = this.Pontos;
            for (int i = 0; i < list.Count; i++)
            {
                j = i + 1;
                if (j == list.Count)
                    j = 0;
                // Edge i→j straddles the center's latitude; the half-open test counts a vertex
                // shared by two edges only once.
                if ((list[i].latitude < lat && list[j].latitude >= lat)
                    || (list[j].latitude < lat && list[i].latitude >= lat)) {
                    // Longitude where the edge crosses that latitude; each crossing west of the
                    // center flips parity, so an odd count means inside.
                    if (list[i].longitude + ((lat - list[i].latitude) / (double?)(list[j].latitude - list[i].latitude)) * (list[j].longitude - list[i].longitude) < lon)
                    {
                        inside = !inside;
                    }
                }
                // Tracks the shortest distance in meters from the center to any edge, measured to
                // the edge point closest in degree space.
                distancia = Math.Min(distancia, DistanciaCirculo(c, points[i], points[j]));
            }
            // Inside is reported as -1 so callers ranking by distance favor a containing area.
            if (inside)
                distancia = -1;

            // An area the center lies outside still matches when some edge is within the radius.
            return inside || distancia <= c.Raio;
        }

        /// <summary>
        /// Meters from the center to the nearest point of segment ini–fim.
        /// </summary>
        private double DistanciaCirculo(Circulo c, Ponto ini, Ponto fim)
        {
            var segmento = new SegmentoReta(ini, fim);
            var projetado = Geo.Projetar(segmento, c.Centro);
            return Geo.Distancia(c.Centro, projetado);
        }

        private bool ValidarCirculo(Circulo c, Ponto ini, Ponto fim)
        {
            var segmento = new SegmentoReta(ini, fim);
            var projetado = Geo.Projetar(segmento, c.Centro);
            return c.Dentro(projetado);
        }

        /// <summary>
        /// True when the center lies in the bounding box or the circle reaches the closest point of
        /// one of its four edges. Example: box latitudes 0..1, center latitude 1.0001, radius 50 m;
        /// the center is outside, but about 11 m from Norte, so it passes.
        /// </summary>
        private bool ValidarBounds(Circulo c)
        {
            Ponto p = c.Centro;
            if (p.Latitude <= TopLeft.Latitude &&
                p.Latitude >= BottomRight.Latitude &&
                p.Longitude >= TopLeft.Longitude &&
                p.Longitude <= BottomRight.Longitude)
                return true;
            
            return c.Dentro(Geo.Projetar(Norte, c.Centro)) ||
                   c.Dentro(Geo.Projetar(Leste, c.Centro)) ||
                   c.Dentro(Geo.Projetar(Oeste, c.Centro)) ||
                   c.Dentro(Geo.Projetar(Sul, c.Centro));
        }
    }
}
