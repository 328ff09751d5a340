/*
 * Shape of a stop: its terminal code, description, identifier, a radius and integer coordinates,
 * which the planning processor stores in millionths of a degree.
 */
using System;

namespace ImportadorDA.Contract
{
    public class ValorForma
    {
        public Int32 CodigoTerminal { get; set; }
        public String Descricao { get; set; }
        public String IdentificadorTerminal { get; set; }
        public Int32 Latitude { get; set; }
        public Int32 Longitude { get; set; }
        public Int32 Raio { get; set; }
    }
}
