// Part of the Unity engine stand-in: WWW (http(s) through HttpClient, file:// from disk) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        readonly Task m_Task;
        bool m_Done;
        string m_Error;
        byte[] m_Bytes = new byte[0];
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        string m_LocalPath;       // file:// target, or the cached download of a bundle
        string m_BundleCacheKey;  // set by LoadFromCacheOrDownload
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers, string bundleCacheKey)
        {
            this.url = url;
            m_BundleCacheKey = bundleCacheKey;
            m_Task = Task.Run(() => Fetch(url, postData, headers));
            // The answer is taken in at the start of the next frame, so runs do not depend on timing.
            Runtime.NextFrame(Complete);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, version.ToString()); }
        /// <summary>
        /// This and the Hash128 form below ignore crc. Unity compares a non-zero crc with the
        /// contents and gives an error on a mismatch.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return LoadFromCacheOrDownload(url, version); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, null, null, hash.ToString()); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return LoadFromCacheOrDownload(url, hash); }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Only 0 or 1; Unity reports partial progress while the download runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public override bool keepWaiting { get { return !m_Done; } }
        public string error { get { return m_Error; } }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return TextAssetText(m_Bytes); } }
        public Dictionary<string, string> responseHeaders { get { return m_Headers; } }
        public void LoadImageIntoTexture(Texture2D tex) { Texture2D.ImageSize(m_Bytes, tex); }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle != null || !m_Done || m_Error != null) return m_Bundle;
                if (m_LocalPath == null)
                {
                    m_LocalPath = Path.Combine(Application.temporaryCachePath, "bundles", "download-" + Guid.NewGuid().ToString("N"), FileName(url));
                    Directory.CreateDirectory(Path.GetDirectoryName(m_LocalPath));
                    File.WriteAllBytes(m_LocalPath, m_Bytes);
                }
                return m_Bundle = AssetBundle.Open(m_LocalPath);
            }
        }
        /// <summary>
        /// Empty, so a running request is not aborted, unlike Unity's Dispose.
        /// </summary>
        public void Dispose() { }

        static string TextAssetText(byte[] b) { return new TextAsset("", b).text; }
        // A download keeps the URL's file name, which names the asset of a one-file bundle.
        static string FileName(string u)
        {
            Uri uri;
            var name = Uri.TryCreate(u, UriKind.Absolute, out uri) ? Path.GetFileName(uri.AbsolutePath) : "";
            return string.IsNullOrEmpty(name) ? "bundle" : name;
        }

        void Complete()
        {
            try { m_Task.Wait(); }
            catch (AggregateException e) { m_Error = e.InnerException.Message; }
            m_Done = true;
        }

        void Fetch(string rawUrl, byte[] postData, Dictionary<string, string> headers)
        {
            var target = StandIn.HostMap.Rewrite(rawUrl);
            Uri uri;
            if (Uri.TryCreate(target, UriKind.Absolute, out uri) && uri.IsFile)
            {
                var path = uri.LocalPath;
                if (Directory.Exists(path)) { m_LocalPath = path; return; }
                if (!File.Exists(path)) { m_Error = "Couldn't open file " + path; return; }
                m_LocalPath = path;
                m_Bytes = File.ReadAllBytes(path);
                return;
            }
            string cached = null;
            if (m_BundleCacheKey != null)
            {
                string key;
                using (var sha = SHA1.Create()) key = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(target + "#" + m_BundleCacheKey))).Replace("-", "");
                var dir = Path.Combine(Application.temporaryCachePath, "bundles", key);
                Directory.CreateDirectory(dir);
                cached = Path.Combine(dir, FileName(target));
                if (File.Exists(cached)) { m_LocalPath = cached; m_Bytes = File.ReadAllBytes(cached); return; }
            }
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            if (postData != null && !req.Content.Headers.Contains("Content-Type"))
                req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            using (var resp = s_Http.SendAsync(req).GetAwaiter().GetResult())
            {
                m_Bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                m_Headers["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) m_Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                else if (cached != null) { File.WriteAllBytes(cached, m_Bytes); m_LocalPath = cached; }
            }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();
        readonly string m_Boundary = "StandInBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", m_Files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + m_Boundary + "\"" }
                };
            }
        }

        // The body, encoded as Unity encodes it: url-encoded without files, multipart with them.
        public byte[] data
        {
            get
            {
                if (m_Files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
                var ms = new MemoryStream();
                Action<string> write = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                foreach (var f in m_Fields)
                    write("--" + m_Boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in m_Files)
                {
                    write("--" + m_Boundary + "\r\nContent-Type: " + f.Item4 + "\r\nContent-disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\n\r\n");
                    ms.Write(f.Item2, 0, f.Item2.Length);
                    write("\r\n");
                }
                write("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
