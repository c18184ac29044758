using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Stands for the phone's screen and touch: each line is one command
    /// (click PATH (PATH#N: the N-th row of that name), touch down|move|up X Y [FINGER], text PATH VALUE (PATH keyboard: the open phone keyboard), key NAME (a key such as Escape, the phone's back key), wait SECONDS, background SECONDS (the app sent to the background and back), screen, quit).
    /// A PATH is the object's full path or its end, e.g. "TitlePanel/GuestBtn".
    /// </summary>
    public class ConsoleDevice
    {
        /// <summary>Seconds of game time the host must run before the next command.</summary>
        public float WaitSeconds;

        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return null;
            switch (words[0])
            {
                case "click":
                    {
                        GameObject go = Find(Rest(line, 1));
                        if (go == null)
                            return "no active object " + Rest(line, 1);
                        UIEventListener.Click(go);
                        return "clicked " + PathOf(go.transform);
                    }
                case "text":
                    {
                        string[] args = Rest(line, 1).Split(new[] { ' ' }, 2);
                        // "text keyboard VALUE": the phone's own keyboard (TouchScreenKeyboard.Open), typed and closed with Done.
                        if (args[0] == "keyboard")
                            return TouchScreenKeyboard.Type(args.Length > 1 ? args[1] : string.Empty) ? "typed into the keyboard" : "no open keyboard";
                        GameObject go = Find(args[0]);
                        UIInput input = go != null ? go.GetComponentInChildren<UIInput>() : null;
                        if (input == null)
                            return "no input at " + args[0];
                        input.value = args.Length > 1 ? args[1] : string.Empty;
                        return "typed into " + PathOf(input.transform);
                    }
                case "touch":
                    {
                        string[] args = Rest(line, 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        TouchPhase phase = args[0] == "down" ? TouchPhase.Began : args[0] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
                        Touch touch = new Touch();
                        touch.phase = phase;
                        touch.position = new Vector2(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture));
                        touch.fingerId = args.Length > 3 ? int.Parse(args[3]) : 0;
                        // The other fingers stay down as the engine holds them (it turns Began/Moved into Stationary and drops Ended ones).
                        List<Touch> touches = new List<Touch>(Input.touches);
                        touches.RemoveAll(t => t.fingerId == touch.fingerId);
                        touches.Add(touch);
                        Input.SetTouches(touches.ToArray());
                        return null;
                    }
                case "key":
                    Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), Rest(line, 1), true));
                    return null;
                case "wait":
                    WaitSeconds = float.Parse(Rest(line, 1), CultureInfo.InvariantCulture);
                    return null;
                case "background":
                    // The app goes to the background for SECONDS (no frame runs meanwhile) and comes back.
                    EngineLoop.Pause(true);
                    System.Threading.Thread.Sleep((int)(float.Parse(Rest(line, 1), CultureInfo.InvariantCulture) * 1000f));
                    EngineLoop.Pause(false);
                    return null;
                case "screen":
                    return Screen();
                case "quit":
                    Application.Quit();
                    return null;
            }
            return "unknown command " + words[0];
        }

        static string Rest(string line, int skip)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, skip + 1, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > skip ? words[skip] : string.Empty;
        }

        /// <summary>The active object at that path: first the full path, then the shortest one that ends with it.</summary>
        public static GameObject Find(string path)
        {
            // "PATH#N": the N-th (from 1, top to bottom) active object at that path, for rows of a list that share a name.
            int hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int nth))
            {
                string rowPath = path.Substring(0, hash);
                List<Transform> rows = new List<Transform>();
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    string full = PathOf(t);
                    if (t.gameObject.activeInHierarchy && (full == rowPath || full.EndsWith("/" + rowPath)))
                        rows.Add(t);
                }
                rows.Sort((a, b) => a.parent == b.parent ? b.localPosition.y.CompareTo(a.localPosition.y) != 0 ? b.localPosition.y.CompareTo(a.localPosition.y) : a.GetSiblingIndex().CompareTo(b.GetSiblingIndex()) : string.CompareOrdinal(PathOf(a), PathOf(b)));
                return nth >= 1 && nth <= rows.Count ? rows[nth - 1].gameObject : null;
            }
            GameObject go = GameObject.Find(path);
            if (go != null && go.activeInHierarchy)
                return go;
            GameObject best = null;
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                string full = PathOf(t);
                if ((full == path || full.EndsWith("/" + path)) && (best == null || full.Length < PathOf(best.transform).Length))
                    best = t.gameObject;
            }
            return best;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>The active panels, each with the text of its labels and the sprite of its sprites.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            List<BasePanel> panels = new List<BasePanel>();
            foreach (BasePanel panel in UnityEngine.Object.FindObjectsOfType<BasePanel>())
                if (panel.gameObject.activeInHierarchy)
                    panels.Add(panel);
            foreach (BasePanel panel in panels)
            {
                sb.AppendLine("[" + panel.name + "]");
                string root = PathOf(panel.transform);
                foreach (UIInput input in panel.GetComponentsInChildren<UIInput>())
                    sb.AppendLine("  " + PathOf(input.transform).Substring(root.Length).TrimStart('/') + ": [" + (input.value.Length > 0 ? input.value : input.defaultText) + "]");
                foreach (UIProgressBar bar in panel.GetComponentsInChildren<UIProgressBar>())
                    sb.AppendLine("  " + PathOf(bar.transform).Substring(root.Length).TrimStart('/') + ": =" + bar.value.ToString("0.##", CultureInfo.InvariantCulture));
                foreach (UIToggle toggle in panel.GetComponentsInChildren<UIToggle>())
                    sb.AppendLine("  " + PathOf(toggle.transform).Substring(root.Length).TrimStart('/') + ": " + (toggle.value ? "(on)" : "(off)"));
                foreach (UIWidget widget in panel.GetComponentsInChildren<UIWidget>())
                {
                    string rel = PathOf(widget.transform).Substring(root.Length).TrimStart('/');
                    UILabel label = widget as UILabel;
                    UISprite sprite = widget as UISprite;
                    if (label != null && !string.IsNullOrEmpty(label.text))
                        sb.AppendLine("  " + rel + ": \"" + label.text.Replace("\n", "\\n") + "\"");
                    else if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
                        sb.AppendLine("  " + rel + ": <" + sprite.spriteName + ">");
                }
            }
            return sb.ToString().TrimEnd();
        }
    }
}
