/*
 * Data shapes exchanged with the routes API. Rota is what ImportadorApiRoutes serializes, one per
 * line row, and a route can carry its terminals, each with its own itinerary points.
 */
using System;
using System.Collections.Generic;

namespace ImportadorDA.Controller.DalnoliaRoutes
{
    /// <summary>
    /// Wraps a list of routes under a single Rota property.
    /// </summary>
    public class ListaRota
    {
        public List<Rota> Rota { get; set; }
    }

    /// <summary>
    /// ImportadorApiRoutes sets only the importer code, line, table, journey and execution date.
    /// The other properties keep their defaults, so Terminais is serialized as null.
    /// </summary>
    public class Rota
    {
        public int Codigo { get; set; }
        public string codigoImportador { get; set; }
        public int CodigoEmpresa { get; set; }
        public int CodigoCliente { get; set; }
        public string Linha { get; set; }
        public string Descricao { get; set; }
        public string Tabela { get; set; }
        public string Jornada { get; set; }
        public DateTime DataExecucao { get; set; }
        public int diaDaSemana { get; set; }
        public List<Terminais> Terminais { get; set; }
    }

    public class Itinerario
    {
        public int Codigo { get; set; }
        public int CodigoEnlace { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Sequencia { get; set; }
    }

    /// <summary>
    /// Latitude and Longitude are strings here, unlike the double coordinates of Itinerario.
    /// </summary>
    public class Terminais
    {
        public int Codigo { get; set; }
        public int CodigoTerminal { get; set; }
        public string codigoIntegracao { get; set; }
        public string codigoIntegracaoProximoTerminal { get; set; }
        public int CodigoProximoTerminal { get; set; }
        public int SequenciaTerminal { get; set; }
        public string Descricao { get; set; }
        public DateTime HoraPrevistaChegada { get; set; }
        public DateTime HoraPrevistaSaida { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int Raio { get; set; }
        public List<Itinerario> Itinerario { get; set; }
    }


}
