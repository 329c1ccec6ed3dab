// Stand-in for UnityEngine.Resources (Unity engine): text assets are files under EngineHost.ResourcesRoot; prefabs
// are placeholders (see Prefabs and Resources/prefabs.txt); art and sound are blank.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_arrTextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string extension in s_arrTextExtensions)
                {
                    string file = Path.Combine(EngineHost.ResourcesRoot, path + extension);
                    if (File.Exists(file))
                    {
                        return Cached(path + "|text", () => new TextAsset(name, File.ReadAllBytes(file)));
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = (GameObject)Cached(path + "|prefab", () => Prefabs.Build(path));
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            // Any other type gets a blank object even when nothing exists at the path, where Unity
            // returns null for a missing asset.
            return Cached(path + "|" + type.Name, () => Blank(type, name));
        }

        private static Object Cached(string key, Func<Object> load)
        {
            if (!EngineHost.s_dictAssets.TryGetValue(key, out Object asset) || asset == null)
            {
                asset = load();
                EngineHost.s_dictAssets[key] = asset;
            }
            return asset;
        }

        private static Object Blank(Type type, string name)
        {
            // A texture comes back 1x1 and blank instead of with the stored image's size and
            // pixels, as Unity gives.
            Object blank = type.IsAssignableFrom(typeof(Texture2D)) ? new Texture2D(1, 1)
                : type.GetConstructor(Type.EmptyTypes) is null ? null : (Object)Activator.CreateInstance(type);
            if (blank != null)
            {
                blank.name = name;
            }
            return blank;
        }

        // Memory is the .NET collector's here: unloading frees nothing more.
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static void UnloadUnusedAssets()
        {
        }
    }
}
