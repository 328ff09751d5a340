/*
 * Collects helpers for splitting strings, formatting coordinates, testing coordinate validity and
 * measuring distances. The distance overloads take latitude first and reorder the arguments for
 * DistanciaGPS.DistanciaPontosGPS, which expects longitude first. GBounds relies on GLatLngIsNull
 * to decide whether a box is still unset.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    public static class Utils
    {
        /// <summary>
        /// Returns the zero-based Parte-th piece of Str split on Separador; for example, ("a;b;c",
        /// 1, ";") gives "b", part 2 gives "c" and part 3 gives an empty string. It also returns an
        /// empty string when Str starts with the separator, when Separador is empty (IndexOf
        /// returns 0) or when Parte is negative.
        /// </summary>
        public static string SubString(string Str, int Parte, string Separador)
        {
            string xStr;
            int xCnt, i;
            string Result = "";

            if ((Str.IndexOf(Separador) == 0) || (Parte < 0))
                return Result;

            xStr = Str;
            xCnt = 0;
            i = Separador.Length;

            while (xStr.IndexOf(Separador) >= 0)
            {
                Result = xStr.Substring(0, xStr.IndexOf(Separador));

                if (Parte == xCnt)
                    return Result;
                xStr = xStr.Substring(xStr.IndexOf(Separador) + i);
                xCnt++;
            }
            // The text after the last separator is the final piece; asking for a part beyond it
            // yields an empty string.
            Result = xStr;
            if (Parte > xCnt)
                Result = "";
            return Result;
        }

        public static string GLatLngToString(GLatLng Pt)
        {
            // Uses six decimals with invariant formatting, so the decimal mark is always a dot:
            // (1.5, -2) becomes "1.500000,-2.000000".
            return Pt.Lat.ToString("0.000000", System.Globalization.NumberFormatInfo.InvariantInfo) + ","
                         + Pt.Lng.ToString("0.000000", System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        public static string GLatLngToJSON(GLatLng Pt)
        {
            return GLatLngToJSON(Pt.Lat, Pt.Lng);
        }

        public static string GLatLngToJSON(double Lat, double Lng)
        {
            // Produces text of the form new GLatLng(lat,lng) with the same six-decimal invariant
            // formatting, not a JSON value.
            return "new GLatLng(" + Lat.ToString("0.000000", System.Globalization.NumberFormatInfo.InvariantInfo) + ","
                         + Lng.ToString("0.000000", System.Globalization.NumberFormatInfo.InvariantInfo) + ")";
        }

        public static bool GLatLngIsNull(GLatLng Pt)
        {
            bool Result = false;
            // A point counts as null when it is exactly (0,0) or outside ±90 latitude or ±180
            // longitude; the limits themselves are valid.
            if ((Pt.Lat == 0) && (Pt.Lng == 0))
                Result = true;
            else if ((Pt.Lat > 90) || (Pt.Lat < -90))
                Result = true;
            else if ((Pt.Lng > 180) || (Pt.Lng < -180))
                Result = true;
            return Result;
        }

        public static double DistanciaLatLng(GLatLng P1, GLatLng P2)
        {
            return DistanciaGPS.DistanciaPontosGPS(P1.Lng, P1.Lat, P2.Lng, P2.Lat);
        }

        public static double DistanciaLatLng(double Lat1, double Lng1, double Lat2, double Lng2)
        {
            return DistanciaGPS.DistanciaPontosGPS(Lng1, Lat1, Lng2, Lat2);
        }

        public static double DistanciaLatLng_Int(Int32 Lat1, Int32 Lng1, Int32 Lat2, Int32 Lng2)
        {
            // Inputs are integer millionths of a degree; for example, 1000000 is 1 degree.
            return DistanciaGPS.DistanciaPontosGPS((Double)Lng1 / 1000000D, (Double)Lat1 / 1000000D, (Double)Lng2 / 1000000D, (Double)Lat2 / 1000000D);
        }

        public static double DistanciaRetaPonto(GLatLng ptr1, GLatLng ptr2, GLatLng Point)
        {
            double yy;
            double b, c, zz;
            double Dist;

            // Treats latitude as a linear function of longitude through ptr1 and ptr2 (Lat = b·Lng
            // + yy) and takes the perpendicular distance in degree space, then scales it by π/180
            // and 6371. This needs ptr1.Lng nonzero and different from ptr2.Lng; otherwise the
            // divisions give infinite or NaN values.
            yy = (ptr2.Lat - (ptr2.Lng * ptr1.Lat / ptr1.Lng)) / (1 - (ptr2.Lng / (ptr1.Lng)));
            b = (ptr1.Lat / ptr1.Lng) - (yy / ptr1.Lng);
            c = (b * Point.Lng) - Point.Lat + yy;
            if (c < 0)
            {
                c = -1 * c;
            }

            zz = c / Math.Sqrt(b * b + 1);
            Dist = (zz / 180) * Math.PI * 6371;
            return Dist;
        }

        public static double DistanciaRetaPontoNew(GLatLng ptr1, GLatLng ptr2, GLatLng Point)
        {
            // Projects Point onto the segment in plain degree space: t is the projection
            // parameter, 0 at ptr1 and 1 at ptr2, and a zero-length segment gets t = -1 and
            // measures to ptr1.
            var h1 = ptr2.Lng - ptr1.Lng;
            var h2 = ptr2.Lat - ptr1.Lat;
            var t = (Point.Lng - ptr1.Lng) * h1;
            t += (Point.Lat - ptr1.Lat) * h2;
            if ((h1 * h1 + h2 * h2) > 0)
                t /= h1 * h1 + h2 * h2;
            else
                t = -1;
            GLatLng Pf;
            Double Dist;
            // A t outside 0..1 means the nearest point is an endpoint; otherwise the foot point is
            // used, and all distances are ellipsoidal, in metres. For example, ptr1 (0,0), ptr2
            // (0,2) as (Lat,Lng) and Point (1,1) give t = 0.5 and foot (0,1), so the result is the
            // distance from (0,1) to (1,1).
            if (t < 0)
            {
                Dist = DistanciaGPS.DistanciaPontosGPS(ptr1.Lng, ptr1.Lat,
                    Point.Lng, Point.Lat);
            }
            else if (t > 1)
            {
                Dist = DistanciaGPS.DistanciaPontosGPS(ptr2.Lng, ptr2.Lat,
                    Point.Lng, Point.Lat);
            }
            else
            {
                Pf = new GLatLng();
                Pf.Lng = ptr1.Lng + t * h1;
                Pf.Lat = ptr1.Lat + t * h2;
                Dist = DistanciaGPS.DistanciaPontosGPS(Pf.Lng, Pf.Lat,
                    Point.Lng, Point.Lat);
            }
            return Dist;
        }
    }
}
