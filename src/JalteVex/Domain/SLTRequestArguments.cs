/*
 * Builds a request payload as one dictionary. Each typed property reads and writes a single fixed
 * key in RawData, and JsonSerialize writes that whole dictionary as compact JSON. Reads go through
 * a GetValue extension on the dictionary. BasicProperties and CustomProperties are kept as nested
 * dictionaries rather than as objects.
 */
using JalteVex.Utils.Json;
using JalteVex.Domain;
using System.Collections.Generic;
using Newtonsoft.Json;
using JalteVex.Utils;

namespace JalteVex.Domain
{
	public class SLTRequestArguments
	{
		/// <summary>
		/// Backing store for every property. The RawData getter returns this same instance, so keys
		/// that callers add directly are also included by JsonSerialize.
		/// </summary>
		Dictionary<string, object> _rawData;

		/// <summary>
		/// Per-instance settings. Unlike SLTFeatureGenerator's settings, these register no custom
		/// converters.
		/// </summary>
		JsonSerializerSettings _jsonSerializerSettings;

		public SLTRequestArguments()
		{
			_rawData = new Dictionary<string, object>();
			_jsonSerializerSettings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
				ContractResolver = new Welnora.Core.Utils.Newtonsoft.Json.Serialization.CamelCasePropertyNamesExceptDictionaryKeysContractResolver(),
			};
		}

		public Dictionary<string, object> RawData
		{
			get { return _rawData; }
		}
        
		public string Action
		{
            get { return RawData.GetValue<string>("action"); }
            set { RawData["action"] = value; }
		}

        public string Client {
            get { return RawData.GetValue<string>("client"); }
            set { RawData["client"] = value; }
        }

        public string DeviceId
		{
            get { return RawData.GetValue<string>("deviceId"); }
            set { RawData["deviceId"] = value; }
		}

		public string SocialId {
            get { return RawData.GetValue<string>("socialId"); }
            set { RawData["socialId"] = value; }
		}

		public string ClientKey
		{
            get { return RawData.GetValue<string>("clientKey"); }
            set { RawData["clientKey"] = value; }
		}

		public List<SLTFeature> DefaultFeatures
		{
            get { return RawData.GetValue<List<SLTFeature>>("defaultFeatures"); }
            set { RawData["defaultFeatures"] = value; }
		}

		public string ApiVersion
		{
            get { return RawData.GetValue<string>("apiVersion"); }
            set { RawData["apiVersion"] = value; }
		}

        public string SnapshotId
		{
            get { return RawData.GetValue<string>("snapshotId"); }
            set { RawData["snapshotId"] = value; }
		}

		public bool Ping
		{
            // A stored value that is not a bool makes this unboxing cast throw
            // InvalidCastException.
            get { return (bool)RawData.GetValue("ping"); }
            set { RawData["ping"] = value; }
		}

		public SLTBasicProperties BasicProperties
		{
			// Builds a new SLTBasicProperties on every read, so the returned object is not cached.
			// A missing entry, or one that is not a Dictionary<string, object>, passes null to the
			// constructor.
			get { return new SLTBasicProperties(RawData.GetValue("basicProperties") as Dictionary<string, object>); }
            // Stores the wrapper's RawData rather than the wrapper itself, so the payload holds a
            // plain nested dictionary. Assigning null throws here.
            set { RawData["basicProperties"] = value.RawData; }
		}

		public Dictionary<string, object> CustomProperties
		{
            // The "as" cast gives null when the entry is absent or is of another type.
            get { return RawData.GetValue("customProperties") as Dictionary<string, object>; }
            set { RawData["customProperties"] = value; }
		}

		public string Id
		{
            get { return RawData.GetValue<string>("id"); }
            set { RawData["id"] = value; }
		}

		public string Source
		{
            get { return RawData.GetValue<string>("source"); }
            set { RawData["source"] = value; }
		}

		public string OS
		{
			get { return RawData.GetValue<string>("os"); }
			set { RawData["os"] = value; }
		}

		public string Email
		{
			get { return RawData.GetValue<string>("email"); }
			set { RawData["email"] = value; }
		}

		public string JsonSerialize()
		{
			// Compact single-line JSON. The settings' null handling also applies to nested objects
			// such as the default features.
			return JsonConvert.SerializeObject(RawData, Formatting.None, _jsonSerializerSettings);
		}
	}
}
