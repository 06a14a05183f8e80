// The engine's part of a run: builds the scene objects that the scripts look up, runs frames of
// 1/30 s and reads commands from standard input, one a line, printing what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Each command that moves time runs frames of this length. "wait" turns seconds into a whole
    /// number of frames: "wait 1" runs 30 frames, and "wait 0.01" rounds to 0 and runs none.
    /// </summary>
    const float FrameTime = 1f / 30;

    private readonly TextWriter output;

    public static void Main() => new Host(Console.Out).Run(Console.In);

    /// <summary>
    /// UIWorld/UICanvas with Level1 to Level3 at the device's 720x1280, GameWorld/WorldCamera with a
    /// Camera, GameWorld/World, and the object carrying AppController.
    /// </summary>
    public Host(TextWriter output, string resourceFolder = null)
    {
        this.output = output;
        // This must come first, because the GameObject constructor adds every new object to
        // Engine's roots, which Reset empties. It also sends Debug.Log and OpenURL lines to the
        // same writer as the screen dump.
        Engine.Reset(output, resourceFolder);
        // UICanvas starts out as a root; Child moves it under UIWorld, which takes it out of the
        // roots again.
        GameObject canvas = Child(new GameObject("UIWorld"), new GameObject("UICanvas", typeof(RectTransform)));
        foreach (GameObject ui in new[] { canvas, Child(canvas, "Level1"), Child(canvas, "Level2"), Child(canvas, "Level3") })
            ((RectTransform)ui.transform).sizeDelta = new Vector2(720, 1280);
        var world = new GameObject("GameWorld");
        Child(world, new GameObject("WorldCamera", typeof(Camera)));
        Child(world, new GameObject("World"));
        // This object is built last because adding AppController to an active object runs its
        // Awake at once, so the canvas, levels, camera and world must already exist by then.
        new GameObject("App", typeof(AppController));
    }

    static GameObject Child(GameObject parent, string name) => Child(parent, new GameObject(name, typeof(RectTransform)));

    static GameObject Child(GameObject parent, GameObject child)
    {
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>Runs the commands until the input ends or the app quits.</summary>
    public void Run(TextReader input)
    {
        // QuitRequested is checked before each read, so lines after a quit stay unread. Runs of
        // spaces count as one separator.
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null) Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    void Command(string[] words)
    {
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait":
                for (int i = (int)Math.Round(Number(words[1]) / FrameTime); i > 0 && !Engine.QuitRequested; i--) Engine.Frame(FrameTime);
                break;
            case "click":
                // The optional second argument picks the nth match, counted from 1, in the
                // depth-first order that Buttons yields.
                int n = words.Length > 2 ? int.Parse(words[2]) : 1;
                // A word matches a whole path or the tail after a slash, so "BtnBack" and
                // "Top/BtnBack" both match "A/Top/BtnBack".
                Button button = Buttons(Engine.Roots.Select(r => r.transform), "").Where(b => b.path == words[1] || b.path.EndsWith("/" + words[1]))
                    .Select(b => b.button).Skip(n - 1).FirstOrDefault();
                if (button == null) output.WriteLine("no button " + words[1]);
                else button.onClick.Invoke();
                Engine.Frame(FrameTime);
                break;
            case "key":
                // The key is down for exactly one frame, so GetKeyDown is true only during that
                // frame.
                Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame(FrameTime);
                Input.keysDown.Clear();
                break;
            case "drag":
                // This sends one Moved touch at the middle of the 720x1280 screen, with a
                // horizontal delta of the given pixels.
                Touches(new Touch { phase = TouchPhase.Moved, position = new Vector2(360, 640), deltaPosition = new Vector2(Number(words[1]), 0) });
                break;
            case "pinch":
                // One finger stays; the other starts far enough away that the distance can shrink by D.
                float grow = Number(words[1]), start = 40 + (grow < 0 ? 200 - grow : 200);
                // For grow -100, start is 340, so the distance between the fingers goes from 300
                // to 200. For grow 50, start is 240 and the distance goes from 200 to 250. Began,
                // Moved and Ended take one frame each, and the last two sit at the end position.
                foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
                    Touches(new Touch { phase = phase, position = new Vector2(360, 40) },
                        new Touch { phase = phase, position = new Vector2(360, phase == TouchPhase.Began ? start : start + grow) });
                break;
            case "screen":
                // Every active root is printed, including the "[DOTween]" runner once a tween
                // exists.
                foreach (GameObject root in Engine.Roots) Print(root.transform, "");
                break;
            default:
                output.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the system locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Holds these touches for one frame.</summary>
    static void Touches(params Touch[] touches)
    {
        Input.touches = touches;
        Engine.Frame(FrameTime);
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// Objects are visited depth-first, parents before children, and each path joins names with
    /// slashes from its root. An inactive object hides its whole subtree, while a disabled Button
    /// is skipped but its children are still searched.
    /// </summary>
    static IEnumerable<(string path, Button button)> Buttons(IEnumerable<Transform> transforms, string parentPath)
    {
        foreach (Transform t in transforms.Where(t => t.gameObject.activeSelf))
        {
            string path = parentPath + t.name;
            Button button = t.GetComponent<Button>();
            if (button != null && button.enabled) yield return (path, button);
            foreach ((string, Button) found in Buttons(t.Cast<Transform>(), path + "/")) yield return found;
        }
    }

    /// <summary>
    /// This prints at most two decimals with no trailing zeros: 3 gives "3", 2.5 gives "2.5" and
    /// 1/3 gives "0.33".
    /// </summary>
    static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    static string Format(params float[] values) => "(" + string.Join(", ", values.Select(Number)) + ")";

    /// <summary>An active object, indented by depth, with what it shows.</summary>
    void Print(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf) return;
        Vector3 p = t.localPosition;
        string line = indent + t.name;
        if (t is RectTransform rect) line += " pos=" + Format(p.x, p.y) + " size=" + Format(rect.sizeDelta.x, rect.sizeDelta.y);
        else line += " pos=" + Format(p.x, p.y, p.z);
        Text text = t.GetComponent<Text>();
        if (text != null) line += " text=\"" + text.text + "\"";
        Image image = t.GetComponent<Image>();
        if (image != null)
        {
            line += " sprite=" + (image.sprite != null ? image.sprite.name : "none");
            foreach (KeyValuePair<string, Vector2> offset in image.material.textureOffsets) line += " " + offset.Key + "=" + Format(offset.Value.x, offset.Value.y);
        }
        Animation animation = t.GetComponent<Animation>();
        foreach (AnimationState state in animation?.Cast<AnimationState>().Where(s => s.enabled) ?? Enumerable.Empty<AnimationState>())
            line += " clip=" + state.name + " time=" + Number(state.time) + " speed=" + Number(state.speed);
        Camera camera = t.GetComponent<Camera>();
        if (camera != null)
            line += " fov=" + Number(camera.fieldOfView) + " world=" + Format(t.position.x, t.position.y, t.position.z) + " forward=" + Format(t.forward.x, t.forward.y, t.forward.z);
        output.WriteLine(line);
        foreach (Transform child in t) Print(child, indent + "  ");
    }
}
