using System.Collections.Generic;
using JalteVex.Utils;

namespace JalteVex.Domain
{
    /// <summary>
    /// Basic user properties sent with the API calls; like SLTRequestArguments, every value lives
    /// in RawData, which is what gets sent.
    /// </summary>
    public class SLTBasicProperties
    {
        public SLTBasicProperties() : this(null)
        {
        }

        public SLTBasicProperties(Dictionary<string, object> rawData)
        {
            RawData = rawData ?? new Dictionary<string, object>();
        }

        public Dictionary<string, object> RawData { get; private set; }

        public string AppVersion
        {
            get { return RawData.GetValue<string>("appVersion"); }
            set { RawData["appVersion"] = value; }
        }

        public string DeviceType
        {
            get { return RawData.GetValue<string>("deviceType"); }
            set { RawData["deviceType"] = value; }
        }
    }
}
