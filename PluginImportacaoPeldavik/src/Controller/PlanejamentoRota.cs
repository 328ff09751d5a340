/*
 * Models a route-planning JSON payload and converts it to and from .NET objects. The payload is an
 * array of arrays of plans. Each plan carries start and end terminal codes, group codes and
 * descriptions, an expected arrival time and itinerary points ordered by Sequencia. FromJson and
 * ToJson both use Converter.Settings, so reading and writing follow the same date and metadata
 * rules.
 */
namespace PluginImportacaoPeldavik.Controller
{
    using System;

    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public partial class PlanejamentoRota
    {
        [JsonProperty("CodigoTerminalInicial")]
        public string CodigoTerminalInicial { get; set; }

        [JsonProperty("CodigoTerminalFinal")]
        public string CodigoTerminalFinal { get; set; }

        [JsonProperty("CodigoGrupoTerminalInicial")]
        public long? CodigoGrupoTerminalInicial { get; set; }

        [JsonProperty("CodigoGrupoTerminalFinal")]
        public long? CodigoGrupoTerminalFinal { get; set; }

        [JsonProperty("DescricaoInicial")]
        public string DescricaoInicial { get; set; }

        [JsonProperty("DescricaoFinal")]
        public string DescricaoFinal { get; set; }

        [JsonProperty("HoraPrevistaChegada")]
        public DateTimeOffset HoraPrevistaChegada { get; set; }

        [JsonProperty("Itinerarios")]
        public Itinerario[] Itinerarios { get; set; }

        /// <summary>
        /// The outer array holds groups of plans, so "[[{...}],[{...},{...}]]" gives two groups of
        /// one and two plans, and a JSON null literal gives null.
        /// </summary>
        public static PlanejamentoRota[][] FromJson(string json) => JsonConvert.DeserializeObject<PlanejamentoRota[][]>(json, Converter.Settings);
    }

    public partial class Itinerario
    {
        [JsonProperty("Latitude")]
        public long Latitude { get; set; }

        [JsonProperty("Longitude")]
        public long Longitude { get; set; }

        [JsonProperty("Sequencia")]
        public long Sequencia { get; set; }
    }
    
    public static class Serialize
    {
        public static string ToJson(this PlanejamentoRota[][] self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Dates are not converted while tokens are read, so IsoDateTimeConverter parses them, and
        /// a time with no offset is taken as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
