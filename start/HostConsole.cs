// The start (the host's part): the console that stands for the host's screen and input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Start
{
    public class HostConsole
    {
        /// <summary>Real milliseconds slept per frame: 60 frames a second in the start.</summary>
        public int FrameSleepMs = 16;

        /// <summary>Runs frames for the given seconds of game time; game time stands still while a request is on its way, so a slow machine sees the same frames.</summary>
        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * 60f - 0.001f));
            for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
            {
                for (int ms = 0; UnityEngine.Networking.UnityWebRequest.InFlight > 0 && ms < 30000; ms += 5)
                {
                    Thread.Sleep(5);
                }
                EngineLoop.Step();
                if (FrameSleepMs > 0)
                {
                    Thread.Sleep(FrameSleepMs);
                }
            }
        }

        /// <summary>Runs one command line; returns what it prints, or null for quit.</summary>
        public string Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return "";
            }
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "quit":
                    return null;
                case "show":
                    return Show();
                case "wait":
                    Wait(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                    return "";
                case "click":
                {
                    GameObject target = parts.Length > 1 ? FindPath(line.Substring(6).Trim()) : null;
                    if (target == null)
                    {
                        return "no active object " + line.Substring(5).Trim();
                    }
                    UICamera.Click(target);
                    EngineLoop.Step();
                    return "";
                }
                case "tap":
                {
                    GameObject target = parts.Length > 1 ? FindPath(line.Substring(4).Trim()) : null;
                    if (target == null)
                    {
                        return "no active object " + line.Substring(3).Trim();
                    }
                    Tap(target);
                    return "";
                }
                case "drag":
                {
                    string[] args = line.Substring(4).Trim().Split(' ');
                    float dx = 0f, dy = 0f;
                    bool moved = args.Length >= 3 && float.TryParse(args[args.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                        && float.TryParse(args[args.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy);
                    GameObject target = moved ? FindPath(string.Join(" ", args, 0, args.Length - 2)) : null;
                    if (target == null)
                    {
                        return moved ? "no active object " + string.Join(" ", args, 0, args.Length - 2) : "drag PATH DX DY";
                    }
                    Drag(target, dx, dy);
                    return "";
                }
                case "type":
                {
                    GameObject target = parts.Length > 1 ? FindPath(parts[1]) : null;
                    UIInput input = NGUITools.Peek<UIInput>(target);
                    UISlider slider = NGUITools.Peek<UISlider>(target);
                    if (input == null && slider != null && parts.Length > 2)
                    {
                        // A slider is dragged to the typed value (0 to 1).
                        slider.sliderValue = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        EngineLoop.Step();
                        return "";
                    }
                    if (input == null || !input.enabled)
                    {
                        return "no input " + (parts.Length > 1 ? parts[1] : "") + (input == null ? "" : " (disabled)");
                    }
                    input.value = parts.Length > 2 ? parts[2] : "";
                    EngineLoop.Step();
                    return "";
                }
                default:
                    return "unknown command " + parts[0] + " (show, click PATH, tap PATH, drag PATH DX DY, type PATH TEXT, wait SECONDS, quit)";
            }
        }

        /// <summary>
        /// The pointer pressed and released over target's position, as a finger or mouse makes it: the frame after
        /// the press answers Input.GetMouseButtonDown(0) at target's screen position, the next one GetMouseButtonUp(0);
        /// the UI's event receiver under the pointer (the nearest object from target upward with a collider, as
        /// NGUI's ray finds it) gets OnPress(true) on the way down, OnPress(false) and OnClick on the way up.
        /// </summary>
        void Tap(GameObject target)
        {
            GameObject receiver = PressOn(target);
            EngineLoop.Step();
            Input.Release();
            if (receiver != null)
            {
                UICamera.Release(receiver);
            }
            EngineLoop.Step();
        }

        /// <summary>
        /// The pointer pressed over target as in Tap, moved by dx, dy screen pixels in five frames (the receiver gets
        /// OnDrag with each step's move) and released there: OnPress(false), and no OnClick after a drag.
        /// </summary>
        void Drag(GameObject target, float dx, float dy)
        {
            const int steps = 5;
            GameObject receiver = PressOn(target);
            EngineLoop.Step();
            for (int i = 0; i < steps; i++)
            {
                if (receiver != null)
                {
                    UICamera.Drag(receiver, new Vector2(dx / steps, dy / steps));
                }
                EngineLoop.Step();
            }
            Input.Release();
            if (receiver != null)
            {
                UICamera.Release(receiver, false);
            }
            EngineLoop.Step();
        }

        /// <summary>The pointer goes down at target's screen position; the event receiver under it, if a press reaches one, gets OnPress(true) and is returned.</summary>
        GameObject PressOn(GameObject target)
        {
            Camera camera = UICamera.currentCamera;
            Vector3 world = target.transform.position;
            Input.Press(camera != null ? camera.WorldToScreenPoint(world) : world);
            Transform receiver = target.transform;
            while (receiver != null && receiver != Camera() && receiver.GetComponents<Collider>().Length == 0)
            {
                receiver = receiver.parent;
            }
            return receiver != null && receiver != Camera() && UICamera.Press(receiver.gameObject) ? receiver.gameObject : null;
        }

        /// <summary>
        /// The active object at PATH under the UI camera, without making missing children; where siblings
        /// share a name (copies of one template), the first whose subtree holds the rest of the path, or
        /// with `name#N` the N-th active one of them (from 0).
        /// </summary>
        public GameObject FindPath(string path)
        {
            Transform current = Camera();
            return current == null ? null : FindPath(current, path.Split('/'), 0);
        }

        static GameObject FindPath(Transform current, string[] names, int index)
        {
            if (index == names.Length)
            {
                return current.gameObject;
            }
            string name = names[index];
            int hash = name.LastIndexOf('#');
            int nth;
            if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out nth))
            {
                nth = -1;
            }
            else
            {
                name = name.Substring(0, hash);
            }
            for (int i = 0; i < current.childCount; i++)
            {
                Transform child = current.GetChild(i);
                if (child.name != name || !child.gameObject.activeInHierarchy || (nth >= 0 && nth-- > 0))
                {
                    continue;
                }
                GameObject found = FindPath(child, names, index + 1);
                if (found != null || nth == 0)
                {
                    return found;
                }
            }
            return null;
        }

        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            UISystem ui = UISystem.Instance;
            List<string> windows = new List<string>();
            ui.EachWindow((i, w) => windows.Add(w == null ? "?" : w.name));
            sb.AppendLine("windows: " + string.Join(" > ", windows) + (ui.TopWindow != null ? "  (top: " + ui.TopWindow.name + ")" : ""));
            List<string> boxes = new List<string>();
            foreach (UIMessageBox box in UnityEngine.Object.FindObjectsOfType<UIMessageBox>())
            {
                boxes.Add(box.name);
            }
            sb.AppendLine("message boxes: " + string.Join(", ", boxes) + (ui.TopMessageBox != null ? "  (top: " + ui.TopMessageBox.name + ")" : ""));
            Transform camera = Camera();
            if (camera != null)
            {
                for (int i = 0; i < camera.childCount; i++)
                {
                    Describe(camera.GetChild(i), camera.GetChild(i).name, sb);
                }
            }
            return sb.ToString().TrimEnd();
        }

        void Describe(Transform t, string path, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            List<string> what = new List<string>();
            UILabel label = NGUITools.Peek<UILabel>(t.gameObject);
            if (label != null && !string.IsNullOrEmpty(label.text))
            {
                what.Add("label \"" + label.text.Replace("\n", "\\n") + "\"");
            }
            UIInput input = NGUITools.Peek<UIInput>(t.gameObject);
            if (input != null)
            {
                what.Add("input \"" + input.value + "\"");
            }
            UISlider slider = NGUITools.Peek<UISlider>(t.gameObject);
            if (slider != null)
            {
                what.Add("slider " + slider.sliderValue.ToString(CultureInfo.InvariantCulture));
            }
            UISprite sprite = NGUITools.Peek<UISprite>(t.gameObject);
            if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
            {
                what.Add("sprite " + sprite.spriteName);
            }
            if (NGUITools.Peek<UIButtonMessage>(t.gameObject) != null || NGUITools.Peek<UIButton>(t.gameObject) != null)
            {
                what.Add("[button]");
            }
            sb.AppendLine(what.Count > 0 ? path + ": " + string.Join(" ", what) : path);
            for (int i = 0; i < t.childCount; i++)
            {
                Describe(t.GetChild(i), path + "/" + t.GetChild(i).name, sb);
            }
        }

        static Transform Camera()
        {
            UICamera camera = UISystem.Instance.uiCamera;
            return camera == null ? null : camera.transform;
        }
    }
}
