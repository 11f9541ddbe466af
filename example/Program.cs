// Plays the Unity player's part: registers the scenes, loads Splash, runs frames and turns the
// commands typed on standard input into touches, clicks, keys and pauses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Welnora.UI;

namespace Example
{
    public static class Program
    {
        const int SettleFrames = 5;

        public static void Main(string[] args)
        {
            EngineHost.PersistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save");
            Scenes.Register();
            Application.LoadLevel("Splash");
            EngineHost.RunSeconds(1f);
            Say("ready: wait <s> | tap left|right | click <path> | key <KeyCode> | pause | resume | answer <label> | screen | quit");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Say(line);
                if (!Run(line))
                {
                    break;
                }
            }
            Say("quit");
        }

        static bool Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "wait":
                    float seconds;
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
                    EngineHost.SendApplicationPause(command == "pause");
                    break;
                case "answer":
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
            float x = UnityEngine.Screen.width * (side == "left" ? 0.25f : 0.75f);
            EngineHost.InjectTouch(new Vector2(x, UnityEngine.Screen.height * 0.5f));
            Button freeSpace = UiTakesClicks() ? TopFreeSpace() : null;
            if (freeSpace != null)
            {
                Say("tap hits " + PathOf(freeSpace.transform));
                freeSpace.onClick.Invoke();
            }
            EngineHost.RunFrames(SettleFrames);
        }

        static Button TopFreeSpace()
        {
            if (UIManager.Instance == null)
            {
                return null;
            }
            string[] names = { "FreeSpace", "Freespace", "SettingsFreeSpace" };
            return UIManager.Instance.GetComponentsInChildren<Button>()
                .Where(b => names.Contains(b.name) && b.interactable)
                .LastOrDefault();
        }

        static bool UiTakesClicks()
        {
            Transform eventSystem = UIManager.Instance == null ? null : UIManager.Instance.transform.Find("EventSystem");
            return eventSystem != null && eventSystem.gameObject.activeSelf;
        }

        static void Click(string path)
        {
            int slash = path.IndexOf('/');
            GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
            Transform target = root == null ? null : slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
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
            if ((button != null && !button.interactable) || (toggle != null && !toggle.interactable))
            {
                Say(path + " is not interactable");
                return;
            }
            if (!UiTakesClicks())
            {
                Say("the UI takes no clicks now (event system off)");
                return;
            }
            if (button != null)
            {
                button.onClick.Invoke();
            }
            else
            {
                // The setter raises onValueChanged, as in Unity.
                toggle.isOn = !toggle.isOn;
                Say(path + " isOn=" + toggle.isOn);
            }
            EngineHost.RunFrames(SettleFrames);
        }

        /// <summary>
        /// Prints every popup and HUD element on screen, with the texts it shows.
        /// </summary>
        static void PrintScreen()
        {
            if (UIManager.Instance == null)
            {
                Say("(no UI)");
                return;
            }
            var shown = new List<Transform>();
            foreach (Transform t in UIManager.Instance.GetComponentsInChildren<Transform>())
            {
                bool isPanel = t.GetComponent<Popup>() != null || t.GetComponent<ScoreUI>() != null || t.GetComponent<GemUI>() != null
                    || t.GetComponent<GemAddedUI>() != null || t.GetComponent<SoundSettingsPanel>() != null || t.name == "TextHint";
                if (isPanel && !shown.Any(p => t.IsChildOf(p)))
                {
                    shown.Add(t);
                }
            }
            Say("screen:" + (shown.Count == 0 ? " (nothing)" : ""));
            foreach (Transform panel in shown)
            {
                var texts = panel.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.name + "=\"" + t.text + "\"");
                Console.WriteLine("  " + PathOf(panel) + ": " + string.Join(", ", texts));
            }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        static void Say(string text)
        {
            Console.WriteLine("> " + text);
        }
    }
}
