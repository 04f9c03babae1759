// Stand-in for UnityEngine.Networking: UnityWebRequest runs real HTTP through HttpClient on a
// background task; UnityWebRequestAssetBundle keeps downloaded bundles in a cache by name and
// Hash128 (Caching), under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// SendWebRequest starts Run on a thread-pool task and returns at once, and callers poll
    /// isDone, which Finish sets last, after data, error and result. A bundle request first asks
    /// Caching for bytes under its name and hash and skips the network on a hit. On a status below
    /// 400 the download is written to that cache. A successful result is parsed with
    /// AssetBundle.Parse.
    /// </summary>
    public class DownloadHandler
    {
        internal byte[] bytes;

        public byte[] data { get { return bytes; } }

        public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal AssetBundle bundle;

        public static AssetBundle GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAssetBundle)?.bundle; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }

        public override bool isDone { get { return request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// A fixed 30-second timeout applies to every request here, while Unity's UnityWebRequest
        /// waits without limit unless its timeout property is set.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string url;
        private readonly byte[] body;
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private volatile bool done;
        private volatile float progress;
        internal Func<byte[], byte[]> cachedBytes;
        internal Action<byte[]> onDownloaded;

        public string method { get; set; }

        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public bool isDone { get { return done; } }

        public float downloadProgress { get { return progress; } }

        internal UnityWebRequest(string url, string method, byte[] body)
        {
            this.url = url;
            this.method = method;
            this.body = body;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }

        public static UnityWebRequest Put(string uri, string bodyData) { return new UnityWebRequest(uri, "PUT", Encoding.UTF8.GetBytes(bodyData)); }

        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE", null); }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public string GetResponseHeader(string name) { return responseHeaders.TryGetValue(name, out string v) ? v : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Run()
        {
            try
            {
                byte[] fromCache = cachedBytes?.Invoke(null);
                if (fromCache != null)
                {
                    Finish(fromCache, Result.Success, null);
                    return;
                }
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null) message.Content = new ByteArrayContent(body);
                    foreach (var h in requestHeaders)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (message.Content != null) message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead))
                    {
                        foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key] = string.Join(",", h.Value);
                        long? total = response.Content.Headers.ContentLength;
                        MemoryStream buffer = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        {
                            byte[] chunk = new byte[8192];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
                            {
                                buffer.Write(chunk, 0, read);
                                if (total > 0) progress = Math.Min(1f, (float)buffer.Length / total.Value);
                            }
                        }
                        int code = (int)response.StatusCode;
                        bool ok = code < 400;
                        if (ok) onDownloaded?.Invoke(buffer.ToArray());
                        Finish(buffer.ToArray(), ok ? Result.Success : Result.ProtocolError, ok ? null : "HTTP/1.1 " + code + " " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception e)
            {
                Finish(null, Result.ConnectionError, "Cannot connect to destination host (" + e.Message + ")");
            }
        }

        private void Finish(byte[] data, Result r, string err)
        {
            downloadHandler.bytes = data;
            if (downloadHandler is DownloadHandlerAssetBundle bundleHandler && r == Result.Success)
            {
                bundleHandler.bundle = AssetBundle.Parse(Path.GetFileName(new Uri(url).AbsolutePath), Encoding.UTF8.GetString(data));
            }
            error = err;
            result = r;
            progress = 1f;
            done = true;
        }

        /// <summary>
        /// Does nothing, while Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>
        /// crc is ignored here, while Unity checks a nonzero CRC against the downloaded bundle.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            string name = Path.GetFileName(new Uri(uri).AbsolutePath);
            UnityWebRequest request = new UnityWebRequest(uri, "GET", null) { downloadHandler = new DownloadHandlerAssetBundle() };
            request.cachedBytes = _ => Caching.Read(name, hash);
            request.onDownloaded = bytes => Caching.Write(name, hash, bytes);
            return request;
        }
    }
}

namespace UnityEngine
{
    public struct Hash128
    {
        private readonly string hex;

        private Hash128(string hex) { this.hex = hex; }

        public static Hash128 Parse(string hashString)
        {
            string h = (hashString ?? "").ToLowerInvariant();
            h = new string(h.Where(Uri.IsHexDigit).ToArray());
            return new Hash128(h.Length >= 32 ? h.Substring(0, 32) : h.PadLeft(32, '0'));
        }

        public override string ToString() { return hex ?? new string('0', 32); }
    }

    public static class Caching
    {
        private static string Folder(string name) { return Path.Combine(Application.persistentDataPath, "UnityCache", name); }

        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            string folder = Folder(assetBundleName);
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder)) outCachedVersions.Add(Hash128.Parse(Path.GetFileName(file)));
        }

        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
        {
            string folder = Folder(assetBundleName);
            if (!Directory.Exists(folder)) return true;
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileName(file) != hash.ToString()) File.Delete(file);
            }
            return true;
        }

        internal static byte[] Read(string name, Hash128 hash)
        {
            string file = Path.Combine(Folder(name), hash.ToString());
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        internal static void Write(string name, Hash128 hash, byte[] bytes)
        {
            Directory.CreateDirectory(Folder(name));
            File.WriteAllBytes(Path.Combine(Folder(name), hash.ToString()), bytes);
        }
    }
}
