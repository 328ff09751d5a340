/*
 * Computes the ellipsoidal distance in metres between two points given in degrees, using
 * Vincenty's inverse iteration. The points are converted to radians, the longitude difference on
 * the auxiliary sphere is iterated until it settles, and a series correction is then applied.
 * Arguments are passed longitude first, then latitude. Utils wraps the call with latitude-first
 * overloads, and GCircle.Contem and Utils.DistanciaRetaPontoNew both reach it.
 */
using System;

namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    public static class DistanciaGPS
    {
        /// <summary>
        /// Ellipsoid constants used below: b is the semi-minor axis that scales the final result to
        /// metres, F is the flattening that gives the reduced latitudes, and ep_Sqr is the second
        /// eccentricity squared used in the series terms.
        /// </summary>
        public const double a = 6378137;
        public const double b = 6356752.3142;
        public const double e_Sqr = 0.006694379991013;
        public const double ep_Sqr = 0.00673949674227;
        public const double F = 0.00335281066474;
        /// <summary>
        /// Convergence threshold in radians: iteration stops once lambda changes by no more than
        /// this between passes.
        /// </summary>
        public const double epsilon = 1.0e-12;
        /// <summary>
        /// Guards the cos2SigmaM division: when cosSqAlpha (cos squared of alpha) is this small the
        /// line is equatorial and cos2SigmaM is taken as zero.
        /// </summary>
        public const double MinNumber = 1.0e-50;
        /// <summary>
        /// Iteration cap: iterCount starts at 1 and the loop continues only while it is below 100,
        /// so at most 99 passes run, after which the latest lambda is used as is.
        /// </summary>
        public const int MaxI = 100;

        private static double DegToRad(double angle)
        {
            return angle * (Math.PI / 180.0);
        }

        //Calculates distance between two GPS pos by inverse solution with two P (Lat|Lng|Alt).
        public static double DistanciaPontosGPS(double Lon1, double Lat1, double Lon2, double Lat2)
        {
            double L, U1, U2, lambda, lambdaOld, sinLambda, cosLambda, sinSigma;
            double cosSigma, sigma, sinAlpha, cos2SigmaM, C;
            double cosU1, sinU1, cosU2, sinU2;
            int iterCount = 0;
            double cosSqAlpha, cos2SigmaMSq, AA, BB, DD, DeltaSigma, s;

            // Identical points return 0 at once; going on would make sinSigma zero and the
            // sinAlpha division 0/0, yielding NaN.
            if (Lon1 == Lon2 && Lat1 == Lat2)
            {
                s = 0;
                return 0;
            }
            else
            {
                Lon1 = DegToRad(Lon1);
                Lon2 = DegToRad(Lon2);
                Lat1 = DegToRad(Lat1);
                Lat2 = DegToRad(Lat2);

                // L is the plain longitude difference in radians; for (lon 0, lat 0) to (lon 1,
                // lat 0) it is about 0.01745, and the result comes out near 111.3 km.
                L = Lon2 - Lon1;
                //Reduced latitude
                U1 = Math.Atan((1 - F) * Math.Tan(Lat1));
                //Reduced latitude
                U2 = Math.Atan((1 - F) * Math.Tan(Lat2));

                lambda = L;
                iterCount = 1;

                // cosU1 and sinU1 get 1e-15 added, so for the first point they are never exactly
                // zero at a pole or on the equator; the second point's terms are left exact.
                cosU1 = Math.Cos(U1) + 1.0e-15;
                sinU1 = Math.Sin(U1) + 1.0e-15;
                sinU2 = Math.Sin(U2);
                cosU2 = Math.Cos(U2);

                do
                {
                    lambdaOld = lambda;

                    sinLambda = Math.Sin(lambdaOld);
                    cosLambda = Math.Cos(lambdaOld);
                    // sinSigma and cosSigma give the angular separation on the auxiliary sphere
                    // for the current lambda; Atan2 keeps sigma in the right quadrant for
                    // separations beyond 90 degrees.
                    sinSigma = Math.Sqrt(cosU2 * sinLambda * (cosU2 * sinLambda) + (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda) * (cosU1 * sinU2 - sinU1 * cosU2 * cosLambda));
                    cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                    sigma = Math.Atan2(sinSigma, cosSigma);
                    sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                    // (1 + sinAlpha)(1 - sinAlpha) is cos squared of alpha; it is near zero for
                    // lines along the equator, which the MinNumber check handles.
                    cosSqAlpha = (1 + sinAlpha) * (1 - sinAlpha);

                    if (Math.Abs(cosSqAlpha) < MinNumber)
                        cos2SigmaM = 0;
                    else
                        cos2SigmaM = cosSigma - 2.0 * sinU1 * sinU2 / cosSqAlpha;

                    C = (F / 16.0) * cosSqAlpha * (4.0 + F * (4.0 - 3.0 * cosSqAlpha));
                    cos2SigmaMSq = Math.Pow(cos2SigmaM, 2);
                    // New estimate of lambda from the current sigma and alpha; the loop repeats
                    // until it agrees with the previous estimate within epsilon.
                    lambda = L + (1 - C) * F * sinAlpha * (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1.0 + 2.0 * cos2SigmaMSq)));
                    iterCount++;

                } while (iterCount < MaxI && Math.Abs(lambda - lambdaOld) > epsilon);

                // AA is u squared; BB and DD are the series coefficients for the distance
                // correction, evaluated in nested form.
                AA = ep_Sqr * cosSqAlpha;

                BB = 1.0 + AA / 16384 * (4096.0 + AA * (-768.0 + AA * (320.0 - 175.0 * AA)));

                DD = AA / 1024 * (256.0 + AA * (-128.0 + AA * (74.0 - 47.0 * AA)));

                DeltaSigma = DD * sinSigma * (cos2SigmaM + DD / 4.0 * ((-1.0 + 2.0 * cos2SigmaMSq) * cosSigma - DD / 6.0 * (-3.0 + 4.0 * Math.Pow(sinSigma, 2)) * (-3.0 + 4.0 * cos2SigmaMSq) * cos2SigmaM));

                // Result in metres: b times BB times the corrected angular distance, sigma minus
                // DeltaSigma.
                s = b * BB * (sigma - DeltaSigma);

                return s;
            }
        }
    }
}
