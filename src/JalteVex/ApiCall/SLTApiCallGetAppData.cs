/*
 * Builds the "getAppData" call: the snapshot id, the ping flag and the user's properties are
 * copied into the request arguments when the SLTApiCall base asks for them.
 */
using System.Collections.Generic;
using JalteVex.Domain;

namespace JalteVex.ApiCall
{
    /// <summary>
    /// Asks for the app data (features and experiments), sending the user's properties.
    /// </summary>
    public class SLTApiCallGetAppData : SLTApiCall
    {
        public SLTApiCallGetAppData(string clientKey, string deviceId, string socialId, SLTBasicProperties basicProperties, Dictionary<string, object> customProperties)
            : base(clientKey, deviceId, socialId)
        {
            BasicProperties = basicProperties;
            CustomProperties = customProperties;
        }

        /// <summary>
        /// The snapshot id and ping flag stay null and false unless set after construction and
        /// before the arguments are filled.
        /// </summary>
        public string SnapshotId { get; set; }

        public bool Ping { get; set; }

        public SLTBasicProperties BasicProperties { get; set; }

        public Dictionary<string, object> CustomProperties { get; set; }

        protected override string Action
        {
            get { return "getAppData"; }
        }

        protected override void FillArguments(SLTRequestArguments arguments)
        {
            arguments.SnapshotId = SnapshotId;
            arguments.Ping = Ping;
            // A null basic-properties object leaves that argument as it was; the custom properties
            // are copied even when null.
            if (BasicProperties != null)
            {
                arguments.BasicProperties = BasicProperties;
            }
            arguments.CustomProperties = CustomProperties;
        }
    }
}
