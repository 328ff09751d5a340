/*
 * Models a line as a chain of links. ValorLinha holds the descriptions of its first and last stops
 * and a list of ValorEnlace, each joining a stop to the next with its expected arrival and the
 * ordered route points between them. The constructors create the lists empty, so AddEnlace and
 * AddItinerario can be called on a new object straight away.
 */
using System;
using System.Collections.Generic;

namespace ImportadorDA.Contract
{
    public class ValorLinha
    {        
        public String Identificador { get; set; }
        public String DescricaoInicial { get; set; }
        public String DescricaoFinal { get; set; }
        public List<ValorEnlace> Enlaces { get; set; }
        public ValorLinha()
        {
            Enlaces = new List<ValorEnlace>();
        }
        public void AddEnlace(ValorEnlace enlace)
        {
            Enlaces.Add(enlace);
        }
    }

    public class ValorEnlace
    {
        public String CodigoTerminalInicial { get; set; }
        public String CodigoTerminalFinal { get; set; }
        public Int32? CodigoGrupoTerminalInicial { get; set; }
        public Int32? CodigoGrupoTerminalFinal { get; set; }
        public String DescricaoInicial { get; set; }
        public String DescricaoFinal { get; set; }
        public DateTime HoraPrevistaChegada { get; set; }
        public List<ValorEnlaceItinerario> Itinerarios { get; set; }
        public ValorEnlace()
        {
            Itinerarios = new List<ValorEnlaceItinerario>();
        }
        public void AddItinerario(ValorEnlaceItinerario itinerario)
        {
            Itinerarios.Add(itinerario);
        }
    }

    public class ValorEnlaceItinerario
    {
        /// <summary>
        /// Filled by the planning processor in millionths of a degree, with Sequencia giving the
        /// point's order.
        /// </summary>
        public Int32 Latitude { get; set; }
        public Int32 Longitude { get; set; }
        public Int32 Sequencia { get; set; }
    }
}
