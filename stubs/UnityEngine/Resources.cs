/*
 * Stand-in for UnityEngine.Resources. A file under Engine.ResourcesPath whose name without
 * extension matches the path is a TextAsset; anything else asked for is a blank placeholder asset
 * named after the path (a placeholder GameObject for prefabs, else an instance of the asked type).
 * The same path and type give the same object each time, as in Unity.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string file = FindFile(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return Cached("TextAsset|" + file, () => ReadText(file));
            if (type == typeof(TextAsset))
                return null;
            if (type == typeof(Object))
                type = GuessType(path);
            string name = path.Substring(path.LastIndexOfAny(new[] { '/', ':' }) + 1);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // One prefab per path; a component request gets (adds) that component on it.
                GameObject prefab = (GameObject)Cached("GameObject|" + path, () => Placeholders.MakeAsset(typeof(GameObject), name));
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            return Cached(type.FullName + "|" + path, () => Placeholders.MakeAsset(type, name));
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            return (T)Load("builtin:" + path, typeof(T));
        }

        static Object Cached(string key, Func<Object> make)
        {
            Object found;
            if (cache.TryGetValue(key, out found) && found)
                return found;
            found = make();
            if ((object)found != null)
                cache[key] = found;
            return found;
        }

        static TextAsset ReadText(string file)
        {
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        /// <summary>Untyped Load of a missing file: the asset kind its folder holds (fonts, sounds, pictures), else a prefab.</summary>
        static Type GuessType(string path)
        {
            string first = path.Split('/')[0].ToLowerInvariant();
            string typeName = null;
            if (first == "fonts")
                typeName = "UnityEngine.Font";
            else if (first == "sounds" || first == "audio" || first == "music")
                typeName = "UnityEngine.AudioClip";
            else if (first == "art" || first == "sprites" || first == "textures")
                typeName = "UnityEngine.Sprite";
            Type t = typeName != null ? typeof(Object).Assembly.GetType(typeName) : null;
            return t ?? typeof(GameObject);
        }

        /// <summary>The file under the resources folder for "dir/name" (any extension; exact case first).</summary>
        static string FindFile(string path)
        {
            string root = Engine.ResourcesPath;
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root) || path.StartsWith("builtin:"))
                return null;
            string dir = root;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Sub(dir, parts[i], true);
                if (dir == null)
                    return null;
            }
            return Sub(dir, parts[parts.Length - 1], false);
        }

        static string Sub(string dir, string name, bool directory)
        {
            string best = null;
            string[] entries = directory ? Directory.GetDirectories(dir) : Directory.GetFiles(dir);
            Array.Sort(entries, StringComparer.Ordinal);
            foreach (string e in entries)
            {
                if (!directory && e.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    continue;
                string n = directory ? Path.GetFileName(e) : Path.GetFileNameWithoutExtension(e);
                if (n == name)
                    return e;
                if (best == null && string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                    best = e;
            }
            return best;
        }
    }
}
