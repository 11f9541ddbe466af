using System;
using UnityEngine;

namespace Welnora.Core.Network
{
    /// <summary>
    /// One WWW request (GET, or POST of a form) with a timeout in seconds; 0 means none.
    /// </summary>
    public class DownloadRequest
    {
        private readonly WWWForm _form;

        public DownloadRequest(string url, Action<DownloadResult> downloadCallback, WWWForm form = null)
        {
            Url = url;
            DownloadCallback = downloadCallback;
            _form = form;
        }

        public string Url { get; private set; }

        public Action<DownloadResult> DownloadCallback { get; private set; }

        public float Timeout { get; set; }

        public DownloadResultType ResultType { get; set; }

        /// <summary>
        /// Handed back in the DownloadResult.
        /// </summary>
        public object StateObject { get; set; }

        public WWW WWW { get; private set; }

        public float StartTime { get; private set; }

        public bool IsTimeout { get; private set; }

        public void StartRequest()
        {
            StartTime = Time.time;
            WWW = _form == null ? new WWW(Url) : new WWW(Url, _form);
        }

        /// <summary>
        /// Marks the request timed out once Timeout has passed; with disposeOnTimeout the WWW is
        /// disposed and dropped, which ends the wait for it.
        /// </summary>
        public void CheckTimeout(bool disposeOnTimeout)
        {
            if (Timeout <= 0 || IsTimeout || Time.time - StartTime < Timeout)
            {
                return;
            }

            IsTimeout = true;
            if (disposeOnTimeout && WWW != null)
            {
                WWW.Dispose();
                WWW = null;
            }
        }
    }
}
