using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Windin.Host
{
    /// <summary>
    /// The player at the device: runs the frames and turns each command into the input a phone would give.
    /// tap PATH, drag PATH TO, back, pause, resume, wait SECONDS, show [PATH], quit; a screen point "x,y" can stand for a PATH.
    /// </summary>
    public sealed class Player
    {
        public const float FrameTime = 1f / 60f;

        public Player(string dataPath, SystemLanguage? language = null, int? seed = null)
        {
            WindinScene.Build(dataPath, language, seed);
            Wait(1.5f);
        }

        public void Run(TextReader input)
        {
            string line;
            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!Execute(line)) return;
            }
            Quit();
        }

        /// <summary>Runs one command; false once the player quit.</summary>
        public bool Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            try
            {
                return Execute(words);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Engine.Print("cannot " + line.Trim() + ": " + e.Message);
                return true;
            }
        }

        private bool Execute(string[] words)
        {
            switch (words[0])
            {
                case "tap": Tap(words[1]); break;
                case "drag": Drag(words[1], words[2]); break;
                case "back": Back(); break;
                case "pause": Pause(true); break;
                case "resume": Pause(false); break;
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "show": Engine.Print(Show(words.Length > 1 ? words[1] : null)); break;
                case "quit": Quit(); return false;
                default: Engine.Print("unknown command: " + words[0]); break;
            }
            return true;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.RunFrame(FrameTime);
        }

        public void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

        /// <summary>The active object at a path of names: a top-level object, then its children.</summary>
        public GameObject Find(string path)
        {
            var names = path.Split('/');
            return Engine.Roots().Select(root => Find(root.transform, names, 0)).FirstOrDefault(found => found != null);
        }

        private static GameObject Find(Transform t, string[] names, int depth)
        {
            if (t.name != names[depth] || !t.gameObject.activeInHierarchy) return null;
            if (depth == names.Length - 1) return t.gameObject;
            foreach (Transform child in t)
            {
                var found = Find(child, names, depth + 1);
                if (found != null) return found;
            }
            return null;
        }

        private GameObject Require(string path)
        {
            return Find(path) ?? throw new ArgumentException("nothing active at " + path);
        }

        /// <summary>The screen point of the object at a path, or a screen point written "x,y".</summary>
        public Vector2 Point(string target)
        {
            var xy = target.Split(',');
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                return new Vector2(x, y);
            return EventSystem.ScreenPointOf(Require(target));
        }

        public void Tap(string target) { Tap(Point(target)); }

        /// <summary>A finger down and up on a screen point.</summary>
        public void Tap(Vector2 point)
        {
            Input.SimulatePointer(true, false);
            EventSystem.current.Press(point);
            Frames(1);
            Input.SimulatePointer(false, true);
            EventSystem.current.Release();
            Frames(1);
        }

        /// <summary>A finger pressed on one object, resting a moment as a finger does (hold seconds; 0 moves on the next frame), moved over several frames to another and lifted.</summary>
        public void Drag(string from, string to, float hold = 0.1f)
        {
            Vector2 start = Point(from), end = Point(to);
            Input.SimulatePointer(true, false);
            EventSystem.current.Press(start);
            Wait(hold);
            const int steps = 12;
            for (int i = 1; i <= steps; i++)
            {
                EventSystem.current.Move(Vector2.Lerp(start, end, i / (float)steps));
                Frames(1);
            }
            Input.SimulatePointer(false, true);
            EventSystem.current.Release();
            Frames(1);
        }

        /// <summary>The back key for one frame.</summary>
        public void Back()
        {
            Input.SimulateKeyUp(KeyCode.Escape);
            Frames(1);
        }

        /// <summary>The app goes to the background, or comes back, as a phone tells it.</summary>
        public void Pause(bool paused)
        {
            Engine.Broadcast("OnApplicationPause", paused);
            Frames(1);
        }

        /// <summary>Quits as the player does on a phone: the app is paused, then closed; PlayerPrefs are written.</summary>
        public void Quit()
        {
            Engine.Broadcast("OnApplicationPause", true);
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.Print("[app] ended");
        }

        /// <summary>The stand-in renderer's picture: each active object under the path with its visible text and sprite, in hierarchy order.</summary>
        public string Show(string path = null)
        {
            var text = new StringBuilder();
            var roots = path == null ? Engine.Roots().Where(r => r.activeInHierarchy) : new[] { Require(path) };
            foreach (var root in roots) Describe(root.transform, path == null ? root.name : path, text);
            return text.ToString().TrimEnd();
        }

        private static void Describe(Transform t, string path, StringBuilder text)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var parts = new List<string>();
            foreach (var c in t.gameObject.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text label when label.enabled && label.color.a > 0.01f && label.text.Length > 0: parts.Add("\"" + label.text + "\""); break;
                    case TMP_Text tmp when tmp.enabled && tmp.alpha > 0.01f && tmp.text.Length > 0: parts.Add("\"" + tmp.text + "\""); break;
                    case TextMesh mesh when mesh.text.Length > 0: parts.Add("\"" + mesh.text + "\""); break;
                    case Image image when image.enabled && image.color.a > 0.01f && image.sprite != null: parts.Add("[" + image.sprite.name + "]"); break;
                    case SpriteRenderer sprite when sprite.enabled && sprite.color.a > 0.01f && sprite.sprite != null: parts.Add("[" + sprite.sprite.name + "]"); break;
                }
            }
            if (parts.Count > 0) text.Append(path).Append(' ').AppendLine(string.Join(" ", parts));
            foreach (Transform child in t) Describe(child, path + "/" + child.name, text);
        }
    }
}
