/*
 * Carries a download's error and slots for the payload as text, bytes, a Unity texture, an audio
 * clip or an asset bundle, plus a caller state object.
 */
using UnityEngine;

namespace JalteVex.Network
{
	public class SLTDownloadResult
	{
        public SLTDownloadResult(string error)
        {
            Error = error;
            // Text starts empty rather than null.
            Text = string.Empty;
        }

		public string Text { get; set; }

		public byte[] Bytes { get; set;}
        
		public Texture2D Texture { get; set;}

        public AudioClip AudioClip { get; set; }

        public AssetBundle AssetBundle { get; set; }

        public string Error { get; set; }

        public object StateObject { get; set; }
	}
}
