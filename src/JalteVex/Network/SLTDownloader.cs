/*
 * Runs one HTTP request as a coroutine on SaltrUnity.Instance, polls it once per frame and passes
 * one SLTDownloadResult to the callback: an error result on failure or timeout, or the body text
 * on success. The stateObject is copied into every result so the caller can match it to its
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace JalteVex.Network
{
    /// <summary>
    /// One WWW request (GET, or POST of a JSON body) run as a coroutine on SaltrUnity. A timeout of
    /// 0 means none; on timeout the callback gets an error result.
    /// </summary>
    public static class SLTDownloader
    {
        public static void Download(string url, string jsonBody, float timeout, object stateObject, Action<SLTDownloadResult> callback)
        {
            // The coroutine belongs to SaltrUnity.Instance, so it runs only while that behaviour
            // stays active.
            SaltrUnity.Instance.StartCoroutine(DownloadCoroutine(url, jsonBody, timeout, stateObject, callback));
        }

        private static IEnumerator DownloadCoroutine(string url, string jsonBody, float timeout, object stateObject, Action<SLTDownloadResult> callback)
        {
            WWW www;
            // A null body sends a GET. Any other body, even an empty one, is sent as a UTF-8 JSON
            // POST.
            if (jsonBody == null)
            {
                www = new WWW(url);
            }
            else
            {
                var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
                www = new WWW(url, Encoding.UTF8.GetBytes(jsonBody), headers);
            }

            // Time.time is scaled game time, so the timeout is measured in game seconds.
            float startTime = Time.time;
            while (!www.isDone)
            {
                // With a timeout of 5, the request is dropped on the first frame more than 5
                // seconds after it started, and the callback then runs only once.
                if (timeout > 0 && Time.time - startTime > timeout)
                {
                    www.Dispose();
                    callback(new SLTDownloadResult("Request timeout - " + url) { StateObject = stateObject });
                    yield break;
                }
                yield return null;
            }

            // On success the error is null or empty and Text is filled in; on failure Text stays
            // unset.
            var result = new SLTDownloadResult(www.error) { StateObject = stateObject };
            if (string.IsNullOrEmpty(www.error))
            {
                result.Text = www.text ?? string.Empty;
            }
            www.Dispose();
            callback(result);
        }
    }
}
