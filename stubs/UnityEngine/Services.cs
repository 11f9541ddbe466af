// Part of the stand-in for the Unity engine: time, application, resources, prefs, input, screen,
// device, log, web requests and the analytics service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One frame is a fixed 1/60 s of real time; game time runs that times timeScale.</summary>
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        internal static double Now;

        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameSeconds * timeScale;
            Now += deltaTime;
        }

        internal static void Reset()
        {
            Now = 0;
            deltaTime = 0;
            frameCount = 0;
            timeScale = 1;
        }

        public static float time { get { return (float)Now; } }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static int frameCount { get; private set; }
    }

    public static class Application
    {
        internal static string PersistentPath;
        internal static string LoadedLevelName = "";

        /// <summary>The folder the host set (EngineHost.PersistentDataPath), else a folder in the temp directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = PersistentPath ?? Path.Combine(Path.GetTempPath(), "rush-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// targetFrameRate is only stored in this stub and frames stay at Time's fixed 1/60 s,
        /// whereas Unity uses it to pace frames.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The version is fixed at "1.0" here; Unity returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>
        /// OpenURL only logs the address here, as "[Application] OpenURL &lt;url&gt;", which the
        /// tests search for; Unity hands the URL to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
        /// <summary>Nothing is drawn: writes an empty file where Unity would put the picture.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, new byte[0]);
            Debug.Log("[Application] CaptureScreenshot " + path);
        }

        /// <summary>Loads at the end of the current frame (at once when called outside a frame).</summary>
        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevel(name); }
    }

    public static class Resources
    {
        /// <summary>A prefab the host registered under the path, else a file Resources/&lt;path&gt;.* of the output as TextAsset.</summary>
        public static Object Load(string path)
        {
            if (Engine.Prefabs.TryGetValue(path, out var prefab))
            {
                return prefab;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }

        /// <summary>
        /// Nothing is unloaded in this stub: it returns an operation already marked done, where
        /// Unity frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.FindAll(typeof(T)).Cast<T>().ToArray(); }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        internal static void Drop() { _values = null; }

        static string Get(string key, string kind)
        {
            return Values.TryGetValue(key, out var v) && v.StartsWith(kind) ? v.Substring(2) : null;
        }

        static void Set(string key, string kind, string value)
        {
            Values[key] = kind + value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { Set(key, "i:", value.ToString(CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, "s:", value ?? ""); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        static void Save() { File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values)); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    /// <summary>Touches, mouse and keys injected by the host (EngineHost.Inject*) for one frame.</summary>
    public static class Input
    {
        static List<Touch> _nextTouches = new List<Touch>(), _touches = new List<Touch>();
        static HashSet<KeyCode> _nextKeys = new HashSet<KeyCode>(), _keys = new HashSet<KeyCode>();
        static bool _nextDown, _nextUp, _down, _up;
        static Vector3 _mousePosition, _nextMousePosition;

        internal static void AddTouch(Vector2 pos, TouchPhase phase)
        {
            _nextTouches.Add(new Touch { position = pos, phase = phase });
        }

        internal static void AddMouse(Vector2 pos, bool down, bool up)
        {
            _nextMousePosition = pos;
            _nextDown |= down;
            _nextUp |= up;
        }

        internal static void AddKey(KeyCode key) { _nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            _touches = _nextTouches;
            _nextTouches = new List<Touch>();
            _keys = _nextKeys;
            _nextKeys = new HashSet<KeyCode>();
            _down = _nextDown;
            _up = _nextUp;
            _nextDown = _nextUp = false;
            _mousePosition = _nextMousePosition;
        }

        internal static void EndFrame()
        {
            _touches = new List<Touch>();
            _keys = new HashSet<KeyCode>();
            _down = _up = false;
        }

        internal static void Reset()
        {
            EndFrame();
            _nextTouches.Clear();
            _nextKeys.Clear();
            _nextDown = _nextUp = false;
            _mousePosition = _nextMousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return multiTouchEnabled ? _touches.Count : Math.Min(1, _touches.Count); } }
        public static Touch[] touches { get { return _touches.Take(touchCount).ToArray(); } }

        public static Vector3 mousePosition { get { return _mousePosition; } }
        /// <summary>
        /// Only button 0 can ever report down or up in this stub; Unity also reports other mouse
        /// buttons such as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }

        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }
    }

    // The debug keys the game reads.
    public enum KeyCode { A = 97, P = 112, U = 117 }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 here; Unity reports the real display size.
        /// </summary>
        internal static int Width = 1080, Height = 1920;

        public static int width { get { return Width; } }
        public static int height { get { return Height; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Both values are fixed strings in this stub; Unity reads them from the device.
        /// </summary>
        public static string deviceModel { get { return "StandIn Phone"; } }
        public static string deviceUniqueIdentifier { get { return "standin-0000-0000-0001"; } }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message?.ToString() ?? "Null"); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        /// <summary>
        /// Besides printing, every error is added to EngineHost.Errors, which Unity's
        /// Debug.LogError does not do; the tests assert that this list is empty.
        /// </summary>
        public static void LogError(object message)
        {
            EngineHost.Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// LogException is internal in this stub, while Unity's Debug.LogException is public; like
        /// LogError here, it also records the text in EngineHost.Errors.
        /// </summary>
        internal static void LogException(Exception exception)
        {
            EngineHost.Errors.Add(exception.ToString());
            Console.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>No caller adds fields: a form posts an empty url-encoded body.</summary>
    public class WWWForm
    {
    }

    /// <summary>Real HTTP through HttpClient: GET, or POST when there is a body. Yield it in a coroutine to wait.</summary>
    public class WWW : IEnumerator, IDisposable
    {
        // No connection is reused: a server that answers HTTP/1.0 may close one as it is taken again.
        static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler { PooledConnectionLifetime = TimeSpan.Zero });
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _done;
        byte[] _bytes;
        string _error;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form)
            : this(url, new byte[0], new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref Engine.PendingRequests);
            Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using (var response = await _client.SendAsync(request, _cancel.Token))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e is OperationCanceledException ? "Request aborted" : e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref Engine.PendingRequests);
                _done = true;
            }
        }

        public string url { get; }
        public bool isDone { get { return _done; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// These three return fresh empty objects whatever was downloaded, where Unity decodes the
        /// received bytes into a texture, audio clip or asset bundle.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(); } }
        public AudioClip audioClip { get { return new AudioClip(); } }
        public AssetBundle assetBundle { get { return new AssetBundle(); } }

        // Yielded in a coroutine, it waits until done.
        public object Current { get { return null; } }
        public bool MoveNext() { return !_done; }
        public void Reset() { }

        public void Dispose() { _cancel.Cancel(); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Stand-in for the Unity Analytics service: each event is written to standard output.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Analytics] " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Debug.Log("[Analytics] Transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}
