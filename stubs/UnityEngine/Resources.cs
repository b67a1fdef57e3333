// Stand-in for the Unity engine: Resources.Load. A path is a prefab template the host registered
// (EngineHost.RegisterPrefab), else a file Resources/<path>.<any extension> under the program's folder,
// loaded as a TextAsset; otherwise null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Resources
    {
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

        public static Object Load(string path)
        {
            GameObject prefab = EngineHost.Prefab(path);
            if (prefab != null) return prefab;
            TextAsset text;
            if (texts.TryGetValue(path, out text)) return text;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir)) return null;
            foreach (string candidate in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
            {
                if (candidate.EndsWith(".meta")) continue;
                text = new TextAsset(File.ReadAllText(candidate));
                text.name = Path.GetFileName(file);
                texts[path] = text;
                return text;
            }
            return null;
        }

        internal static void Clear() { texts.Clear(); }
    }

    public class TextAsset : Object
    {
        readonly string content;

        internal TextAsset(string content) { this.content = content; }

        public string text { get { return content; } }
    }
}
