/*
 * Builds the "addProperties" call, which carries the user's basic and custom properties in the
 * request arguments that the SLTApiCall base fills.
 */
using System.Collections.Generic;
using JalteVex.Domain;

namespace JalteVex.ApiCall
{
    /// <summary>
    /// Sends the user's basic and custom properties.
    /// </summary>
    public class SLTApiCallAddProperties : SLTApiCall
    {
        private SLTBasicProperties _basicProperties;
        private Dictionary<string, object> _customProperties;

        public SLTApiCallAddProperties(string clientKey, string deviceId, string socialId, SLTBasicProperties basicProperties, Dictionary<string, object> customProperties)
            : base(clientKey, deviceId, socialId)
        {
            _basicProperties = basicProperties;
            _customProperties = customProperties;
        }

        protected override string Action
        {
            get { return "addProperties"; }
        }

        protected override void FillArguments(SLTRequestArguments arguments)
        {
            // A null basic-properties object leaves the argument unset, but the custom properties
            // are always assigned, even when null.
            if (_basicProperties != null)
            {
                arguments.BasicProperties = _basicProperties;
            }
            arguments.CustomProperties = _customProperties;
        }
    }
}
