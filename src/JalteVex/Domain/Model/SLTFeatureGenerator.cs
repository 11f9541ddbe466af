using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using JalteVex.Domain.InternalModel;
using JalteVex.Utils.Json;
using JalteVex.Utils;

namespace JalteVex.Domain.Model
{
    public static class SLTFeatureGenerator
    {
        /// <summary>
        /// Shared settings: null values are dropped, no type names are read or written, and the
        /// resolver camel-cases member names while leaving dictionary keys as they are.
        /// </summary>
        static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.None,
			NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new Welnora.Core.Utils.Newtonsoft.Json.Serialization.CamelCasePropertyNamesExceptDictionaryKeysContractResolver(),
            Converters = {
                new SLTNestedDictionaryConverter(),
            }
        };

        /// <summary>
        /// Generates the new or extended(SLTGameLevelsFeature for example) feature out of internal feature 
        /// </summary>
        /// <returns>The feature out of internal feature.</returns>
        /// <param name="internalFeature">Internal feature.</param>
        public static SLTFeature GenerateFeatureOutOfInternalFeature(SLTInternalFeature internalFeature)
        {
            // Only LevelCollection features become the subclass, which parses its levels when
            // built; every other type stays a plain SLTFeature.
            if(internalFeature.Type == SLTFeatureType.LevelCollection)
            {
                return new SLTGameLevelsFeature(internalFeature);
            }
            return new SLTFeature(internalFeature);
        }

        /// <summary>
        /// Generates the properties out of json.
        /// </summary>
        /// <returns>The properties out of json.</returns>
        /// <param name="propertiesJson">Properties json.</param>
        public static Dictionary<string, object> GeneratePropertiesOutOfJson(string propertiesJson)
        {
            // Null or empty JSON gives null, not an empty dictionary, so callers must check for
            // null.
            if (string.IsNullOrEmpty(propertiesJson))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<Dictionary<string, object>>(propertiesJson, JsonSerializerSettings);
        }


		/// <summary>
		/// Generates the levels out of properties.
		/// </summary>
		/// <returns>The levels out of properties.</returns>
		/// <param name="properties">Properties.</param>
		public static List<SLTLevel> GenerateLevelsOutOfProperties(Dictionary<string, object> properties)
		{
            object levels = null;
			if(!properties.IsNullOrEmpty () && properties.ContainsKey("levels"))
            {
                levels = properties["levels"];
                // After the first parse the "levels" value is a generic object, so it is written
                // back to JSON and read again as a typed level list.
                var levelsJson = JsonConvert.SerializeObject(levels, Formatting.None, JsonSerializerSettings);
                levels = JsonConvert.DeserializeObject<List<SLTLevel>>(levelsJson);
            }

            // Null when properties are null or empty, lack "levels", or hold a JSON null there.
            return levels as List<SLTLevel>;
		}
	}
}
