// Stand-in for Unity's UnityEngine.Resources: text assets and prefab files from EngineHost.ResourcesRoot; art comes back as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + "|" + path;
            if (s_cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object result = Find(path, type);
            if (result != null) s_cache[key] = result;
            return result;
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(EngineHost.ResourcesRoot, path);
            bool wantsObject = type == typeof(Object);
            if (wantsObject || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = PrefabLoader.Load(path, file + ".prefab");
                if (prefab != null) return type == typeof(GameObject) || wantsObject ? prefab : prefab.GetComponent(type);
            }
            if (wantsObject || type == typeof(TextAsset))
                foreach (string ext in s_textExtensions)
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
            if (type.Assembly == typeof(Object).Assembly && !type.IsAbstract && type != typeof(GameObject) && type != typeof(TextAsset) && !wantsObject)
                return Placeholder(path, type);
            return null;
        }

        static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, false);
                return go.AddComponent(type);
            }
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static void ClearCache()
        {
            s_cache.Clear();
            PrefabLoader.ClearCache();
        }
    }
}
