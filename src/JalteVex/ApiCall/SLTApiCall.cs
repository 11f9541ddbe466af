using System;
using JalteVex.Domain;
using JalteVex.Network;

namespace JalteVex.ApiCall
{
    /// <summary>
    /// A REST API call: its SLTRequestArguments are POSTed as JSON to the API address, with the
    /// action name among them.
    /// </summary>
    public abstract class SLTApiCall
    {
        /// <summary>
        /// The environment variable that holds the API address; unset, the local server stand-in
        /// at DefaultApiUrl is used.
        /// </summary>
        public const string ApiUrlVariable = "JALTEVEX_API_URL";
        public const string DefaultApiUrl = "http://127.0.0.1:8787/api";

        protected SLTApiCall(string clientKey, string deviceId, string socialId)
        {
            ClientKey = clientKey;
            DeviceId = deviceId;
            SocialId = socialId;
        }

        public static string ApiUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable(ApiUrlVariable);
                return string.IsNullOrEmpty(url) ? DefaultApiUrl : url;
            }
        }

        public string ClientKey { get; set; }

        public string DeviceId { get; set; }

        public string SocialId { get; set; }

        public float Timeout { get; set; }

        public bool IsInProgress { get; private set; }

        protected abstract string Action { get; }

        protected virtual void FillArguments(SLTRequestArguments arguments)
        {
        }

        public void Execute(Action<SLTDownloadResult> callback, ApiCallMethod method)
        {
            var arguments = new SLTRequestArguments();
            arguments.Action = Action;
            arguments.ClientKey = ClientKey;
            arguments.DeviceId = DeviceId;
            arguments.SocialId = SocialId;
            FillArguments(arguments);

            IsInProgress = true;
            SLTDownloader.Download(ApiUrl, arguments.JsonSerialize(), Timeout, null, result =>
            {
                IsInProgress = false;
                callback(result);
            });
        }
    }
}
