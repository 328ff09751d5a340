/*
 * Represents a region as a ring of GLatLng vertices plus a bounding box, and tests points with an
 * even-odd ray cast after a quick box check. Vertices come from an existing GArrayLatLng or from
 * stored coordinates; in both cases the box is rebuilt here from the vertex list. The ring is
 * closed implicitly, so the first vertex need not be repeated at the end.
 */
using System;
using System.Collections.Generic;

namespace PluginImportacaoPeldavik.Model.Entity.GEntity
{

    //-----------------------------
    // Objetos relativos a regiões.
    //-----------------------------

    public class GPolygon
    {
        private int fId = 0;
        private GArrayLatLng fPontos = null;
        private GBounds fBounds = null;
        private string fOptions = string.Empty;
        private bool fEnviado = false;
        private bool fMostrando = false;
        private string fCor = string.Empty;
        private string fApelido = string.Empty;
        private string fDescricao = string.Empty;

        public int Id
        {
            get { return fId; }
            set { fId = value; }
        }

        public GArrayLatLng Pontos
        {
            get { return fPontos; }
            set { fPontos = value; }
        }

        public GBounds Bounds
        {
            get { return fBounds; }
        }

        public string Options
        {
            get { return fOptions; }
            set { fOptions = value; }
        }

        public bool Enviado
        {
            get { return fEnviado; }
            set { fEnviado = value; }
        }

        public bool Mostrando
        {
            get { return fMostrando; }
            set { fMostrando = value; }
        }

        public string Cor
        {
            get { return fCor; }
            set { fCor = value; }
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

        public GPolygon()
            : base()
        {
            fPontos = new GArrayLatLng();
            fBounds = new GBounds();
        }

        public GPolygon(GArrayLatLng Pontos, string Options)
            : base()
        {
            fPontos = Pontos;
            fOptions = Options;
            fBounds = new GBounds();

            for (int a = 0; a < fPontos.Lista.Count; a++)
            {
                fBounds.Extend(fPontos.Lista[a]);
            }
        }

        public GPolygon(List<FormaCoordenadas> Pontos, string Options)
            : base()
        {
            fPontos = new GArrayLatLng(Pontos);
            fOptions = Options;
            fBounds = new GBounds();

            for (int a = 0; a < fPontos.Lista.Count; a++)
            {
                fBounds.Extend(fPontos.Lista[a]);
            }
        }

        public bool Contem(GLatLng Point)
        {
            bool Result = false;
            int a;

            // Points outside the box are rejected without walking the edges.
            if (!fBounds.Contem(Point))
            {
                return Result;
            }

            int j = 0;

            for (a = 0; a < fPontos.Lista.Count; a++)
            {
                // j is the vertex after a, wrapping to 0 for the last one, so each pass looks at
                // edge a→j and the final pass closes the ring.
                j++;

                if (j == fPontos.Lista.Count)
                    j = 0;

                // An edge counts only if it straddles the point's latitude, with one end strictly
                // below it and the other at or above it. This keeps the denominator below nonzero
                // and stops a vertex lying on that latitude from being counted twice on a
                // pass-through.
                if ((fPontos.Lista[a].Lat < Point.Lat && fPontos.Lista[j].Lat >= Point.Lat)
                    || (fPontos.Lista[j].Lat < Point.Lat && fPontos.Lista[a].Lat >= Point.Lat))
                {
                    // Longitude where the edge crosses the point's latitude; each crossing west of
                    // the point flips Result, so an odd count means inside. For example, with
                    // square (0,0),(0,2),(2,2),(2,0) as (Lat,Lng) and point (1,1), only edges
                    // (0,2)→(2,2) at Lng 2 and (2,0)→(0,0) at Lng 0 qualify. One of them lies
                    // west, so the point is inside.
                    double xintersect = fPontos.Lista[a].Lng + (Point.Lat - fPontos.Lista[a].Lat) / (fPontos.Lista[j].Lat - fPontos.Lista[a].Lat) * (fPontos.Lista[j].Lng - fPontos.Lista[a].Lng);

                    if (xintersect < Point.Lng)
                    {
                        Result = !Result;
                    }
                }
            }
            return Result;
        }
    }
}
