// The engine's part of a run: start the game, play typed touches, print the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using ZallaDexLogin;

/// <summary>
/// Drives the game from text commands. Start resets the statics and loads the first scene; each
/// call to Do then runs one command line against the live objects and returns everything printed.
/// </summary>
public static class Host
{
    /// <summary>
    /// Call before Do. It clears static state left by an earlier run before registering the scenes
    /// and prefabs, so a second Start in one process begins fresh.
    /// </summary>
    public static void Start(string prefsFile, string seedFile, string stateFile)
    {
        // Set only when HTTP_PROXY is unset, so a proxy given by the environment is kept; both
        // spellings get the same value.
        if (Environment.GetEnvironmentVariable("HTTP_PROXY") == null)
        {
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        }
        EngineHost.PrefsFile = prefsFile;
        EngineHost.Reset();
        SaveData.Release();
        GameServer.SeedFile = seedFile;
        GameServer.StateFile = stateFile;
        TextEffect.Release();
        Sheep.ResetStatic();
        FarmController.logs.Clear();
        ShephardLogin.newAccount = false;
        SnowPlacer.CharSuffix = string.Empty;
        Scenes.Register();
        Prefabs.Register();
        // Loads scene 0 and steps one frame before the first command.
        Application.LoadLevel(0);
        EngineHost.Step();
    }

    /// <summary>
    /// Console output written while the command runs is captured along with the command's own
    /// reply, and both come back as one string. An exception becomes one "error: Type: message"
    /// line, and finally restores the console even then.
    /// </summary>
    public static string Do(string line)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            string said = Run(line.Trim());
            if (said.Length > 0) output.WriteLine(said);
        }
        catch (Exception e)
        {
            output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static string Run(string line)
    {
        // A blank line does nothing and passes no frame.
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return string.Empty;
        // Every other command passes one frame first, quit and unknown commands included.
        if (w[0] != "show" && w[0] != "wait") EngineHost.Step(); // a frame passes between touches, so new objects have started
        switch (w[0])
        {
            case "show": return Show();
            case "wait": EngineHost.Run(Num(w, 1)); return string.Empty;
            case "press": return w.Length < 2 ? "usage: press NAME" : Press(w[1]);
            case "tap": Touch(Num(w, 1), Num(w, 2), 0, 0, 0); return string.Empty;
            case "hold": Touch(Num(w, 1), Num(w, 2), 0, 0, Num(w, 3)); return string.Empty;
            case "drag": Touch(Num(w, 1), Num(w, 2), Num(w, 3), Num(w, 4), 0); return string.Empty;
            // The text is everything after the name. In "type ServiceInput hello world", the
            // name's 12 characters end at index 17, and the rest, trimmed, is "hello world"; a
            // line no longer than "type " plus the name gives empty text.
            case "type": return w.Length < 2 ? "usage: type NAME TEXT" : Type(w[1], line.Length > 5 + w[1].Length ? line.Substring(line.IndexOf(w[1], 4, StringComparison.Ordinal) + w[1].Length).Trim() : string.Empty);
            case "network":
                // the phone's network is the host's part: off, and the game's calls find no connection
                if (w.Length < 2 || (w[1] != "on" && w[1] != "off")) return "usage: network on|off";
                Application.internetReachability = w[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                return string.Empty;
            case "quit": return string.Empty;
        }
        return "unknown command: " + w[0] + " (press, tap, hold, drag, type, wait, network, show, quit)";
    }

    /// <summary>
    /// Reads with the invariant culture, so "1.5" parses the same everywhere. A missing or bad word
    /// throws, and Do prints it: "tap 100" gives "expected a number at word 3".
    /// </summary>
    static float Num(string[] w, int i)
    {
        float v;
        if (w.Length <= i || !float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            throw new ArgumentException("expected a number at word " + (i + 1));
        return v;
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.Step();
    }

    /// <summary>
    /// Looks the name up among the pressable keys, so a repeated name needs its "#n" suffix. A farm
    /// object is touched through the fall-through object at its screen point. UI gets OnPress true,
    /// one frame, OnPress false, then three more frames.
    /// </summary>
    static string Press(string name)
    {
        GameObject g = Find(Pressable(Live()), name);
        if (g == null) return "nothing pressable named " + name;
        Vector2 p = ScreenPoint(g);
        UICamera.lastTouchPosition = p;
        if (!IsUi(g) && UICamera.fallThrough != null)
        {
            // No UI under a farm object: NGUI's touch falls through to TouchBackground, which raycasts to it.
            Touch(p.x, p.y, 0, 0, 0);
            return string.Empty;
        }
        UITooltip.Hide(); // a new touch hides the tooltip of the last one, as NGUI's UICamera does
        g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        EngineHost.Step();
        UICamera.lastTouchPosition = p;
        if (g != null) g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        Frames(3);
        return string.Empty;
    }

    /// <summary>
    /// Sends touches only to UICamera.fallThrough. A drag becomes six equal OnDrag steps, one frame
    /// each: drag 100 200 60 -30 moves (10, -5) per step and releases at (160, 170). A hold runs
    /// its seconds between press and release.
    /// </summary>
    static void Touch(float x, float y, float dx, float dy, float seconds)
    {
        GameObject target = UICamera.fallThrough;
        if (target == null) throw new InvalidOperationException("no fall-through object on this screen");
        Vector2 p = new Vector2(x, y);
        UICamera.lastTouchPosition = p;
        UITooltip.Hide();
        target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        EngineHost.Step();
        if (dx != 0 || dy != 0)
        {
            Vector2 step = new Vector2(dx, dy) / 6f;
            // Unity's null test reports a destroyed target as null, so a target destroyed
            // mid-touch gets no further drags or release.
            for (int i = 0; i < 6 && target != null; i++)
            {
                p += step;
                UICamera.lastTouchPosition = p;
                target.SendMessage("OnDrag", step, SendMessageOptions.DontRequireReceiver);
                EngineHost.Step();
            }
        }
        if (seconds > 0) EngineHost.Run(seconds);
        UICamera.lastTouchPosition = p;
        if (target != null) target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        Frames(3);
    }

    /// <summary>
    /// Acts on the first active object with that name that has a slider or an input, skipping
    /// objects with neither. A slider takes the text as an invariant-culture number, and bad text
    /// throws; an input gets the text and is submitted.
    /// </summary>
    static string Type(string name, string text)
    {
        foreach (GameObject g in Live())
        {
            if (g.name != name) continue;
            UISlider slider = g.GetComponent<UISlider>();
            if (slider != null)
            {
                slider.value = float.Parse(text, CultureInfo.InvariantCulture);
                Frames(1);
                return string.Empty;
            }
            UIInput input = g.GetComponent<UIInput>();
            if (input == null) continue;
            input.value = text;
            input.Submit();
            Frames(3);
            return string.Empty;
        }
        return "no text input or slider named " + name;
    }

    // Every live object that is active in the hierarchy, depth first in creation order.
    static List<GameObject> Live()
    {
        var list = new List<GameObject>();
        foreach (GameObject root in EngineHost.Roots) Walk(root.transform, list);
        return list;
    }

    static void Walk(Transform t, List<GameObject> list)
    {
        // An inactive object is skipped along with its whole subtree, as activeInHierarchy would
        // report.
        if (t == null || !t.gameObject.activeInHierarchy) return;
        list.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), list);
    }

    // What a touch can reach: UI with an enabled collider, and farm objects on the layers that TouchBackground raycasts.
    static List<KeyValuePair<string, GameObject>> Pressable(List<GameObject> live)
    {
        // With no enabled TouchBackground on the fall-through object, the mask stays 0 and only UI
        // objects are listed.
        int mask = 0;
        if (UICamera.fallThrough != null)
        {
            TouchBackground bg = UICamera.fallThrough.GetComponent<TouchBackground>();
            if (bg != null && bg.enabled) mask = bg.layerMask;
        }
        var list = new List<KeyValuePair<string, GameObject>>();
        var seen = new Dictionary<string, int>();
        foreach (GameObject g in live)
        {
            Collider c = g.GetComponent<Collider>();
            if (c == null || !c.enabled) continue;
            if (!IsUi(g) && (mask & (1 << g.layer)) == 0) continue;
            // "(Clone)" is dropped and repeats are counted in Live's order, so two "Sheep(Clone)"
            // objects become "Sheep" and "Sheep#2".
            string name = g.name.Replace("(Clone)", "");
            int n;
            seen.TryGetValue(name, out n);
            seen[name] = ++n;
            list.Add(new KeyValuePair<string, GameObject>(n == 1 ? name : name + "#" + n, g));
        }
        return list;
    }

    static GameObject Find(List<KeyValuePair<string, GameObject>> list, string name)
    {
        foreach (var kv in list) if (kv.Key == name) return kv.Value;
        return null;
    }

    /// <summary>
    /// An object counts as UI if it is on the UI layer or has any UIWidget.
    /// </summary>
    static bool IsUi(GameObject g)
    {
        return g.layer == Make.UiLayer || g.GetComponent<UIWidget>() != null;
    }

    /// <summary>
    /// UI positions are used as they are. Farm objects are projected through the main camera, or
    /// keep their world position when there is no main camera.
    /// </summary>
    static Vector2 ScreenPoint(GameObject g)
    {
        Vector3 p = g.transform.position;
        if (!IsUi(g) && Camera.main != null) p = Camera.main.WorldToScreenPoint(p);
        return new Vector2(p.x, p.y);
    }

    static string Point(Vector2 p)
    {
        return "(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")";
    }

    /// <summary>
    /// Prints in order: the camera's x, each active panel, the pressable buttons, art, icons,
    /// labels and list lines, then the tooltip. TrimEnd drops the final newline.
    /// </summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        List<GameObject> live = Live();
        if (Camera.main != null)
            sb.AppendLine("camera x " + Camera.main.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (GameObject g in live)
            if (g.GetComponent<UIPanel>() != null) sb.AppendLine("panel " + g.name);
        foreach (var kv in Pressable(live))
            sb.AppendLine("button " + kv.Key + " " + Point(ScreenPoint(kv.Value)) + Look(kv.Value));
        // The farm's art that no touch reaches: tools at work, emotes, decorations, a busy sheep (its collider off).
        foreach (GameObject g in live)
        {
            SpriteRenderer r = g.GetComponent<SpriteRenderer>();
            Collider c = g.GetComponent<Collider>();
            if (r == null || !r.enabled || r.color.a <= 0 || IsUi(g) || (c != null && c.enabled)) continue;
            string sprite = r.sprite != null && !string.IsNullOrEmpty(r.sprite.name) ? " " + r.sprite.name : string.Empty;
            sb.AppendLine("art " + g.name.Replace("(Clone)", "") + " " + Point(ScreenPoint(g)) + sprite);
        }
        // The UI's small icons that no touch reaches: stars, the price's coin or gem, markers.
        foreach (GameObject g in live)
        {
            UISprite s = g.GetComponent<UISprite>();
            Collider c = g.GetComponent<Collider>();
            // Sprites over 100 wide or high, or with an enabled collider, are left out.
            if (s == null || !s.enabled || s.alpha <= 0 || s.width > 100 || s.height > 100 || (c != null && c.enabled)) continue;
            sb.AppendLine("icon " + g.name.Replace("(Clone)", "") + " " + Point(ScreenPoint(g)) + Look(g));
        }
        foreach (GameObject g in live)
        {
            UILabel l = g.GetComponent<UILabel>();
            if (l != null && l.enabled && !string.IsNullOrEmpty(l.text) && l.alpha > 0)
                sb.AppendLine("label " + Point(ScreenPoint(g)) + " \"" + Clean(l.text) + "\"");
            UITextList list = g.GetComponent<UITextList>();
            if (list != null)
                foreach (string s in list.lines) sb.AppendLine("list " + g.name + " \"" + Clean(s) + "\"");
        }
        if (UITooltip.shownText != null) sb.AppendLine("tooltip \"" + Clean(UITooltip.shownText) + "\"");
        return sb.ToString().TrimEnd();
    }

    // A button's sprite when it is not the plain one: another sprite name, greyed (pressed, blinking, off) or black (locked).
    static string Look(GameObject g)
    {
        UISprite s = g.GetComponent<UISprite>();
        if (s == null) return string.Empty;
        // The sprite name is printed only when it differs from the object's name.
        string look = s.spriteName != g.name && !string.IsNullOrEmpty(s.spriteName) ? " " + s.spriteName : string.Empty;
        Color c = s.color;
        // For example, (0, 0, 0) gives black, (1, 0.5, 0.5) tinted, (0.5, 0.5, 0.5) grey, and (1,
        // 1, 1) adds nothing.
        if (c.r + c.g + c.b == 0) look += " black";
        else if (c.r != c.g || c.g != c.b) look += " tinted";
        else if (c.r < 0.99f) look += " grey";
        if (s.alpha <= 0) look += " hidden";
        UISlider slider = g.GetComponent<UISlider>();
        if (slider != null) look += " value " + slider.value.ToString("0.00", CultureInfo.InvariantCulture);
        return look;
    }

    /// <summary>
    /// Strips NGUI's markup and writes newlines as \n, so each entry stays on one output line.
    /// </summary>
    static string Clean(string s)
    {
        return NGUIText.StripSymbols(s).Replace("\r", "").Replace("\n", "\\n");
    }
}
