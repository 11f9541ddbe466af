namespace JalteVex.ApiCall
{
    /// <summary>
    /// Tells the server the device is still playing.
    /// </summary>
    public class SLTApiCallHeartbeat : SLTApiCall
    {
        public SLTApiCallHeartbeat(string clientKey, string deviceId, string socialId)
            : base(clientKey, deviceId, socialId)
        {
        }

        protected override string Action
        {
            get { return "heartbeat"; }
        }
    }
}
