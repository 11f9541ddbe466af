// The in-process host for engine tests: a fresh engine, save folder and log per test, the example's
// scene builders, and the few player actions (frames, taps, clicks) the jobs need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using Welnora.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rush.Tests
{
    public sealed class Game : IDisposable
    {
        public const string SkipTutorial = "\"TutorialShowCount\":\"i:1\",\"IsEnemyPresented\":\"i:1\"";
        public const string Seasoned = "\"TotalGameplaysCount\":\"i:6\"," + SkipTutorial;

        readonly StringWriter _log = new StringWriter();
        readonly TextWriter _console;
        readonly Dictionary<FieldInfo, object> _settings;
        readonly Dictionary<string, string> _env = new Dictionary<string, string>();
        readonly System.Globalization.CultureInfo _culture = System.Globalization.CultureInfo.CurrentCulture;

        public string Dir { get; }

        // prefs: PlayerPrefs entries as JSON members, e.g. "\"TotalGameplaysCount\":\"i:6\"".
        public Game(string prefs = null)
        {
            // Remote settings overwrite GameSettings; each test gets the values it started with back.
            _settings = typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
            EngineHost.Reset();
            _pathsTime = -1;
            Dir = NewSaveDir(prefs);
            EngineHost.PersistentDataPath = Dir;
            _console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(_log));
        }

        // A new save folder under the temporary folder, with the given PlayerPrefs entries.
        public static string NewSaveDir(string prefs)
        {
            string dir = Path.Combine(Path.GetTempPath(), "rush-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (prefs != null)
            {
                File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{" + prefs + "}");
            }
            return dir;
        }

        // Writes the SDK's cached app data: the shipped features with some properties replaced
        // ('-quoted JSON; null removes the feature).
        public void CacheAppData(params (string token, string properties)[] changes)
        {
            var appData = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "JalteVex", "AppData.json")));
            foreach (var (token, properties) in changes)
            {
                var feature = appData["features"].First(f => (string)f["token"] == token);
                if (properties == null)
                {
                    feature.Remove();
                }
                else
                {
                    feature["properties"] = Newtonsoft.Json.Linq.JObject.Parse(properties.Replace('\'', '"'));
                }
            }
            Directory.CreateDirectory(Path.Combine(Dir, "JalteVex"));
            File.WriteAllText(Path.Combine(Dir, "JalteVex", "app_data.json"), appData.ToString());
        }

        public string Log
        {
            get { lock (_log) { return _log.ToString(); } }
        }

        public void SetEnv(string name, string value)
        {
            if (!_env.ContainsKey(name))
            {
                _env[name] = Environment.GetEnvironmentVariable(name);
            }
            Environment.SetEnvironmentVariable(name, value);
        }

        // As the player does: the example's scenes, then Splash (MainSceneLoader), until the game settles.
        public void Launch()
        {
            Example.Scenes.Register();
            Application.LoadLevel("Splash");
            Wait(1.5f);
        }

        public void Wait(float seconds)
        {
            EngineHost.RunSeconds(seconds);
        }

        // Runs frames until the condition holds; false if it never did. Each frame also takes a
        // millisecond of real time, for work the SDK does on worker threads.
        public bool WaitFor(Func<bool> condition, float seconds = 10f)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (condition())
                {
                    return true;
                }
                EngineHost.Frame();
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        public void Tap(InputType side)
        {
            float x = Screen.width * (side == InputType.Left ? 0.25f : 0.75f);
            EngineHost.InjectTouch(new Vector2(x, Screen.height * 0.6f));
            EngineHost.RunFrames(3);
        }

        public void Key(KeyCode key)
        {
            EngineHost.InjectKey(key);
            EngineHost.RunFrames(3);
        }

        public static GameObject Find(string path)
        {
            int slash = path.IndexOf('/');
            GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
            return root == null || slash < 0 ? root : root.GetChild(path.Substring(slash + 1));
        }

        public static bool Shown(string path)
        {
            GameObject go = Find(path);
            return go != null && go.activeInHierarchy;
        }

        public static string TextOf(string path)
        {
            return Find(path).GetComponent<Text>().text;
        }

        // A click on a Button (or a Toggle's switch) that is on screen and interactable.
        public void Click(string path)
        {
            GameObject go = Find(path);
            Assert.True(go != null && go.activeInHierarchy, path + " is not on screen");
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (button != null)
            {
                Assert.True(button.IsInteractable(), path + " is not interactable");
                button.onClick.Invoke();
            }
            else
            {
                toggle.isOn = !toggle.isOn;
            }
            EngineHost.RunFrames(3);
        }

        public void ClickWhenShown(string path, float seconds = 5f)
        {
            Assert.True(WaitFor(() => Shown(path) && (Find(path).GetComponent<Button>() == null || Find(path).GetComponent<Button>().IsInteractable()), seconds),
                path + " never came on screen");
            Click(path);
        }

        // From wherever the launch left the game (title popup or a run already started, since
        // GameManager keeps static flags in one process) to a run that takes taps.
        public void StartRun()
        {
            Assert.True(WaitFor(() => Shown("UIManager/LevelStartPopup/FreeSpace") || Playing), "neither the title popup nor a run came up");
            if (!Playing)
            {
                Wait(0.5f);
                Click("UIManager/LevelStartPopup/FreeSpace");
            }
            Assert.True(WaitFor(() => Playing), "the run never took input");
        }

        // From wherever the launch left the game to the title popup, as a player does: when a run
        // started at once, by ending it and pressing home.
        public void ToTitle()
        {
            Assert.True(WaitFor(() => Shown("UIManager/LevelStartPopup/FreeSpace") || Playing), "neither the title popup nor a run came up");
            if (Playing)
            {
                Die();
                ClickWhenShown("UIManager/LevelEndPopup/Buttons/BtnHome/Button");
                Assert.True(WaitFor(() => Shown("UIManager/LevelStartPopup/FreeSpace")), "home did not lead to the title popup");
            }
            Wait(1f);
        }

        // Ends the run (hops left into whatever is there) and waits for the end popup.
        public void Die()
        {
            for (int i = 0; i < 20 && !Shown("UIManager/LevelEndPopup"); i++)
            {
                Tap(InputType.Left);
                Wait(0.3f);
            }
            Assert.True(WaitFor(() => Shown("UIManager/LevelEndPopup/FreeSpace")), "the run did not end");
            Wait(1f);
        }

        public static bool Playing
        {
            get { return InputManager.Instance.IsInputAllowed && GameplayManager.Instance != null && !Shown("UIManager/LevelStartPopup"); }
        }

        public static Hero Hero
        {
            get { return HeroController.Instance.hero; }
        }

        public static RushBoardManager Board
        {
            get
            {
                string board = GameManager.Instance.isInBonusLevel ? "BonusBoardManager" : "RushBoardManager";
                return GameObject.Find("Managers").GetChild<RushBoardManager>(board);
            }
        }

        static float _pathsTime = -1;
        static HashSet<RushAsset> _paths;

        // A moving obstacle may come back to any cell of its path at any time: the path reads as
        // the obstacle.
        static RushCellType CellAt(RushBoardManager board, int row, int col)
        {
            if (_pathsTime != Time.time)
            {
                _paths = new HashSet<RushAsset>(Resources.FindObjectsOfTypeAll<ObstacleMover>()
                    .Where(m => m.gameObject.activeInHierarchy && m.movingPathAssets != null).SelectMany(m => m.movingPathAssets));
                _pathsTime = Time.time;
            }
            RushAsset asset = board.GetAssetAt(row, col);
            return _paths.Contains(asset) ? RushCellType.MovingObstacle : asset.GetMainView().Value;
        }

        public static bool Safe(RushCellType type)
        {
            // Sliders and pipes carry the hero away from a planned way: taken only as goals.
            return type == RushCellType.Free || type == RushCellType.Tile || type == RushCellType.Gem;
        }

        // The hops (at most maxRows) from the hero over safe cells to the first cell that meets
        // the goal; null when there is none.
        public static List<InputType> PathTo(Func<int, int, RushCellType, bool> goal, int maxRows = 40)
        {
            RushBoardManager board = Board;
            var from = new Dictionary<(int, int), ((int, int) cell, InputType side)>();
            var queue = new Queue<(int row, int col)>();
            var start = (Hero.Row, Hero.Col);
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                var (row, col) = queue.Dequeue();
                foreach (InputType side in new[] { InputType.Left, InputType.Right })
                {
                    var next = (row + 1, col + (side == InputType.Left ? -1 : 1));
                    if (from.ContainsKey(next))
                    {
                        continue;
                    }
                    RushCellType type = CellAt(board, next.Item1, next.Item2);
                    // A goal the hero lands on alive must not be a dead end.
                    bool reached = goal(next.Item1, next.Item2, type) && (!Safe(type) || WayOn(board, next.Item1, next.Item2, 6));
                    if (!reached && (!Safe(type) || next.Item1 - start.Item1 >= maxRows))
                    {
                        continue;
                    }
                    from[next] = ((row, col), side);
                    if (reached)
                    {
                        var path = new List<InputType>();
                        for (var at = next; at != start; at = from[at].cell)
                        {
                            path.Insert(0, from[at].side);
                        }
                        return path;
                    }
                    queue.Enqueue(next);
                }
            }
            return null;
        }

        // The board around the hero, for failure messages (. free, _ tile, O obstacle, M/m moving,
        // S slider, G gem, P pipe, H hero).
        public static string BoardText(int below = 5, int above = 40)
        {
            var text = new System.Text.StringBuilder("\nplaying " + Playing + ", caught " + GameplayManager.Instance.IsCollidedWithEnemy
                + ", end popup " + Shown("UIManager/LevelEndPopup") + ", bonus " + GameManager.Instance.isInBonusLevel + "\n");
            RushBoardManager board = Board;
            for (int r = Hero.Row + above; r >= Hero.Row - below; r--)
            {
                text.Append(r.ToString().PadLeft(4) + " ");
                for (int c = 0; c < RushBoardManager.BoardWidth; c++)
                {
                    text.Append(r == Hero.Row && c == Hero.Col ? 'H' : "._OMmSGP"[(int)CellAt(board, r, c)]);
                }
                text.Append('\n');
            }
            return text.ToString();
        }

        // Gems the hero has hopped onto.
        public int Gems { get; private set; }

        void Hop(InputType side)
        {
            Assert.True(Playing || GameManager.Instance.isInBonusLevel, "the run has ended" + BoardText());
            if (CellAt(Board, Hero.Row + 1, Hero.Col + (side == InputType.Left ? -1 : 1)) == RushCellType.Gem)
            {
                Gems++;
            }
            Tap(side);
            Wait(0.1f);
        }

        // Hops (planned again after each one) to the first cell PathTo finds; false when there
        // is none.
        public bool HopTo(Func<int, int, RushCellType, bool> goal, int maxRows = 40)
        {
            List<InputType> path = PathTo(goal, maxRows);
            if (path == null)
            {
                return false;
            }
            int row = Hero.Row, col = Hero.Col;
            foreach (InputType side in path)
            {
                row++;
                col += side == InputType.Left ? -1 : 1;
            }
            for (int i = 0; i < 100; i++)
            {
                path = PathTo((r, c, t) => r == row && c == col, maxRows);
                Assert.True(path != null, "the way was lost" + BoardText());
                Hop(path[0]);
                if (path.Count == 1)
                {
                    return true;
                }
            }
            return false;
        }

        static bool WayOn(RushBoardManager board, int row, int col, int rows)
        {
            return Safe(CellAt(board, row, col))
                && (rows == 0 || WayOn(board, row + 1, col - 1, rows - 1) || WayOn(board, row + 1, col + 1, rows - 1));
        }

        // Safe hops, towards the middle of the board, until the hero has gone up the given rows.
        public void HopRows(int rows)
        {
            int target = Hero.Row + rows;
            while (Hero.Row < target)
            {
                RushBoardManager board = Board;
                var sides = new[] { InputType.Left, InputType.Right }.Where(s => WayOn(board, Hero.Row + 1, Hero.Col + (s == InputType.Left ? -1 : 1), 10)).ToList();
                Assert.True(sides.Count > 0, "no safe way on" + BoardText());
                Hop(sides.Count == 1 ? sides[0] : Hero.Col < 7 ? InputType.Right : InputType.Left);
            }
        }

        // Safe hops, two rows at a time, until a cell that meets the goal is within reach: the
        // way to it, or null after the given tries.
        public List<InputType> HopUntilInReach(Func<int, int, RushCellType, bool> goal, int tries, int maxRows = 40)
        {
            List<InputType> path = PathTo(goal, maxRows);
            for (int i = 0; i < tries && path == null; i++)
            {
                HopRows(2);
                path = PathTo(goal, maxRows);
            }
            return path;
        }

        // Hops on until a pipe is within reach, then into it; false when none came.
        public bool EnterPipe()
        {
            return HopUntilInReach((r, c, t) => t == RushCellType.Pipe, 20, 20) != null && HopTo((r, c, t) => t == RushCellType.Pipe, 20);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Console.SetOut(_console);
            System.Globalization.CultureInfo.CurrentCulture = _culture;
            foreach (var pair in _settings)
            {
                pair.Key.SetValue(null, pair.Value);
            }
            foreach (var pair in _env)
            {
                Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            }
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
