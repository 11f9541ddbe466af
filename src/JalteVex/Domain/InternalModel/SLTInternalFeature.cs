using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalteVex.Domain.InternalModel
{
    /// <summary>
    /// A feature as received, cached or shipped, with the same JSON names as SLTFeature.
    /// </summary>
    public class SLTInternalFeature
    {
        public string Token { get; set; }

        public string Version { get; set; }

        [JsonProperty("required")]
        public bool IsRequired { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public SLTFeatureType Type { get; set; }

        public Dictionary<string, object> Properties { get; set; }
    }
}
