/*
 * Models a circular area by centre and radius. A square GBounds around the centre serves quick box
 * checks, and an exact test measures the ellipsoidal distance to the centre. The box is rebuilt
 * whenever the centre is set, in the constructor or through the Centro setter. Setting Raio alone
 * keeps the box at its previous size.
 */
namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    //--------------------------------------
    // Objetos relativos a parada e círculos.
    //--------------------------------------

    public class GCircle
    {
        private int fId = 0;
        private GBounds fBounds = null;
        private int fRaio = 0;
        private string fApelido = string.Empty;
        private string fDescricao = string.Empty;

        private GLatLng fCentro;

        public int Id
        {
            get { return fId; }
            set { fId = value; }
        }

        public GLatLng Centro
        {
            get { return fCentro; }
            set { setCentro(value); }
        }

        public int Raio
        {
            get { return fRaio; }
            set { fRaio = value; }
        }

        public GBounds Bounds
        {
            get { return fBounds; }
        }

        public string Apelido
        {
            get { return fApelido; }
            set { fApelido = value; }
        }

        public string Descricao
        {
            get { return fDescricao; }
            set { fDescricao = value; }
        }

        public GCircle()
            : base()
        {
            // Default radius of 15, in the units Utils.DistanciaLatLng returns (metres).
            fRaio = 15;
            fBounds = new GBounds();
        }

        public GCircle(GLatLng Ponto, int Raio) : base()
        {
            GLatLng Pt1;
            GLatLng Pt2;

            Pt1 = new GLatLng();
            Pt2 = new GLatLng();
            fCentro = Ponto;
            fRaio = Raio;
            // The box half-width is the radius divided by 110952, applied equally to latitude and
            // longitude; a radius of 15 gives about 0.000135 degrees each way.
            Pt1.Lat = fCentro.Lat + (fRaio / 110952d);
            Pt1.Lng = fCentro.Lng + (fRaio / 110952d);

            Pt2.Lat = fCentro.Lat - (fRaio / 110952d);
            Pt2.Lng = fCentro.Lng - (fRaio / 110952d);

            fBounds = new GBounds();
            // The centre goes in first, so the empty box takes it as both corners; the two offset
            // points then stretch it to full size.
            fBounds.Extend(fCentro);
            fBounds.Extend(Pt1);
            fBounds.Extend(Pt2);
        }

        public bool Contem(GLatLng Point)
        {
            var Distancia = Utils.DistanciaLatLng(fCentro, Point);
            // Inclusive: a point exactly fRaio away counts as inside.
            return Distancia <= fRaio;
        }

        /// <summary>
        /// Same distance test, but against the given radius instead of the stored one.
        /// </summary>
        public bool Contem(GLatLng Point, int Raio)
        {
            var Distancia = Utils.DistanciaLatLng(fCentro, Point);
            return Distancia <= Raio;
        }

        protected void setCentro(GLatLng Ponto)
        {
            GLatLng Pt1;
            GLatLng Pt2;

            Pt1 = new GLatLng();
            Pt2 = new GLatLng();

            fCentro = Ponto;
            Pt1.Lat = fCentro.Lat + (fRaio / 110952d);
            Pt1.Lng = fCentro.Lng + (fRaio / 110952d);

            Pt2.Lat = fCentro.Lat - (fRaio / 110952d);
            Pt2.Lng = fCentro.Lng - (fRaio / 110952d);

            fBounds = new GBounds();
            fBounds.Extend(fCentro);
            fBounds.Extend(Pt1);
            fBounds.Extend(Pt2);
        }
    }
}
