// Part of the Unity engine stand-in: asset types (plain placeholders, no rendering), Resources, AssetBundle, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text, as in Unity.
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public enum FilterMode { Point, Bilinear }
    public enum TextureFormat { DXT1 = 10 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, RFloat = 14, RHalf = 15 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        /// <summary>
        /// Always a zero pointer in this stub, unlike Unity, which returns the handle of the
        /// texture on the graphics device.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipChain arguments are ignored in this stub, unlike Unity, which uses
        /// them to lay out the texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        // Reads the size from a PNG or JPEG header; no pixels are decoded.
        internal static bool ImageSize(byte[] d, Texture tex)
        {
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                tex.width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                tex.height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                for (int i = 2; i + 8 < d.Length;)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { tex.height = d[i + 5] << 8 | d[i + 6]; tex.width = d[i + 7] << 8 | d[i + 8]; return true; }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
    public struct RenderBuffer { }
    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format arguments are ignored in this stub; only the size is kept.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
        public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }
        /// <summary>
        /// Always reports success and creates nothing on a graphics device, unlike Unity, which
        /// allocates the render target here.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        public Texture2D texture { get { return m_Texture; } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }
        public Shader shader { get; set; }
        T Get<T>(string key, T fallback) { object v; return m_Props.TryGetValue(key, out v) ? (T)v : fallback; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_Offset", Vector2.zero); } set { m_Props["_MainTex_ST_Offset"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_Scale", Vector2.one); } set { m_Props["_MainTex_ST_Scale"] = value; } }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetFloat(string name, float value) { m_Props[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which recomputes the mesh bounds from its
        /// vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }


    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    // Resources: the game's Resources folder (UNITY_RESOURCES_PATH) read as plain files.
    public static class Resources
    {
        internal static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        internal const string ViewExtension = ".view.json";
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static string s_Root;

        internal static string Root
        {
            get
            {
                if (s_Root != null) return s_Root;
                var env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                if (!string.IsNullOrEmpty(env)) return s_Root = Path.GetFullPath(env);
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        var candidate = Path.Combine(dir.FullName, "src", "Resources");
                        if (Directory.Exists(candidate)) return s_Root = candidate;
                    }
                return s_Root = Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
            }
        }
        internal static void Forget() { s_Cache.Clear(); s_Root = null; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
            var asset = AssetFiles.Load(Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar)), type, path, true);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            Runtime.NextFrame(() => { req.m_Asset = Load(path, type); req.Finish(); });
            return req;
        }
        /// <summary>
        /// Frees nothing in this stub: the asset stays in the Resources cache, unlike Unity, which
        /// unloads it from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Runtime.NextFrame(op.Finish);
            return op;
        }
    }

    // Turns a plain file into the asset a caller asks for: text → TextAsset, view → GameObject (a prefab),
    // art → a blank placeholder of the requested type.
    internal static class AssetFiles
    {
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };

        internal static string StripExtension(string file)
        {
            if (file.EndsWith(Resources.ViewExtension, StringComparison.OrdinalIgnoreCase)) return file.Substring(0, file.Length - Resources.ViewExtension.Length);
            return Path.GetFileNameWithoutExtension(file);
        }

        static string FindFile(string basePath, params string[] extensions)
        {
            foreach (var ext in extensions) if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }

        // basePath: a path without extension. placeholderWhenMissing: art is a placeholder even with no file.
        internal static Object Load(string basePath, Type type, string assetPath, bool placeholderWhenMissing)
        {
            var name = assetPath.Split('/').Last();
            bool wantsView = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsView)
            {
                var view = FindFile(basePath, Resources.ViewExtension);
                if (view != null)
                {
                    var go = Views.LoadView(view, name);
                    if (go == null || type == typeof(Object) || type == typeof(GameObject)) return go;
                    return go.GetComponent(type);
                }
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                var text = FindFile(basePath, Resources.TextExtensions);
                if (text != null) return new TextAsset(name, File.ReadAllBytes(text));
                return null;
            }
            if (wantsView) return null;
            var image = FindFile(basePath, ImageExtensions);
            if (image == null && !placeholderWhenMissing) return null;
            return Placeholder(type, name, image);
        }

        internal static Object Placeholder(Type type, string name, string file)
        {
            if (type == typeof(Texture) || type == typeof(Texture2D)) type = typeof(Texture2D);
            Object asset;
            if (type == typeof(Texture2D)) asset = new Texture2D(4, 4);
            else if (type == typeof(Sprite))
            {
                var tex = (Texture2D)Placeholder(typeof(Texture2D), name, file);
                asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material)) asset = new Material((Shader)null);
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
            else if (type.IsAbstract) return null;
            else asset = (Object)Activator.CreateInstance(type, true);
            if (file != null && asset is Texture) Texture2D.ImageSize(File.ReadAllBytes(file), (Texture)asset);
            asset.name = name;
            return asset;
        }

        internal static Type TypeFor(string file)
        {
            var lower = file.ToLowerInvariant();
            if (lower.EndsWith(Resources.ViewExtension)) return typeof(GameObject);
            if (Resources.TextExtensions.Any(lower.EndsWith)) return typeof(TextAsset);
            return typeof(Texture2D);
        }
    }

    public struct Hash128
    {
        readonly string m_Hex;
        Hash128(string hex) { m_Hex = hex; }
        public static Hash128 Parse(string hashString) { return new Hash128((hashString ?? "").Trim().ToLowerInvariant()); }
        public override string ToString() { return m_Hex ?? "00000000000000000000000000000000"; }
        public override bool Equals(object o) { return o is Hash128 && ((Hash128)o).ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }

    // A manifest: a JSON object {"bundle name": "hash", ...} (see FORMATS.md).
    public class AssetBundleManifest : Object
    {
        internal Dictionary<string, string> m_Bundles = new Dictionary<string, string>();
        public string[] GetAllAssetBundles() { return m_Bundles.Keys.ToArray(); }
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            string h;
            return m_Bundles.TryGetValue(assetBundleName, out h) ? Hash128.Parse(h) : new Hash128();
        }
    }

    // An asset bundle is a folder, a zip file or a single file of plain files (see FORMATS.md).
    public class AssetBundle : Object
    {
        string m_Root;            // folder holding the bundle's files
        string[] m_Files;         // paths relative to m_Root, '/'-separated
        AssetBundleManifest m_Manifest;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        internal static AssetBundle Open(string path)
        {
            if (Directory.Exists(path)) return new AssetBundle { name = Path.GetFileName(path.TrimEnd('/')), m_Root = path, m_Files = List(path) };
            if (!File.Exists(path)) { Debug.LogError("AssetBundle not found: " + path); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            var head = new byte[2];
            using (var f = File.OpenRead(path)) if (f.Read(head, 0, 2) < 2) head[0] = 0;
            if (path.EndsWith(".manifest", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".manifest.json", StringComparison.OrdinalIgnoreCase))
            {
                bundle.m_Manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
                foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties()) bundle.m_Manifest.m_Bundles[p.Name] = (string)p.Value;
                bundle.m_Files = new string[0];
            }
            else if (head[0] == 'P' && head[1] == 'K')
            {
                var dir = Path.Combine(Application.temporaryCachePath, "bundles", "unzipped", Guid.NewGuid().ToString("N"));
                ZipFile.ExtractToDirectory(path, dir);
                bundle.m_Root = dir; bundle.m_Files = List(dir);
            }
            else { bundle.m_Root = Path.GetDirectoryName(path); bundle.m_Files = new[] { Path.GetFileName(path) }; }
            return bundle;
        }
        static string[] List(string dir)
        {
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        string Match(string assetName)
        {
            var n = assetName.ToLowerInvariant();
            return m_Files.FirstOrDefault(f => f.ToLowerInvariant() == n)
                ?? m_Files.FirstOrDefault(f => Path.GetFileName(f).ToLowerInvariant() == n)
                ?? m_Files.FirstOrDefault(f => AssetFiles.StripExtension(Path.GetFileName(f)).ToLowerInvariant() == n)
                ?? m_Files.FirstOrDefault(f => AssetFiles.StripExtension(f).ToLowerInvariant() == n);
        }

        Object LoadFile(string file, Type type)
        {
            var key = file + ":" + type.FullName;
            Object o;
            if (m_Loaded.TryGetValue(key, out o) && o != null) return o;
            var full = Path.Combine(m_Root, file);
            var baseName = AssetFiles.StripExtension(Path.GetFileName(file));
            var fileType = AssetFiles.TypeFor(file);
            if (fileType == typeof(TextAsset)) o = type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(baseName, File.ReadAllBytes(full)) : null;
            else if (fileType == typeof(GameObject)) { var go = Views.LoadView(full, baseName); o = type.IsAssignableFrom(typeof(GameObject)) ? (Object)go : go == null ? null : go.GetComponent(type); }
            else o = AssetFiles.Placeholder(type == typeof(Object) ? fileType : type, baseName, full);
            return m_Loaded[key] = o;
        }

        public Object mainAsset { get { return m_Manifest ?? (m_Files.Length == 0 ? null : LoadFile(m_Files[0], typeof(Object))); } }
        public string[] GetAllAssetNames() { return m_Files.Select(f => f.ToLowerInvariant()).ToArray(); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (m_Manifest != null && name == "AssetBundleManifest") return m_Manifest;
            var file = Match(name);
            return file == null ? null : LoadFile(file, type);
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in m_Loaded.Values) if (o != null) o.m_Destroyed = true;
            m_Loaded.Clear();
            m_Destroyed = true;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            Runtime.NextFrame(() => { req.m_Bundle = Open(path); req.Finish(); });
            return req;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    // JsonUtility: public and [SerializeField] fields, through Newtonsoft.Json.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new Serialization.FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
