// Helpers that stand in for Unity's scene and prefab files: objects with the fields their inspectors would hold, blank art.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static builders that create GameObjects and add components with their fields preset. Any x and y
/// passed to Go, and to the builders that call it, are world coordinates, and a child takes its
/// parent's layer and z.
/// </summary>
static class Make
{
    /// <summary>
    /// Layer numbers for the built objects. Go copies a parent's layer to each child made after
    /// that layer is set, so setting a root's layer first covers everything built under it.
    /// </summary>
    public const int UiLayer = 5, SheepLayer = 8, FeedLayer = 9, ItemLayer = 10;
    /// <summary>
    /// Roots made by Root that are still waiting for Activate.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    // Scene roots start inactive so that every field is set before Awake, as Unity loads a scene.
    public static GameObject Root(string name)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        roots.Add(g);
        return g;
    }

    /// <summary>
    /// Turns on every waiting root. The list is copied and cleared first, so a root made by an
    /// Awake that this activation fires is not added to the list being looped over; it waits for
    /// the next Activate call.
    /// </summary>
    public static void Activate()
    {
        var list = new List<GameObject>(roots);
        roots.Clear();
        foreach (var g in list) g.SetActive(true);
    }

    public static GameObject Go(Transform parent, string name, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null)
        {
            // Parenting comes before the position is set, so the given x and y end up as world
            // coordinates whatever the parent's own position is.
            g.transform.parent = parent;
            g.layer = parent.gameObject.layer;
        }
        // A child keeps its parent's z, and an object without a parent sits at z 0.
        g.transform.position = new Vector3(x, y, parent != null ? parent.position.z : 0);
        if (!active) g.SetActive(false);
        return g;
    }

    public static GameObject Go(GameObject parent, string name, float x = 0, float y = 0, bool active = true)
    {
        return Go(parent.transform, name, x, y, active);
    }

    public static SpriteRenderer Art(GameObject g, int order = 0)
    {
        var r = g.AddComponent<SpriteRenderer>();
        // A blank Sprite gives the renderer something to draw, and order becomes its sortingOrder.
        r.sprite = new Sprite();
        r.sortingOrder = order;
        return r;
    }

    public static SpriteRenderer ArtChild(GameObject parent, string name, float x, float y, bool active = true)
    {
        return Art(Go(parent, name, x, y, active));
    }

    public static BoxCollider Box(GameObject g, float w, float h, float d = 1)
    {
        var c = g.AddComponent<BoxCollider>();
        // The depth defaults to 1.
        c.size = new Vector3(w, h, d);
        return c;
    }

    // UI space: world units are screen pixels.
    public static GameObject Panel(GameObject parent, string name, bool active = true)
    {
        // Panels sit at 640,360 in UI space.
        var g = Go(parent, name, 640, 360, active);
        g.AddComponent<UIPanel>();
        return g;
    }

    public static UISprite Sprite(GameObject parent, string name, float x, float y, int w = 100, int h = 100, bool active = true)
    {
        var s = Go(parent, name, x, y, active).AddComponent<UISprite>();
        // The sprite name is the object's name.
        s.spriteName = name;
        s.width = w;
        s.height = h;
        return s;
    }

    // A fixed text is given by its key in the language files, so that a language switch changes it.
    public static UILabel Label(GameObject parent, string name, float x, float y, string key = "", bool active = true)
    {
        var l = Go(parent, name, x, y, active).AddComponent<UILabel>();
        // An empty key adds no LocalizedLabel and leaves the label's text to be set by code.
        if (key.Length > 0) l.gameObject.AddComponent<LocalizedLabel>().key = key;
        return l;
    }

    public static GameObject Button(GameObject parent, string name, float x, float y, int w = 160, int h = 60, bool active = true)
    {
        // A button is a sprite with a box collider of the same width and height, and a depth of 1.
        var s = Sprite(parent, name, x, y, w, h, active);
        Box(s.gameObject, w, h);
        return s.gameObject;
    }

    public static T Button<T>(GameObject parent, string name, float x, float y, int w = 160, int h = 60, bool active = true) where T : Component
    {
        return Button(parent, name, x, y, w, h, active).AddComponent<T>();
    }

    public static ButtonGeneric Generic(GameObject parent, string name, float x, float y, EventDelegate.Callback onClick, int w = 160, int h = 60)
    {
        var b = Button<ButtonGeneric>(parent, name, x, y, w, h);
        // Every generic button gets the sound name Click and has the given callback added to its
        // onClick list.
        b.sound = "Click";
        b.onClick.Add(new EventDelegate(onClick));
        return b;
    }

    public static CloseParentObject Close(GameObject panel, string name, float x, float y)
    {
        return Button<CloseParentObject>(panel, name, x, y, 80, 80);
    }

    public static UIInput Input(GameObject parent, string name, float x, float y, int w = 400)
    {
        var g = Button(parent, name, x, y, w, 60);
        var input = g.AddComponent<UIInput>();
        // The text child sits at the input's own position and is named after it with Text added.
        input.label = Label(g, name + "Text", x, y);
        return input;
    }

    public static UITextList TextList(GameObject parent, string name, float x, float y)
    {
        var g = Go(parent, name, x, y);
        return g.AddComponent<UITextList>();
    }
}
