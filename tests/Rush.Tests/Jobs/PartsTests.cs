// The parts no game code calls yet, each used as a caller would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Welnora.Core.InputControl;
using Welnora.Core.Network;
using Welnora.Core.Platformer2D;
using Welnora.Core.Utils;
using Xunit;

namespace Rush.Tests.Jobs
{
    /// <summary>
    /// Each test builds components on new GameObjects inside a using Game scope and drives them
    /// frame by frame through EngineHost. It checks only what a caller can see: callbacks, events,
    /// transforms and logged errors.
    /// </summary>
    public class PartsTests
    {
        /// <summary>
        /// Three text downloads cover an answer, a server error and a timeout. A fourth asks for
        /// bytes with a state object, and UrlDownloader fetches one more, so the wait needs all
        /// five callbacks before it passes.
        /// </summary>
        [Fact]
        public void DownloadsAnswerOrTimeOut()
        {
            // The handler sees the path with its leading slash, so "fast" is answered "hello
            // /fast". The timeout expected below shows that returning null leaves /slow without an
            // answer, and "500" is what /broken sends.
            using (var game = new Game())
            using (var server = new LocalHttp((path, body) => path == "/slow" ? null : path == "/broken" ? "500" : "hello " + path))
            {
                var results = new Dictionary<string, DownloadResult>();
                foreach (string path in new[] { "fast", "broken", "slow" })
                {
                    // Each callback keys the dictionary by its own path, because a foreach
                    // variable is fresh on each pass. Dictionary.Add throws on a repeated key, so
                    // a second callback for one download would throw. The 1 second limit for
                    // "slow" ends well inside the 30 allowed for the wait below.
                    DownloadManager.Instance.AddDownload(server.Url + path, r => results.Add(path, r), path == "slow" ? 1f : 60f);
                }
                // Bytes asks for the raw body, and the StateObject 7 is expected back unchanged on
                // the result.
                DownloadManager.Instance.AddDownload(new DownloadRequest(server.Url + "bytes", r => results.Add("bytes", r))
                    { ResultType = DownloadResultType.Bytes, StateObject = 7 });
                WWW fetched = null;
                string fetchedText = null;
                // UrlDownloader takes only a URL and a callback given the WWW, and its text is
                // captured as that callback runs.
                UrlDownloader.Download(server.Url + "url", w => { fetched = w; fetchedText = w.text; });

                Assert.True(game.WaitFor(() => results.Count == 4 && fetched != null, 30));
                Assert.True(string.IsNullOrEmpty(results["fast"].Error));
                Assert.Equal("hello /fast", results["fast"].Text);
                // A server error fills Error and leaves Text empty rather than null.
                Assert.Contains("500", results["broken"].Error);
                Assert.Equal("", results["broken"].Text);
                // The 1 second limit given to this download is what ends it, long before the
                // host's 30.
                Assert.Contains("Request timeout", results["slow"].Error);
                Assert.Equal("hello /bytes", System.Text.Encoding.UTF8.GetString(results["bytes"].Bytes));
                Assert.Equal(7, results["bytes"].StateObject);
                Assert.Equal("hello /url", fetchedText);
                // Half a second more with the count still 4 shows that no download calls back
                // again after its result.
                game.Wait(0.5f);
                Assert.Equal(4, results.Count);
            }
        }

        /// <summary>
        /// Tagged MainCamera so Unity's Camera.main lookup finds it; SwipeControl and CameraFit are
        /// each given one before their first frame.
        /// </summary>
        static Camera MainCamera()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            return camera.AddComponent<Camera>();
        }

        /// <summary>
        /// Every swipe starts at 540,960 and ends dx,dy away after 1 + holdFrames frames. 500
        /// pixels left or up gives ANY and then that direction, and the 500,-500 diagonal gives
        /// both RIGHT and DOWN after ANY. 50 pixels is too short for any event, and 500 pixels held
        /// 40 frames longer is too slow for any.
        /// </summary>
        [Theory]
        [InlineData(-500, 0, 0, "ANY,LEFT")]
        [InlineData(0, 500, 0, "ANY,UP")]
        [InlineData(500, -500, 0, "ANY,RIGHT,DOWN")]
        [InlineData(50, 0, 0, "")]
        [InlineData(500, 0, 40, "")]
        public void SwipesAreToldByDirectionDistanceAndTime(float dx, float dy, int holdFrames, string events)
        {
            using (new Game())
            {
                MainCamera();
                SwipeControl swipe = new GameObject("Swipe").AddComponent<SwipeControl>();
                var seen = new List<string>();
                swipe.ANY += s => seen.Add("ANY");
                swipe.LEFT += s => seen.Add("LEFT");
                swipe.RIGHT += s => seen.Add("RIGHT");
                swipe.UP += s => seen.Add("UP");
                swipe.DOWN += s => seen.Add("DOWN");
                // One frame lets the new component run once before the press arrives.
                EngineHost.Frame();

                var from = new Vector2(540, 960);
                EngineHost.InjectMouseDown(from);
                // The press frame plus holdFrames, so holdFrames 0 is the quickest swipe.
                EngineHost.RunFrames(1 + holdFrames);
                EngineHost.InjectMouseUp(new Vector2(from.x + dx, from.y + dy));
                // The release is handled in the following frame, where the events fire.
                EngineHost.Frame();

                // ANY comes first whenever any event fires.
                Assert.Equal(events, string.Join(",", seen));
            }
        }

        /// <summary>
        /// Five clicks at one point, with gaps of 5, 5 and 30 frames, then two frames in which
        /// isEnabled is off for one. Click 1 is single, and click 2 five frames later pairs into
        /// double. Click 3 starts afresh as single, and click 4 after 30 frames is too late to
        /// pair. Click 5 comes only two frames after click 4 yet is still single, so switching
        /// isEnabled off and on clears the pairing.
        /// </summary>
        [Fact]
        public void TouchesPairIntoDoubleTouchesWithinTheDelay()
        {
            using (new Game())
            {
                TouchManager touches = new GameObject("Touch").AddComponent<TouchManager>();
                touches.isEnabled = true;
                var seen = new List<string>();
                touches.SingleTouch += () => seen.Add("single");
                touches.DoubleTouch += () => seen.Add("double");
                var at = new Vector2(10, 10);

                foreach (int gap in new[] { 5, 5, 30 })
                {
                    EngineHost.InjectMouseClick(at);
                    EngineHost.RunFrames(gap);
                }
                EngineHost.InjectMouseClick(at);
                EngineHost.Frame();
                touches.isEnabled = false;
                EngineHost.Frame();
                touches.isEnabled = true;
                EngineHost.InjectMouseClick(at);
                EngineHost.Frame();

                // The first click's single is reported at once, before its pair turns into a
                // double.
                Assert.Equal("single,double,single,single,single", string.Join(",", seen));
            }
        }

        /// <summary>
        /// Four tiles on row 0 at x 2, 0, 1 and 5 are given out of order, with one more on row 1 at
        /// x 0.
        /// </summary>
        [Fact]
        public void TiledPlatformsJoinNeighbourTilesOfARow()
        {
            using (new Game())
            {
                Example.Scenes.Register();
                var container = new GameObject("Level");
                foreach (Vector2 at in new[] { new Vector2(2, 0), new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, 0), new Vector2(0, 1) })
                {
                    var tile = new GameObject("Tile");
                    tile.transform.SetParent(container.transform, false);
                    tile.transform.localPosition = at;
                }
                TiledPlatformManager platforms = container.AddComponent<TiledPlatformManager>();

                platforms.Init();

                // AllTiles is ordered by x: 0, 0, 1, 2, 5, where the two zeros are the tiles of
                // rows 0 and 1.
                Assert.Equal(new[] { 0f, 0, 1, 2, 5 }, platforms.AllTiles.Select(t => t.transform.position.x));
                // Each run of neighbouring tiles in a row becomes one collider placed at its first
                // tile and scaled to its length. Row 0's x 0 to 2 gives "0:3", x 5 gives "5:1" and
                // the row 1 tile gives "0:1". OrderBy is stable and sorts the true key last, so
                // only "0:1" moves.
                Assert.Equal(new[] { "0:3", "5:1", "0:1" }, platforms.PlatformColliders
                    .Select(c => c.transform.position.x + ":" + c.ScaleX).OrderBy(s => s == "0:1"));
                Assert.Equal(3, platforms.Platforms.Count);
                // Each platform is the parent of its first PlatformCollider.
                Assert.All(platforms.Platforms, p => Assert.Equal(p.transform, p.GetComponentsInChildren<PlatformCollider>()[0].transform.parent));
                // Each platform's children minus its collider add up to the five tiles, so every
                // tile was moved under a platform.
                Assert.Equal(5, platforms.Platforms.Sum(p => p.transform.childCount - 1));
                // A second Init on the same container is refused with a UnityException.
                Assert.Throws<UnityException>(() => platforms.Init());
            }
        }

        /// <summary>
        /// The scale is the camera's width over the element's width when that is smaller. 0.28125 ×
        /// 20 is 5.625 units in portrait, and 0.8888889 × 20 is about 17.78 in landscape. Their
        /// ratio, 3.16, equals that of the aspect ratios 1920/1080 and 1080/1920. An element 2 wide
        /// already fits and stays at 1.
        /// </summary>
        [Theory]
        [InlineData(1080, 1920, 20f, 0.28125f)]
        [InlineData(1920, 1080, 20f, 0.8888889f)]
        [InlineData(1080, 1920, 2f, 1f)]
        public void CameraFitShrinksAnElementToTheCameraWidth(int width, int height, float elementWidth, float scale)
        {
            using (new Game())
            {
                MainCamera();
                CameraFit fit = new GameObject("Board").AddComponent<CameraFit>();
                // The element's width comes from the _size field of the Primitive2D beside
                // CameraFit, set before the first frame.
                Example.Build.Set(fit.GetComponent<Primitive2D>(), "_size", new Vector2(elementWidth, 1));
                EngineHost.Frame();
                // The new size is applied in the next frame; restoring 1080 by 1920 afterwards
                // leaves the scale read below unchanged, as no frame runs after it.
                EngineHost.SetScreenSize(width, height);
                EngineHost.Frame();
                EngineHost.SetScreenSize(1080, 1920);

                Assert.Equal(scale, fit.transform.localScale.x, 4);
            }
        }

        /// <summary>
        /// Plays a parent script: it records, in arrival order, the CollisionInfo of each
        /// OnChildTriggerEnter2D and OnChildTriggerExit2D message.
        /// </summary>
        class CollisionListener : MonoBehaviour
        {
            public readonly List<CollisionInfo> Entered = new List<CollisionInfo>();
            public readonly List<CollisionInfo> Exited = new List<CollisionInfo>();

            void OnChildTriggerEnter2D(CollisionInfo info) { Entered.Add(info); }

            void OnChildTriggerExit2D(CollisionInfo info) { Exited.Add(info); }
        }

        /// <summary>
        /// The wheel, a child of the car, carries BroadcastCollision. Trigger messages sent to it
        /// must reach the car's listener as a CollisionInfo with the wheel as Self, the rock as
        /// Collider and a null Collision.
        /// </summary>
        [Fact]
        public void ChildTriggersReachTheParent()
        {
            using (new Game())
            {
                var parent = new GameObject("Car");
                CollisionListener listener = parent.AddComponent<CollisionListener>();
                var wheel = new GameObject("Wheel");
                wheel.transform.SetParent(parent.transform, false);
                BroadcastCollision broadcast = wheel.AddComponent<BroadcastCollision>();
                Collider2D other = new GameObject("Rock").AddComponent<Collider2D>();

                // What the physics engine sends to the collider's object.
                broadcast.BroadcastMessage("OnTriggerEnter2D", other, SendMessageOptions.RequireReceiver);
                broadcast.BroadcastMessage("OnTriggerExit2D", other, SendMessageOptions.RequireReceiver);
                // With RequireReceiver, Unity logs an error for a message no component takes, so
                // the empty Errors below shows that BroadcastCollision accepts the Stay message as
                // well.
                broadcast.BroadcastMessage("OnTriggerStay2D", other, SendMessageOptions.RequireReceiver);

                Assert.Single(listener.Entered);
                Assert.Same(wheel, listener.Entered[0].Self);
                Assert.Same(other, listener.Entered[0].Collider);
                Assert.Null(listener.Entered[0].Collision);
                Assert.Single(listener.Exited);
                Assert.Empty(EngineHost.Errors);
            }
        }
    }
}
