/*
 * Computes the distance in metres between two GPS points given in degrees, using the iterative
 * Vincenty inverse method on the ellipsoid set by the constants below. DistanciaPontosGPS converts
 * the inputs to radians and iterates lambda until it settles. It then applies the series for A and
 * B to get the arc length.
 */
using System;

namespace PluginImportacaoPeldavik.Controller
{
    public static class DistanciaGPS
    {
        public const Double a = 6378137; // em  metros
        public const Double b = 6356752.31420; // em metros
        public const Double e_Sqr = 0.006694379991013;
        public const Double ep_Sqr = 0.00673949674227;
        /// <summary>
        /// F is the flattening. The literal 0.99664718933526 used below equals 1 - F, and
        /// 0.00020955066654625 equals F / 16.
        /// </summary>
        public const Double F = 0.00335281066474;
        /// <summary>
        /// epsilon bounds the change of lambda, in radians, that counts as converged. MaxI caps the
        /// loop counter, which starts at 1, so at most 99 passes run.
        /// </summary>
        public const Double epsilon = 1e-12;
        /// <summary>
        /// Threshold under which cos²α counts as zero, as on a path along the equator.
        /// </summary>
        public const Double MinNumber = 1e-50;
        public const Int32 MaxI = 100;

        // converte de graus para Radianos
        private static Double DegToRad(Double angle)
        {
            // Multiplies by π/180.
            return (angle * 0.017453292519943295);
        }

        /// <summary>
        /// Retorna a distância em metros entre dois pontos GPS.
        /// Calculo feito usando a fórmula de Vincenty
        /// </summary>
        /// <param name="Lon1">Longetude 1</param>
        /// <param name="Lat1">Latitude 1</param>
        /// <param name="Lon2">Longetude 2</param>
        /// <param name="Lat2">Latitude 2</param>
        /// <returns>distância em metros</returns>
        public static Double DistanciaPontosGPS(Double Lon1, Double Lat1, Double Lon2, Double Lat2)
        {
            Double dist;
            // Identical coordinates return 0 without iterating. Longitude is passed before
            // latitude.
            if ((Lon1 == Lon2) && (Lat1 == Lat2)) return 0;

            Lon1 = DegToRad(Lon1);
            Lon2 = DegToRad(Lon2);
            Lat1 = DegToRad(Lat1);
            Lat2 = DegToRad(Lat2);

            Double L, U1, U2, lambda, sinAlpha, sigma,
            sinSigma, cosSigma, cos2SigmaM, C;

            L = Lon2 - Lon1;
            // Reduced latitudes: atan((1 - F)·tan φ).
            U1 = Math.Atan(0.99664718933526 * Math.Tan(Lat1));
            U2 = Math.Atan(0.99664718933526 * Math.Tan(Lat2));

            lambda = L;
            int iterations = 1; // loop counter
            Double cosU1 = Math.Cos(U1) + 0.000000000000001;
            Double sinU1 = Math.Sin(U1) + 0.000000000000001;
            Double sinU2 = Math.Sin(U2);
            Double cosU2 = Math.Cos(U2);
            Double x;
            Double sinLambda;
            Double cosLambda;
            Double cosSqAlpha;

            do
            {
                // x keeps the previous lambda so the loop condition can test the change.
                x = lambda;
                sinLambda = Math.Sin(x);
                cosLambda = Math.Cos(x);

                sinSigma = Math.Sqrt((cosU2 * sinLambda) * (cosU2 * sinLambda) + (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda) * (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda));

                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = (1 + sinAlpha) * (1 - sinAlpha);
                // Avoids dividing by a near-zero cos²α; cos2σm is then taken as 0.
                if (Math.Abs(cosSqAlpha) < MinNumber)
                    cos2SigmaM = 0;
                else
                    cos2SigmaM = cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha;

                C = 0.00020955066654625 * cosSqAlpha * (4 + F * (4 - 3 * cosSqAlpha));

                Double sigmaM5 = Math.Pow(cos2SigmaM, 2);

                lambda = L + (1 - C) * F * sinAlpha * (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * sigmaM5)));

                iterations++;
            }
            while (!((iterations >= MaxI) || (Math.Abs(lambda - x) <= epsilon)));

            // After the loop, x is reused for u² = e'²·cos²α, which feeds the A and B series.
            x = (ep_Sqr * cosSqAlpha);

            Double A = 1 + x / 16384 * (4096 + x * (-768 + x * (320 - 175 * x)));
            Double B = x / 1024 * (256 + x * (-128 + x * (74 - 47 * x)));

            Double sigmaM =  (Math.Pow(cos2SigmaM, 2));
            
            Double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * ((-1 + 2 * sigmaM) * cosSigma - B / 6 * (-3 + 4 * Math.Pow(sinSigma, 2)) * (-3 + 4 * sigmaM) * cos2SigmaM));

            // The distance is the semi-minor axis times A times (σ − Δσ).
            dist = b * A * (sigma - deltaSigma);

            return (dist);
        }
    }
}
