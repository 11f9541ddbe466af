// Plays the Unity player's part: registers the scenes, loads Splash, runs frames and turns the
// commands typed on standard input into touches, clicks, keys and pauses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Managers;
using Welnora.UI;

namespace Example
{
    /// <summary>
    /// Drives the game from standard input. Main sets the save path, registers the scenes, loads
    /// Splash, runs one second, then reads one command per line until "quit" or end of input.
    /// Commands act through EngineHost (time, touches, keys, pause) or on UI objects found by name.
    /// Most then run a few frames so their effects show before the next line. Clicks are never
    /// invoked directly: they go through UiEvents, which delivers them in the next frame's Update.
    /// "screen" walks the UIManager hierarchy and prints panels, texts, clickable paths and, during
    /// a run, the board.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Frames run after a tap, click or answer; the first of them delivers the clicks queued in
        /// UiEvents.
        /// </summary>
        const int SettleFrames = 5;
        /// <summary>
        /// At most this many texts are printed per panel; the rest are only counted as "N more".
        /// </summary>
        const int MaxTexts = 12;

        public static void Main(string[] args)
        {
            // The first argument, when given, is the save directory; otherwise it is "save" under
            // the current directory.
            EngineHost.PersistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save");
            Scenes.Register();
            Application.LoadLevel("Splash");
            // One second of game time runs after loading Splash, before the first prompt.
            EngineHost.RunSeconds(1f);
            Say("ready: wait <s> | tap left|right | click <path> | key <KeyCode> | pause | resume | answer <label> | screen | quit");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with '#' are skipped without an echo, so command
                // scripts can carry comments.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // Each command is echoed with the "> " prefix, so the output shows which line
                // caused what follows.
                Say(line);
                // Run returns false only for "quit"; Main then returns without printing the
                // end-of-input message.
                if (!Run(line))
                {
                    return;
                }
            }
            Say("quit (end of input)");
        }

        static bool Run(string line)
        {
            // The command is the text before the first space and the argument is the trimmed rest,
            // e.g. "click UIManager/X" gives "click" and "UIManager/X".
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "wait":
                    float seconds;
                    // Invariant culture, so "0.5" parses the same under any system locale.
                    if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        EngineHost.RunSeconds(seconds);
                    }
                    else
                    {
                        Say("usage: wait <seconds>");
                    }
                    break;
                case "tap":
                    Tap(arg);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "key":
                    KeyCode key;
                    // Parsing ignores case, so "key escape" matches KeyCode.Escape.
                    if (Enum.TryParse(arg, true, out key))
                    {
                        EngineHost.InjectKey(key);
                        EngineHost.Frame();
                    }
                    else
                    {
                        Say("unknown key " + arg);
                    }
                    break;
                case "pause":
                case "resume":
                    // Pause and resume share one call, passing true only for pause; no frames run
                    // afterwards.
                    EngineHost.SendApplicationPause(command == "pause");
                    break;
                case "answer":
                    // The label is passed as typed, then frames run as they do after a click.
                    NativeDialogs.Answer(arg);
                    EngineHost.RunFrames(SettleFrames);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    return false;
                default:
                    Say("unknown command " + command);
                    break;
            }
            return true;
        }

        /// <summary>
        /// A touch on one half of the screen, as InputManager reads it. Like a finger on a device, it
        /// also presses the free space of the topmost popup while the UI takes touches.
        /// </summary>
        static void Tap(string side)
        {
            if (side != "left" && side != "right")
            {
                Say("usage: tap left|right");
                return;
            }
            // x is a quarter or three quarters of the width and y half the height, e.g. on an
            // 800×600 screen "tap left" touches (200, 300).
            float x = UnityEngine.Screen.width * (side == "left" ? 0.25f : 0.75f);
            EngineHost.InjectTouch(new Vector2(x, UnityEngine.Screen.height * 0.5f));
            // The free-space press follows the same rule as Click: it happens only while the
            // EventSystem object is active.
            Button freeSpace = UiTakesClicks() ? TopFreeSpace() : null;
            if (freeSpace != null)
            {
                Say("tap hits " + PathOf(freeSpace.transform));
                UiEvents.Send(freeSpace.onClick.Invoke);
            }
            EngineHost.RunFrames(SettleFrames);
        }

        /// <summary>
        /// The free-space button under a finger on the middle of the screen: the topmost one, unless
        /// a popup or blocker drawn above it takes the touch first.
        /// </summary>
        static Button TopFreeSpace()
        {
            if (UIManager.Instance == null)
            {
                return null;
            }
            // Names of free-space buttons, covering both spellings used on the canvas.
            string[] names = { "FreeSpace", "Freespace", "SettingsFreeSpace" };
            // Top-level canvas children are visited in reverse, so the last drawn and topmost
            // comes first; inactive layers are skipped.
            foreach (Transform layer in UIManager.Instance.transform.Cast<Transform>().Reverse().Where(t => t.gameObject.activeSelf))
            {
                // Takes the last matching button in the layer, the one drawn above the others in
                // that layer.
                Button freeSpace = layer.GetComponentsInChildren<Button>().LastOrDefault(b => names.Contains(b.name) && b.IsInteractable());
                Popup popup = layer.GetComponent<Popup>();
                if (freeSpace != null)
                {
                    return freeSpace;
                }
                // A layer without a free space ends the search when it covers what lies below: a
                // popup other than HelpUI or SettingsPopup, or any layer with an Image. HelpUI and
                // SettingsPopup let the touch pass to lower layers.
                if ((popup != null && !(popup is HelpUI || popup is SettingsPopup)) || layer.GetComponent<Image>() != null)
                {
                    return null;
                }
            }
            return null;
        }

        static bool UiTakesClicks()
        {
            // Clicks are accepted only while UIManager has an active EventSystem child; without
            // UIManager nothing is clickable.
            Transform eventSystem = UIManager.Instance == null ? null : UIManager.Instance.transform.Find("EventSystem");
            return eventSystem != null && eventSystem.gameObject.activeSelf;
        }

        static void Click(string path)
        {
            // Checks run in order, and each refusal is reported: no Button or Toggle, inactive in
            // hierarchy, not interactable, event system off.
            Transform target = FindPath(path);
            Button button = target == null ? null : target.GetComponent<Button>();
            Toggle toggle = target == null ? null : target.GetComponent<Toggle>();
            if (button == null && toggle == null)
            {
                Say("no Button or Toggle at " + path);
                return;
            }
            if (!target.gameObject.activeInHierarchy)
            {
                Say(path + " is not on screen (inactive)");
                return;
            }
            // Button and Toggle are both Selectables, so one is found here once the first check
            // has passed.
            if (!target.GetComponent<Selectable>().IsInteractable())
            {
                Say(path + " is not interactable");
                return;
            }
            if (!UiTakesClicks())
            {
                Say("the UI takes no clicks now (event system off)");
                return;
            }
            // A target with both a Button and a Toggle is clicked as a Button.
            if (button != null)
            {
                UiEvents.Send(button.onClick.Invoke);
            }
            else
            {
                // The setter raises onValueChanged, as in Unity.
                Say(path + " isOn=" + !toggle.isOn);
                // The printed value is the one the toggle will get; the flip itself waits for the
                // next Update.
                UiEvents.Send(() => toggle.isOn = !toggle.isOn);
            }
            EngineHost.RunFrames(SettleFrames);
        }

        /// <summary>
        /// "Root/a/b": a root object, then children by name; "#2" is the third child, for items
        /// that share a name.
        /// </summary>
        static Transform FindPath(string path)
        {
            // The first part goes to GameObject.Find, which finds only active objects, so a path
            // starting at an inactive root returns null.
            string[] parts = path.Split('/');
            GameObject root = GameObject.Find(parts[0]);
            Transform t = root == null ? null : root.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                int index;
                // A "#" part counts as an index only when the rest parses as an integer; otherwise
                // it is looked up as a name. An index past the last child gives null, which ends
                // the loop.
                if (parts[i].StartsWith("#") && int.TryParse(parts[i].Substring(1), out index))
                {
                    t = index < t.childCount ? t.GetChild(index) : null;
                }
                else
                {
                    // A missing name gives null, which ends the loop and is returned.
                    t = t.Find(parts[i]);
                }
            }
            return t;
        }

        /// <summary>
        /// Prints every popup, HUD element and tutorial overlay on screen, with the texts it shows and
        /// the buttons it offers, then the gem floater and the board around the hero during a run.
        /// </summary>
        static void PrintScreen()
        {
            if (UIManager.Instance == null)
            {
                Say("(no UI)");
                return;
            }
            var shown = new List<Transform>();
            // Without includeInactive only active objects are visited, so hidden popups are never
            // listed; parents come before their children.
            foreach (Transform t in UIManager.Instance.GetComponentsInChildren<Transform>())
            {
                bool isPanel = t.GetComponent<Popup>() != null || t.GetComponent<ScoreUI>() != null || t.GetComponent<GemUI>() != null
                    || t.GetComponent<GemAddedUI>() != null || t.GetComponent<SoundSettingsPanel>() != null
                    || (t.parent != null && t.parent.name == "Tutorials");
                // A panel nested in one already listed is skipped, so its texts and buttons print
                // as part of the outer panel.
                if (isPanel && !shown.Any(p => t.IsChildOf(p)))
                {
                    shown.Add(t);
                }
            }
            Say("screen:" + (shown.Count == 0 ? " (nothing)" : ""));
            foreach (Transform panel in shown)
            {
                // Disabled and empty texts are left out, and line breaks become spaces so each
                // panel stays on one line.
                var texts = panel.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text))
                    .Select(t => t.name + "=\"" + t.text.Replace("\n", " ") + "\"").ToList();
                Console.WriteLine("  " + PathOf(panel) + ": " + string.Join(", ", texts.Take(MaxTexts))
                    + (texts.Count > MaxTexts ? " ... (" + (texts.Count - MaxTexts) + " more)" : ""));
                // Items that share a name are told apart by index ("#3"), a run of them is shown once.
                var buttons = panel.GetComponentsInChildren<Selectable>().Where(b => b.IsInteractable())
                    .Select(b => ClickPath(b.transform, panel) + (b is Toggle ? "[" + (((Toggle)b).isOn ? "on" : "off") + "]" : ""))
                    .GroupBy(path => Regex.Replace(path, "#[0-9]+", "#i"))
                    .Select(g => g.Count() == 1 ? g.First() : g.Key + " (i=" + g.First().Split('#')[1].Split('/')[0] + ".." + g.Last().Split('#')[1].Split('/')[0] + ")");
                // A grouped run prints with the indices of its first and last member, e.g.
                // Content/#0/Button to #9/Button print as "Content/#i/Button (i=0..9)". Gaps
                // between them are not shown.
                if (buttons.Any())
                {
                    Console.WriteLine("    click: " + string.Join(", ", buttons));
                }
            }
            // The gems brought back from a bonus level float over the board for a moment.
            foreach (GemFloater floater in Resources.FindObjectsOfTypeAll<GemFloater>().Where(f => f.gameObject.activeInHierarchy))
            {
                // FindObjectsOfTypeAll also returns inactive objects, hence the activeInHierarchy
                // filter; only the floater's first Text is printed.
                Text text = floater.GetComponentInChildren<Text>();
                Console.WriteLine("  " + PathOf(floater.transform) + ": " + text.name + "=\"" + text.text + "\"");
            }
            // The board is shown while nothing but the in-run overlays covers it.
            if (!shown.Any(p => p.GetComponent<Popup>() != null && !(p.GetComponent<Popup>() is HelpUI || p.GetComponent<Popup>() is StaticTutorial || p.GetComponent<Popup>() is DynamicTutorial)))
            {
                // The board prints unless a popup other than HelpUI, StaticTutorial or
                // DynamicTutorial is listed.
                PrintBoard();
            }
        }

        static string ClickPath(Transform t, Transform panel)
        {
            // The panel itself maps to an empty path, so returned paths start below the panel and
            // omit its name.
            if (t == panel)
            {
                return "";
            }
            string name = t.name;
            // A name shared with a sibling is replaced by '#' and the sibling index, the form
            // FindPath reads back.
            if (t.parent.Cast<Transform>().Count(c => c.name == t.name) > 1)
            {
                name = "#" + t.parent.Cast<Transform>().ToList().IndexOf(t);
            }
            string parentPath = ClickPath(t.parent, panel);
            return parentPath.Length == 0 ? name : parentPath + "/" + name;
        }

        /// <summary>
        /// The rows just ahead of the hero, top row first: each tap hops one row up and one column
        /// left or right.
        /// </summary>
        static void PrintBoard()
        {
            GameManager game = GameManager.Instance;
            Hero hero = Hero.Instance;
            if (game == null || hero == null)
            {
                return;
            }
            // The board manager is a sibling of GameManager under their shared parent, chosen by
            // name from the bonus flag.
            RushBoardManager board = game.transform.parent.gameObject.GetChild<RushBoardManager>(game.isInBonusLevel ? "BonusBoardManager" : "RushBoardManager");
            if (board == null || board.BoardHeight == 0)
            {
                return;
            }
            Enemy enemy = Enemy.Instance;
            bool enemyShown = enemy != null && enemy.view != null && enemy.view.enabled;
            Console.WriteLine("  board (H hero, E enemy, # obstacle, M moving obstacle, * gem, O pipe, = slider, . path)"
                + (enemyShown ? ", enemy " + (hero.Row - enemy.Row) + " rows behind:" : ":"));
            // Ten rows, six ahead of the hero, the hero's own and three behind, printed top first;
            // e.g. hero row 20 prints rows 26 down to 17.
            for (int row = hero.Row + 6; row >= hero.Row - 3; row--)
            {
                var line = new StringBuilder("   |");
                for (int col = 0; col < RushBoardManager.BoardWidth; col++)
                {
                    if (row == hero.Row && col == hero.Col)
                    {
                        line.Append('H');
                    }
                    else if (enemyShown && row == enemy.Row && col == enemy.Col)
                    {
                        line.Append('E');
                    }
                    else
                    {
                        // The cell type's integer value indexes the legend string, so the string's
                        // order must follow the cell type values; two entries both print M.
                        line.Append(" .#MM=*O"[(int)board.GetAssetAt(row, col).Cell.Type]);
                    }
                }
                Console.WriteLine(line.Append('|'));
            }
        }

        static string PathOf(Transform t)
        {
            // Recurses up to the scene root, giving the full path from the root down.
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        static void Say(string text)
        {
            Console.WriteLine("> " + text);
        }
    }

    /// <summary>
    /// Stands in for Unity's event system: clicks are delivered during the next frame's Update, so
    /// what they start (a scene load, a coroutine) runs as it would on a device.
    /// </summary>
    public class UiEvents : MonoBehaviour
    {
        /// <summary>
        /// Shared by every sender; clicks run in the order they were sent, all within one Update.
        /// </summary>
        static readonly Queue<Action> Pending = new Queue<Action>();
        static UiEvents _instance;

        public static void Send(Action click)
        {
            if (_instance == null)
            {
                // Created on the first send and kept across scene loads, so clicks sent after a
                // scene change still have an Update to run them.
                _instance = new GameObject("[UiEvents]").AddComponent<UiEvents>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            Pending.Enqueue(click);
        }

        void Update()
        {
            while (Pending.Count > 0)
            {
                // A click that sends another click adds to the queue, and this loop runs the new
                // one in the same Update.
                Pending.Dequeue()();
            }
        }
    }
}
