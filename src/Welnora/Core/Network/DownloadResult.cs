/*
 * Data passed to a download callback: the error text, the content in whichever form was requested,
 * and the caller's state object carried over from the request.
 */
using UnityEngine;

namespace Welnora.Core.Network
{
    public class DownloadResult
    {
        public DownloadResult(string error)
        {
            Error = error;
            // Text starts empty rather than null, so failed or non-text results still yield an
            // empty string.
            Text = string.Empty;
        }

        public string Text { get; set; }
        public byte[] Bytes { get; set; }
        public Texture2D Texture { get; set; }
        public AudioClip AudioClip { get; set; }
        public AssetBundle AssetBundle { get; set; }
        public string Error { get; set; }
        public object StateObject { get; set; }
    }
}
