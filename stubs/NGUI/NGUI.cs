// Stand-in for the NGUI UI kit (replacement, no rendering): widgets keep what they would show; UI units are screen pixels.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public float alpha { get { return color.a; } set { color.a = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    public Transform cachedTransform { get { return transform; } }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    /// <summary>
    /// A plain field that keeps null in this stub; NGUI's text property stores an empty string
    /// instead.
    /// </summary>
    public string text = string.Empty;
    public int fontSize;
    public int maxLineCount;
}

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
    public Vector4 baseClipRegion;
    public float alpha = 1f;

    public Transform cachedTransform { get { return transform; } }
    public Vector4 finalClipRegion { get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); } }
}

public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float current = 1f;

    public float value
    {
        get { return current; }
        // Values outside 0 to 1 are stored as given in this stub, while NGUI clamps the slider
        // value to that range.
        set { if (value == current) return; current = value; EventDelegate.Execute(onChange); }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public bool isSelected;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    string mValue = string.Empty;

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? string.Empty;
            if (label != null) label.text = mValue;
        }
    }

    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}

public class UITextList : MonoBehaviour
{
    readonly List<string> mLines = new List<string>();

    public IList<string> lines { get { return mLines.AsReadOnly(); } }
    /// <summary>
    /// Keeps every line in this stub, while NGUI's text list drops the oldest paragraphs beyond its
    /// history limit.
    /// </summary>
    public void Add(string text) { mLines.Add(text); }
    public void Clear() { mLines.Clear(); }
}

public class UICamera : MonoBehaviour
{
    public static GameObject fallThrough;
    public static Vector2 lastTouchPosition;
}

public static class UITooltip
{
    public static string shownText { get; private set; }

    public static void ShowText(string text) { shownText = string.IsNullOrEmpty(text) ? null : text; }
    public static void Hide() { shownText = null; }
}

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    public void Execute()
    {
        if (mCallback == null) return;
        Object target = mCallback.Target as Object;
        if (mCallback.Target is Object && target == null) return;
        mCallback();
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null) list[i].Execute();
    }
}

public static class NGUIText
{
    static readonly Regex symbols = new Regex(@"\[(?:[0-9a-fA-F]{8}|[0-9a-fA-F]{6}|-|/?(?:b|i|u|s|c|sub|sup)|/url|url=[^\]]*)\]");

    public static string StripSymbols(string text)
    {
        return text == null ? null : symbols.Replace(text, string.Empty);
    }
}
