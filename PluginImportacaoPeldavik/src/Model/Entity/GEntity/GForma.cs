/*
 * Wraps a stored shape and answers whether a point falls inside it, choosing the geometry by the
 * numeric Tipo. Regiao builds a GPolygon, Rota builds a GArrayLatLng polyline and Raio builds a
 * GCircle. Coordinates arrive as integer millionths of a degree and are divided by 1,000,000. Only
 * the field matching Tipo is filled, and Contem dispatches on the same Tipo. Any other Tipo,
 * including null, leaves all three null, and Contem returns false.
 */
using System.Linq;

namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    public class GForma
    {

        private int fCodigo = 0;
        private int? fTipo = 0;

        private GPolygon fPoligono = null; // Se a forma for Região, este objeto irá conter seus valores
        private GCircle fCirculo = null; // Se a forma for Raio, este objeto irá conter seus valores
        private GArrayLatLng fPolilinha = null; // Se a forma for Rota, este objeto irá conter seus valores

        private bool fPontoControle = false;

        public int Codigo
        {
            get { return fCodigo; }
            set { fCodigo = value; }
        }

        public int? Tipo
        {
            get { return fTipo; }
            set { fTipo = value; }
        }

        public GPolygon Poligono
        {
            get { return fPoligono; }
            set { fPoligono = value; }
        }

        public GCircle Circulo
        {
            get { return fCirculo; }
            set { fCirculo = value; }
        }

        public GArrayLatLng Polilinha
        {
            get { return fPolilinha; }
            set { fPolilinha = value; }
        }

        public bool PontoControle
        {
            get { return fPontoControle; }
            set { fPontoControle = value; }
        }

        public GForma(Forma Forma)
        {
            GLatLng Centro;

            Centro = new GLatLng();
            fCodigo = Forma.codigo;
            fTipo = Forma.tipo;

            if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Regiao)
            {
                fPoligono = new GPolygon(Forma.FormasCoordenadas.ToList(), "");
            }
            else if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Rota)
            {
                fPolilinha = new GArrayLatLng(Forma.FormasCoordenadas.ToList());
            }
            else
            {
                if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Raio)
                {
                    // For example, centro_latitude -23550520 gives a centre latitude of -23.55052.
                    Centro.Lat = (double)(Forma.centro_latitude / 1000000.0);
                    Centro.Lng = (double)(Forma.centro_longitude / 1000000.0);
                    // A null raio becomes 0, so the circle then contains only points measured at
                    // distance 0 from the centre.
                    fCirculo = new GCircle(Centro, Forma.raio.GetValueOrDefault());
                }
            }



        }

        /// <summary>
        /// Always builds a circle from integer millionths of a degree, whatever pTipo is; Contem
        /// consults the circle only when pTipo equals the Raio value. Codigo stays 0.
        /// </summary>
        public GForma(int pTipo, int pLat, int pLng, int pRaio, bool pPontoControle)
        {
            GLatLng Centro;

            Centro = new GLatLng();
            fTipo = pTipo;
            fPontoControle = pPontoControle;

            Centro.Lat = (double)pLat / 1000000;
            Centro.Lng = (double)pLng / 1000000;
            fCirculo = new GCircle(Centro, pRaio);
        }

        /// <summary>
        /// Same as the previous overload, with PontoControle false.
        /// </summary>
        public GForma(int pTipo, int pLat, int pLng, int pRaio) : this(pTipo, pLat, pLng, pRaio, false) { }

        public bool Contem(GLatLng Point)
        {
            bool Result = false;

            if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Regiao)
            {
                Result = fPoligono.Contem(Point);
            }
            else if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Rota)
            {
                // Routes are tested with a fixed tolerance of 15 passed to GArrayLatLng.Contem.
                Result = fPolilinha.Contem(Point, 15);
            }
            else if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Raio)
            {
                Result = fCirculo.Contem(Point);
            }
            return Result;
        }

        /// <summary>
        /// Only circles use RaioCirculo, in place of the stored radius; regions and routes behave
        /// as in the single-argument overload.
        /// </summary>
        public bool Contem(GLatLng Point, int RaioCirculo)
        {
            bool Result = false;

            if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Regiao)
            {
                Result = fPoligono.Contem(Point);
            }
            else if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Rota)
            {
                Result = fPolilinha.Contem(Point, 15);
            }
            else if (fTipo == (int)Sql_Fb_Pg_PluginPeldavik.Forma.TFormas.Raio)
            {
                Result = fCirculo.Contem(Point, RaioCirculo);
            }
            return Result;
        }
    }
}
