// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): Resources.Load of text files and host-registered prefabs, TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, file + ".*"))
                    if (Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta"))
                        return new TextAsset { objName = file, text = File.ReadAllText(f) };
            return EngineHost.LoadPrefab(path);
        }
    }
}
