/*
 * Geometry helpers: Distancia gives great-circle meters between points in degrees, and Projetar
 * finds the point of a segment closest to a point, treating latitude and longitude as flat axes.
 */
using System;

namespace PluginFuncaoBrirobex.Model
{
    static class Geo
    {
        static double DegToRad(double degrees)
        {
            return (degrees * Math.PI / 180.0);
        }
    
        public static double Distancia(Ponto p1, Ponto p2)
        {
            var lat1 = DegToRad(p1.Latitude);
            var lat2 = DegToRad(p2.Latitude);
            var lon1 = DegToRad(p1.Longitude);
            var lon2 = DegToRad(p2.Longitude);
            // Spherical law of cosines with an Earth radius of 6,371,000 m; identical points give
            // Acos(1) = 0.
            return Math.Acos(Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon2 - lon1)) * 6371000;
        }

        public static Ponto Projetar(SegmentoReta reta, Ponto ponto)
        {
           Ponto retaInicial = reta.Inicial;
           Ponto retaFinal = reta.Final;
           double retaSegX = retaFinal.Longitude - retaInicial.Longitude;
           double retaSegY = retaFinal.Latitude - retaInicial.Latitude;

           // r is the position of the perpendicular foot along the segment: 0 at Inicial, 1 at
           // Final, clamped below.
           double r = ((ponto.Longitude - retaInicial.Longitude) * retaSegX);
           r += ((ponto.Latitude - retaInicial.Latitude) * retaSegY);

           double mag = (retaSegX * retaSegX) + (retaSegY * retaSegY);
           // A zero-length segment gets r = -1 and returns Inicial.
           if (mag > 0) 
               r /= mag;
           else
               r = -1;
           
           if (r < 0)
               return retaInicial;
           if (r > 1)
               return retaFinal;
           
           // Example: segment (0,0)–(0,2) and point (1,1) give r = 2/4 = 0.5, so the result is
           // (0,1).
           return new Ponto((retaInicial.Latitude + (r * retaSegY)),  (retaInicial.Longitude + (r * retaSegX)));
        }
    }   
}
