// Stands in for the prefabs under Unity's Resources folder: built in code, blank art, ids read from the game's config.
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Registers a builder with EngineHost for each prefab path. The config files are read once, during
/// Register, and each builder makes a fresh object every time it is called.
/// </summary>
static class Prefabs
{
    public static void Register()
    {
        // The config files are read from Resources/Config beside the program, not through Unity's
        // Resources.Load.
        string config = Path.Combine(AppContext.BaseDirectory, "Resources", "Config");
        JSONClass sheep = (JSONClass)JSONNode.Parse(File.ReadAllText(Path.Combine(config, "sheepCfg.json")));
        for (int i = 0; i < sheep.Count; i++)
        {
            // Each config key is a sheep model. Its child entry names another model, which gets
            // its own sheep prefab.
            Sheep(sheep.getKeyAt(i));
            Sheep(sheep[i]["child"]);
            string nake = sheep[i]["nake"];
            // nake is declared inside the loop, so each lambda keeps its own value and not the
            // last one.
            EngineHost.RegisterPrefab("Sheep/" + nake, () => Nake(nake));
        }
        // Two model ids that are not listed in the config are registered as well.
        Sheep("ZZ00999");
        Sheep("ZZ00994");

        JSONClass feeds = (JSONClass)JSONNode.Parse(File.ReadAllText(Path.Combine(config, "feedCfg.json")));
        for (int i = 0; i < feeds.Count; i++)
        {
            string id = feeds.getKeyAt(i);
            EngineHost.RegisterPrefab("Feed/" + id, () => Feed(id));
        }
        foreach (string item in new[] { "food", "doll", "dog", "cleaner", "devil" })
            EngineHost.RegisterPrefab("Item/" + item, () => Item(item));
        // Decorations are registered under their bare names, with no folder prefix.
        foreach (string deco in new[] { "POT01", "POT02", "POT03", "FENCE01", "FENCE02", "GROUND01", "GROUND02", "STATUE01", "STATUE02" })
            EngineHost.RegisterPrefab(deco, () => Decoration(deco));
        EngineHost.RegisterPrefab("snow", () => Decoration("snow"));
        EngineHost.RegisterPrefab("SheepEmo", Emo);
    }

    /// <summary>
    /// A sheep carries an Animator, speed 1, no favourite foods, a hidden Mask child and a 1.6 by
    /// 1.2 collider. Its Draggable holds both sprites, so InitLayer lifts the body and the mask
    /// together. Because it is not stackable, it joins TouchBackground's non-stackable set on
    /// Start.
    /// </summary>
    static void Sheep(string model)
    {
        EngineHost.RegisterPrefab("Sheep/" + model, () =>
        {
            GameObject g = new GameObject("Sheep_" + model);
            g.layer = Make.SheepLayer;
            Sheep s = g.AddComponent<Sheep>();
            s.anim = g.AddComponent<Animator>();
            s.speed = 1;
            s.favefood = new int[0];
            s.mask = Make.Go(g, "Mask", 0, 0, false);
            s.draggable = g.AddComponent<Draggable>();
            s.draggable.sprites = new[] { Make.Art(g), Make.Art(s.mask) };
            Make.Box(g, 1.6f, 1.2f);
            return g;
        });
    }

    /// <summary>
    /// A nake prefab has a stackable Draggable and one sprite, but no collider and no layer set.
    /// </summary>
    static GameObject Nake(string model)
    {
        GameObject g = new GameObject("Sheep_" + model);
        Draggable d = g.AddComponent<Draggable>();
        d.stackable = true;
        d.sprites = new[] { Make.Art(g) };
        return g;
    }

    static GameObject Feed(string id)
    {
        GameObject g = new GameObject("Feed_" + id);
        g.layer = Make.FeedLayer;
        // The feed keeps the config key as its feedID.
        g.AddComponent<Feed>().feedID = id;
        Draggable d = g.AddComponent<Draggable>();
        d.stackable = true;
        d.sprites = new[] { Make.Art(g) };
        Make.Box(g, 1, 0.8f);
        return g;
    }

    static GameObject Item(string name)
    {
        GameObject g = new GameObject("Item_" + name);
        g.layer = Make.ItemLayer;
        // Items are not stackable, so their Draggable registers them with TouchBackground as
        // non-stackable, as a sheep's does.
        Draggable d = g.AddComponent<Draggable>();
        d.sprites = new[] { Make.Art(g) };
        Make.Box(g, 1.2f, 1.2f);
        return g;
    }

    static GameObject Decoration(string name)
    {
        GameObject g = new GameObject(name);
        // Each decoration starts at Farm.Ranch moved 3 to the left and 2 up.
        g.transform.position = Farm.Ranch + new Vector3(-3, 2, 0);
        Make.Art(g);
        return g;
    }

    static GameObject Emo()
    {
        GameObject g = new GameObject("SheepEmo");
        SheepEmo e = g.AddComponent<SheepEmo>();
        // Go takes world positions, and the root is at the origin here. So Bubble and Sleep sit at
        // 0.6,1.2, and the four mood sprites under Bubble land on the same spot, which is a local
        // offset of zero from Bubble. All six start hidden.
        e.bubbleSprite = Make.ArtChild(g, "Bubble", 0.6f, 1.2f, false).gameObject;
        e.sleepSprite = Make.ArtChild(g, "Sleep", 0.6f, 1.2f, false).gameObject;
        e.hungerSprite = Make.ArtChild(e.bubbleSprite, "Hunger", 0.6f, 1.2f, false).gameObject;
        e.happySprite = Make.ArtChild(e.bubbleSprite, "Happy", 0.6f, 1.2f, false).gameObject;
        e.sadSprite = Make.ArtChild(e.bubbleSprite, "Sad", 0.6f, 1.2f, false).gameObject;
        e.milkSprite = Make.ArtChild(e.bubbleSprite, "Milk", 0.6f, 1.2f, false).gameObject;
        return g;
    }
}
