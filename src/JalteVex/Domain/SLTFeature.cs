/*
 * Public feature model copied from an internal feature. When serialized, IsRequired is written
 * under the name "required" and Type as its enum name rather than a number.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using JalteVex.Utils.Json;
using JalteVex.Utils;
using JalteVex.Domain.Model;
using JalteVex.Domain.InternalModel;

namespace JalteVex.Domain
{
	public class SLTFeature
	{
		/// <summary>
		/// Doubled braces are literal braces for string.Format; {0} takes Token and {1} takes
		/// Properties.
		/// </summary>
		const string ToStringPattern = "Feature {{ token : {0} , value : {1}}}";

		/// <summary>
		/// Copies each field; Properties is the same dictionary instance as the internal feature's,
		/// so a change through either object is seen by both.
		/// </summary>
		public SLTFeature(SLTInternalFeature internalFeature)
		{
			this.Token = internalFeature.Token;
			this.Version = internalFeature.Version;
			this.IsRequired = internalFeature.IsRequired;
			this.Type = internalFeature.Type;
			this.Properties = internalFeature.Properties;
		}

		public string Token { get; set; }

		public string Version { get; set; }

		[JsonProperty("required")]
		public bool IsRequired { get; set; }

		[JsonConverter(typeof(StringEnumConverter))]
		public SLTFeatureType Type { get; set; }

		public Dictionary<string, object> Properties { get; set; }

		public override string ToString()
		{
			return string.Format(ToStringPattern, Token, Properties);
		}
	}
}
