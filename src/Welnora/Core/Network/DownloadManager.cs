/*
 * Queues web requests and runs each as a coroutine on a self-created singleton that persists
 * across scene loads. Callers add DownloadRequest objects, or a URL with optional form, callback,
 * timeout and result type. On every FixedUpdate the whole queue is drained and one coroutine is
 * started per request, so requests run concurrently. Each coroutine starts its request, checks it
 * for timeout each frame until it finishes, then builds a DownloadResult holding either the error
 * or the content in the requested form, plus the request's StateObject, and passes it to the
 * callback.
 */
using System;
using UnityEngine;
using Welnora.Core.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Welnora.Core.Network
{
    public class DownloadManager : MonoBehaviour, IDisposable
    {
        #region Properties

        private const string DownloadManagerGameObjectName = "DownloadManager";

        /// <summary>
        /// Creates the hosting GameObject lazily on first access and keeps it across scene loads;
        /// Awake runs during AddComponent, so the queue exists before the instance is returned.
        /// </summary>
        public static DownloadManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var gameObject = new GameObject(DownloadManagerGameObjectName);
                    _instance = gameObject.AddComponent<DownloadManager>();

                    DontDestroyOnLoad(gameObject);
                }

                return _instance;
            }
        }

        #endregion


        #region Fields

        private static DownloadManager _instance;
        private Queue<DownloadRequest> _downloadRequests;
        private bool isDownloadQueueProcessing;

        #endregion

        #region Monobehaviour

        private void Awake()
        {
            _downloadRequests = new Queue<DownloadRequest>();
        }

        /// <summary>
        /// Queued requests start on the next physics step after they are added.
        /// </summary>
        private void FixedUpdate()
        {
            Execute();
        }

        private void OnDestroy()
        {
            // Clearing _instance lets the next Instance access build a fresh host.
            Dispose();
            _instance = null;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Only queues the request; nothing starts until the next Execute.
        /// </summary>
        public void AddDownload(DownloadRequest downloadRequest)
        {
            _downloadRequests.Enqueue(downloadRequest);
        }

        /// <summary>
        /// Wraps the arguments in a DownloadRequest with Timeout and ResultType set, then queues
        /// it.
        /// </summary>
        public void AddDownload(string url, Action<DownloadResult> downloadCallback, float timeout = 0, DownloadResultType resultType = DownloadResultType.Text)
        {
            AddDownload(new DownloadRequest(url, downloadCallback) { Timeout = timeout, ResultType = resultType });
        }

        /// <summary>
        /// Same as the URL overload, but passes the form to the request for a form submission.
        /// </summary>
        public void AddDownload(string url, WWWForm form, Action<DownloadResult> downloadCallback, float timeout = 0, DownloadResultType resultType = DownloadResultType.Text)
        {
            AddDownload(new DownloadRequest(url, downloadCallback, form) { Timeout = timeout, ResultType = resultType });
        }

        /// <summary>
        /// Can be called directly to start queued requests at once instead of waiting for
        /// FixedUpdate.
        /// </summary>
        public void Execute()
        {
            if (isDownloadQueueProcessing != false)
            {
                return;
            }

            DownloadQueue();
        }

        public void Dispose()
        {
            // StopAllCoroutines abandons in-flight requests, and their callbacks are never called.
            isDownloadQueueProcessing = false;
            StopAllCoroutines();
            _downloadRequests.Clear();
        }

        #endregion

        #region Private methods

        private void DownloadQueue()
        {
            if (_downloadRequests.IsNullOrEmpty())
            {
                return;
            }

            isDownloadQueueProcessing = true;

            // Every queued request gets its own coroutine in this pass, so none waits for another
            // to finish.
            while (_downloadRequests.Count > 0)
            {
                var downloadRequest = _downloadRequests.Dequeue();
                StartCoroutine(DownloadOneRequest(downloadRequest));
            }

            isDownloadQueueProcessing = false;
        }

        private IEnumerator DownloadOneRequest(DownloadRequest downloadRequest)
        {

            // If WWW is still null after this call, the loop is skipped and the request is
            // reported through the timeout branch below.
            downloadRequest.StartRequest();

            // Runs once per frame until the download is done or WWW becomes null, calling
            // CheckTimeout on each pass.
            while (downloadRequest.WWW != null && downloadRequest.WWW.isDone == false)
            {
                downloadRequest.CheckTimeout(true);

                yield return null;
            }


            DownloadResult downloadResult = null;

            // A null WWW also takes the else branch, so its callback receives the timeout message.
            if (downloadRequest.IsTimeout == false && downloadRequest.WWW != null)
            {
                // On success Error is null or empty, and only the field matching ResultType is
                // filled; Text otherwise stays the empty string set by the constructor.
                downloadResult = new DownloadResult(downloadRequest.WWW.error) { StateObject = downloadRequest.StateObject };

                if (string.IsNullOrEmpty(downloadRequest.WWW.error))
                {
                    switch (downloadRequest.ResultType)
                    {
                        case DownloadResultType.Text:
                            // Null text becomes empty, so callers can use Text without a null
                            // check.
                            downloadResult.Text = downloadRequest.WWW.text ?? string.Empty;
                            break;
                        case DownloadResultType.Bytes:
                            downloadResult.Bytes = downloadRequest.WWW.bytes;
                            break;
                        case DownloadResultType.Texture:
                            downloadResult.Texture = downloadRequest.WWW.texture;
                            break;
                        case DownloadResultType.AudioClip:
                            downloadResult.AudioClip = downloadRequest.WWW.audioClip;
                            break;
                        case DownloadResultType.AssetBundle:
                            downloadResult.AssetBundle = downloadRequest.WWW.assetBundle;
                            break;
                    }
                }
                else
                {
                    // Failed requests still reach the callback, with Error set and no content
                    // field filled.
                    Debug.LogError(downloadRequest.WWW.error + " - " + downloadRequest.WWW.url);
                }

                if (downloadRequest.DownloadCallback != null)
                {
                    downloadRequest.DownloadCallback(downloadResult);
                }
            }
            else
            {
                // The error lists the URL, a timeout marker, the start time and the current time,
                // e.g. "url - Request timeout - 3.2 - 13.2".
                downloadResult = new DownloadResult(string.Format("{0} - {1} - {2} - {3}", downloadRequest.Url, "Request timeout", downloadRequest.StartTime.ToString(), Time.time.ToString())) { StateObject = downloadRequest.StateObject };
                Debug.LogWarning(downloadResult.Error);
                if (downloadRequest.DownloadCallback != null)
                {
                    downloadRequest.DownloadCallback(downloadResult);
                }
            }
        }

        #endregion
    }
}
