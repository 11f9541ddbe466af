/*
 * Fetches a URL with WWW on a hidden host object that persists across scenes, and hands the
 * finished WWW to a callback.
 */
using UnityEngine;
using System;
using System.Collections;


namespace Welnora.Core.Network
{
    public class UrlDownloader
    {

        private static MonoBehaviour _monoBehaviour;


        /// <summary>
        /// Runs on first use of the class; since the host survives scene loads, downloads started
        /// here keep running through them.
        /// </summary>
        static UrlDownloader()
        {
            GameObject host = new GameObject("[UrlDownloader]");
            UnityEngine.Object.DontDestroyOnLoad(host);
            _monoBehaviour = host.AddComponent<CoroutineHost>();
        }

        public static void Download(string url, Action<WWW> callback)
        {
            _monoBehaviour.StartCoroutine(DownloadCoroutine(url, callback));
        }

        private static IEnumerator DownloadCoroutine(string url, Action<WWW> callback)
        {
            WWW www = new WWW(url);
            yield return www;
            callback(www);
            www.Dispose();
        }
    }
}
