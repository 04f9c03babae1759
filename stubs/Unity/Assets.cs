// Stand-in for Unity's assets: an asset bundle file is plain text, one asset a line,
// "name[: Component, Component...]". LoadAsset<T>(name) gives a blank placeholder of T with that
// name; a GameObject placeholder is a prefab carrying the listed components (project or stand-in
// types by name). Resources reads the same format from the listing file StandIn.Assets.ResourcesListing.
// "child/Component" puts the component on a child object of that name.
// What a line can't give (a field that refers to another asset, as a prefab's Inspector sets it)
// the host gives through StandIn.Assets.Finishers: by component type, run on each loaded prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public byte[] bytes { get { return new byte[0]; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleRequest : ResourceRequest { }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> entries = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> assetNames = new List<string>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static AssetBundle Parse(string name, string content)
        {
            AssetBundle bundle = new AssetBundle { name = name };
            foreach (string raw in content.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                string asset = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                string[] comps = colon < 0 ? new string[0] : line.Substring(colon + 1).Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
                bundle.entries[asset] = comps;
                bundle.assetNames.Add(asset.ToLowerInvariant());
                string shortName = Path.GetFileNameWithoutExtension(asset);
                if (!bundle.entries.ContainsKey(shortName)) bundle.entries[shortName] = comps;
            }
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string p = path.Replace('\\', '/');
            if (!File.Exists(p)) return null;
            return Parse(Path.GetFileName(p), File.ReadAllText(p, Encoding.UTF8));
        }

        public string[] GetAllAssetNames() { return assetNames.ToArray(); }

        public bool Contains(string name) { return entries.ContainsKey(name); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) loaded.Clear();
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)Load(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest { asset = Load(name, typeof(T)), isDone = true };
        }

        internal Object Load(string name, Type type)
        {
            if (name == null || !entries.TryGetValue(name, out string[] comps)) return null;
            string key = type.FullName + "|" + name;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                asset = StandIn.Assets.Placeholder(Path.GetFileNameWithoutExtension(name), type, comps);
                loaded[key] = asset;
            }
            return asset;
        }
    }

    public static class Resources
    {
        private static AssetBundle listing;
        private static string listingPath;

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            string file = StandIn.Assets.ResourcesListing;
            if (file != null && file != listingPath)
            {
                listingPath = file;
                listing = File.Exists(file) ? AssetBundle.Parse("Resources", File.ReadAllText(file)) : null;
            }
            return new ResourceRequest { asset = listing?.Load(path, typeof(T)), isDone = true };
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}

namespace StandIn
{
    using UnityEngine;

    public static class Assets
    {
        /// <summary>The listing file (bundle format) that Resources reads; set by the host.</summary>
        public static string ResourcesListing;

        /// <summary>Set by the host: fills a loaded prefab's component of that type, as its Inspector would.</summary>
        public static readonly Dictionary<Type, Action<Component>> Finishers = new Dictionary<Type, Action<Component>>();

        /// <summary>A blank asset of type with that name; a GameObject is a prefab with the named components.</summary>
        public static Object Placeholder(string name, Type type, string[] components)
        {
            if (type == typeof(GameObject))
            {
                // "child/Component" puts the component on a child of that name, as a model's mesh
                // under its root; a renderer comes with a blank material of the asset's name.
                GameObject prefab = Engine.NewPrefab(name, Types(components.Where(c => !c.Contains('/'))));
                foreach (var child in components.Where(c => c.Contains('/')).GroupBy(c => c.Substring(0, c.LastIndexOf('/'))))
                {
                    Engine.NewPrefab(child.Key, Types(child.Select(c => c.Substring(c.LastIndexOf('/') + 1)))).transform.SetParent(prefab.transform, false);
                }
                foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>(true)) r.sharedMaterial = new Material { name = name };
                foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
                {
                    if (Finishers.TryGetValue(c.GetType(), out Action<Component> finish)) finish(c);
                }
                return prefab;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        private static Type[] Types(IEnumerable<string> names) { return names.Select(ComponentType).Where(t => t != null).ToArray(); }

        public static Type ComponentType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetTypes().FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) return t;
            }
            Debug.LogError("Unknown component type " + name);
            return null;
        }
    }
}
