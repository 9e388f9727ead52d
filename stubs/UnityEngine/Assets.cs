// Stand-in for the Unity engine's assets: Resources (files beside the game's assembly), prefabs
// (JSON, see DESIGN.md), textures (PNG/JPG through StbImageSharp), sprites and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode;
    }

    public class Texture2D : Texture
    {
        internal byte[] pixels = new byte[0];
        internal Texture2D() { }
        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format and mip chain are ignored: pixels are always four bytes each, red, green,
        /// blue and alpha, unlike Unity, which keeps the requested format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        void Resize(int w, int h) { this.width = w; this.height = h; pixels = new byte[w * h * 4]; }

        /// <summary>Decodes a PNG or JPG; the texture takes the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = img.Width; height = img.Height; pixels = img.Data;
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Reads the screen, which the stand-in never draws on: blank pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { Resize((int)source.width, (int)source.height); }
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        internal static Texture2D Decode(byte[] data)
        {
            Texture2D t = new Texture2D();
            return t.LoadImage(data) ? t : null;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect, pivot and pixels per unit are dropped, so the sprite always covers its whole
        /// texture; Unity keeps them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, name = texture?.name ?? "" };
        }
    }

    public struct WebCamDevice { public string name; }

    /// <summary>One camera device; playing it only flips the flag.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera 0" } }; } }
        public bool isPlaying { get; private set; }
        internal WebCamTexture() { }
        public WebCamTexture(string deviceName, int width, int height, int fps) { this.width = width; this.height = height; }
        public void Play() { isPlaying = true; Console.WriteLine("Camera playing"); }
        public void Stop() { isPlaying = false; }
    }

    public class Shader : Object { }
    public class Material : Object { public Texture mainTexture; public Shader shader; }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        internal static void Clear() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            Object asset = file == null ? null : LoadFile(file, type);
            cache[key] = asset;
            return asset;
        }

        static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".json": case ".txt": return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".png": case ".jpg":
                    Texture2D tex = Texture2D.Decode(File.ReadAllBytes(file));
                    if (tex == null) return null;
                    tex.name = name;
                    return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                case ".prefab": return LoadPrefab(File.ReadAllText(file));
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Unloads nothing and leaves the Load cache intact; Unity frees the assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        /// <summary>Builds a prefab asset (kept out of the scene) from the JSON prefab format.</summary>
        public static GameObject LoadPrefab(string json)
        {
            bool was = Engine.creatingAsset;
            Engine.creatingAsset = true;
            try
            {
                List<Component> added = new List<Component>();
                GameObject go = Build(JObject.Parse(json), null, added);
                foreach (Component c in added) Engine.FillBlanks(c);
                return go;
            }
            finally { Engine.creatingAsset = was; }
        }

        static GameObject Build(JObject node, Transform parent, List<Component> added)
        {
            GameObject go = new GameObject((string)node["name"] ?? "GameObject");
            go.active = (bool?)node["active"] ?? true;
            go.transform.SetParent(parent, false);
            foreach (JObject c in (node["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Type t = ComponentType((string)c["type"]);
                if (t == null) { Debug.LogWarning("Prefab component type not found: " + c["type"]); continue; }
                Component comp = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.GetComponent(t) ?? AddRaw(go, t);
                JObject props = (JObject)c.DeepClone();
                props.Remove("type");
                if (props.Count > 0) JsonUtility.FromJsonOverwrite(props.ToString(), comp);
                added.Add(comp);
            }
            foreach (JObject child in (node["children"] as JArray ?? new JArray()).Cast<JObject>()) Build(child, go.transform, added);
            return go;
        }

        static Component AddRaw(GameObject go, Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            go.Attach(c);
            return c;
        }

        internal static Type ComponentType(string name)
        {
            if (componentTypes.TryGetValue(name, out Type t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return componentTypes[name] = t;
        }
    }

    public class AssetBundle : Object
    {
        GameObject root;
        /// <summary>
        /// Reads the file as a JSON prefab rather than Unity's bundle format, and fills the request
        /// before returning.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            try
            {
                if (File.Exists(path)) request.assetBundle = new AssetBundle { root = Resources.LoadPrefab(File.ReadAllText(path)), name = Path.GetFileName(path) };
            }
            catch (Exception e) { Debug.LogError("Failed to read asset bundle " + path + ": " + e.Message); }
            return request;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (root == null) return null;
            if (root.name == name) return root as T;
            Transform found = root.transform.Find(name);
            return found == null ? null : found.gameObject as T;
        }

        /// <summary>
        /// Only drops this bundle's root, whatever the argument; with true, Unity also destroys the
        /// objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { root = null; }
    }

    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
}
