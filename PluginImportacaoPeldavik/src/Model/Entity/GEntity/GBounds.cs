/*
 * Keeps a latitude/longitude box as north-east and south-west corners, grown with Extend and
 * queried for containment, overlap and centre. Emptiness is decided by Utils.GLatLngIsNull on both
 * corners. A box whose corners are (0,0) or out of range therefore counts as unset, and the next
 * Extend replaces it instead of growing it. Longitudes are compared as plain numbers, West against
 * East.
 */
namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    public class GBounds
    {
        private GLatLng fNorthEast;
        private GLatLng fSouthWest;

        public GLatLng NorthEast
        {
            get { return fNorthEast; }
        }

        public GLatLng SouthWest
        {
            get { return fSouthWest; }
        }

        public GBounds()
            : base()
        {
        }

        public GBounds(GBounds Bounds)
            : base()
        {
            fSouthWest = Bounds.SouthWest;
            fNorthEast = Bounds.NorthEast;
        }

        public GBounds(GLatLng SW, GLatLng NE)
            : base()
        {
            fSouthWest = SW;
            fNorthEast = NE;
        }

        /// <summary>
        /// Wraps the coordinates in a new GLatLng and defers to the point overload.
        /// </summary>
        public void Extend(double Lat, double Lng)
        {
            GLatLng ponto;

            ponto = new GLatLng();
            ponto.Lat = Lat;
            ponto.Lng = Lng;
            Extend(ponto);
        }

        public void Extend(GLatLng Point)
        {
            // A box counts as unset while both corners are unset (IsEmpty), so a point on the
            // equator does not reset it.
            if (IsEmpty())
            {
                fNorthEast = Point;
                fSouthWest = Point;
            }
            else
            {
                // Each coordinate is widened independently: Lat pushes north or south, and Lng
                // pushes east or west. For example, a box SW(1,1) NE(2,2) extended with (3,0)
                // becomes SW(1,0) NE(3,2).
                if (Point.Lat > fNorthEast.Lat)
                {
                    fNorthEast.Lat = Point.Lat;
                }
                if (Point.Lat < fSouthWest.Lat)
                {
                    fSouthWest.Lat = Point.Lat;
                }
                if (Point.Lng > fNorthEast.Lng)
                {
                    fNorthEast.Lng = Point.Lng;
                }
                if (Point.Lng < fSouthWest.Lng)
                {
                    fSouthWest.Lng = Point.Lng;
                }
                if (Point.Lng < fSouthWest.Lng)
                {
                    fSouthWest.Lng = Point.Lng;
                }
            }
        }

        public void Extend(GBounds Bounds)
        {
            // An unset box takes the other box's corners; otherwise each side moves out to
            // whichever box reaches further.
            if (IsEmpty())
            {
                fNorthEast = Bounds.NorthEast;
                fSouthWest = Bounds.SouthWest;
            }
            else
            {
                if (Bounds.NorthEast.Lat > fNorthEast.Lat)
                {
                    fNorthEast.Lat = Bounds.NorthEast.Lat;
                }
                if (Bounds.SouthWest.Lat < fSouthWest.Lat)
                {
                    fSouthWest.Lat = Bounds.SouthWest.Lat;
                }
                if (Bounds.NorthEast.Lng > fNorthEast.Lng)
                {
                    fNorthEast.Lng = Bounds.NorthEast.Lng;
                }
                if (Bounds.SouthWest.Lng < fSouthWest.Lng)
                {
                    fSouthWest.Lng = Bounds.SouthWest.Lng;
                }
            }
        }

        public string toJSON()
        {
            return "";
        }

        /// <summary>
        /// Plain average of the corners; for example, SW(-2,10) and NE(4,20) give (1,15).
        /// </summary>
        public GLatLng Centro()
        {
            return new GLatLng()
            {
                Lat = (fNorthEast.Lat + fSouthWest.Lat) / 2,
                Lng = (fNorthEast.Lng + fSouthWest.Lng) / 2,
            };
        }

        public bool Contem(GLatLng Point)
        {

            bool Result;

            var a = Point.Lat <= North();

            var b = Point.Lng <= East();

            var c = Point.Lat >= South();

            var d = Point.Lng >= West();

            // All four edges are inclusive: with SW(-1,-1) and NE(1,1), (1,0) is inside and
            // (1.0001,0) is not.
            Result = (Point.Lat <= North()) && (Point.Lng <= East()) && (Point.Lat >= South()) && (Point.Lng >= West());

            return Result;
        }

        /// <summary>
        /// True only when every corner of the other box lies inside this one, edges included.
        /// </summary>
        public bool ContemBounds(GBounds Bounds)
        {
            return Contem(Bounds.NorthEast)
                                && Contem(Bounds.NorthWest())
                                && Contem(Bounds.SouthWest)
                                && Contem(Bounds.SouthEast());
        }

        /// <summary>
        /// Overlap test: a corner of either box inside the other covers most cases. The last two
        /// clauses catch the cross shape, where one box is wider but shorter than the other and no
        /// corner of either lies inside the other.
        /// </summary>
        public bool Intersects(GBounds Bounds)
        {
            return (Contem(Bounds.NorthEast)
                                || Contem(Bounds.NorthWest())
                                || Contem(Bounds.SouthWest)
                                || Contem(Bounds.SouthEast())
                                || Bounds.Contem(NorthEast)
                                || Bounds.Contem(NorthWest())
                                || Bounds.Contem(SouthWest)
                                || Bounds.Contem(SouthEast()))
                                || ((Bounds.North() <= North()) && (Bounds.South() >= South()) && (Bounds.East() >= East()) && (Bounds.West() <= West()))
                                || ((Bounds.North() >= North()) && (Bounds.South() <= South()) && (Bounds.East() <= East()) && (Bounds.West() >= West()));
        }

        /// <summary>
        /// NorthWest is built from the NE latitude and the SW longitude; SouthEast below takes the
        /// reverse.
        /// </summary>
        public GLatLng NorthWest()
        {
            return new GLatLng()
            {
                Lat = fNorthEast.Lat,
                Lng = fSouthWest.Lng
            };
        }

        public GLatLng SouthEast()
        {
            return new GLatLng()
            {
                Lat = fSouthWest.Lat,
                Lng = fNorthEast.Lng
            };
        }

        public double North()
        {
            return fNorthEast.Lat;
        }

        public double South()
        {
            return fSouthWest.Lat;
        }

        public double East()
        {
            return fNorthEast.Lng;
        }

        public double West()
        {
            return fSouthWest.Lng;
        }

        public bool IsEmpty()
        {
            return Utils.GLatLngIsNull(fNorthEast) && Utils.GLatLngIsNull(fSouthWest);
        }
    }
}
