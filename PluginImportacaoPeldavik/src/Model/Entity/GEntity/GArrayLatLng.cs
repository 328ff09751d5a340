/*
 * Holds an ordered list of GLatLng points together with a GBounds box that each add extends. The
 * box covers the points added through the list constructor or Add; replacing Lista through its
 * setter does not update it. Points come either from stored coordinates converted at construction
 * or from the Add overloads, which return the new point's index.
 */
using System;
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{
    public class GArrayLatLng
    {
        private GBounds fBounds = null;
        private List<GLatLng> fLista;

        public GBounds Bounds
        {
            get { return fBounds; }
        }

        public List<GLatLng> Lista
        {
            get { return fLista; }
            set { fLista = value; }
        }

        /// <summary>
        /// Leaves fLista null, so Add on an instance built this way throws until Lista is set.
        /// </summary>
        public GArrayLatLng()
            : base()
        {
            fBounds = new GBounds();
        }

        /// <summary>
        /// Converts each FormaCoordenadas from integer millionths of a degree, appending points in
        /// the given order; for example, latitude -23550520 becomes -23.55052.
        /// </summary>
        public GArrayLatLng(List<FormaCoordenadas> Pontos)
            : base()
        {
            try
            {
                fBounds = new GBounds();
                fLista = new List<GLatLng>();

                for (int a = 0; a < Pontos.Count; a++)
                {
                    GLatLng ponto;

                    ponto = new GLatLng();
                    ponto.Lat = (double)Pontos[a].latitude / 1000000;
                    ponto.Lng = (double)Pontos[a].longitude / 1000000;
                    fLista.Add(ponto);
                    // Index a is the point just appended, since the list started empty and grows
                    // by one per pass.
                    fBounds.Extend(fLista[a]);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public int Add(GLatLng Value)
        {
            fLista.Add(Value);
            fBounds.Extend(fLista[fLista.Count - 1]);
            // Returns the zero-based index of the new point, which is Count - 1 after the append.
            return fLista.Count - 1;
        }

        public int Add(double Lat, double Lng, string HTML, DateTime DataHora, DateTime TempoParado)
        {
            GLatLng ponto;

            ponto = new GLatLng();
            ponto.Lat = Lat;
            ponto.Lng = Lng;
            ponto.DataHora = DataHora;
            fLista.Add(ponto);
            fBounds.Extend(fLista[fLista.Count - 1]);
            return fLista.Count - 1;
        }

        public bool Contem(GLatLng Point, int Raio)
        {
            return false;
        }
    }
}
