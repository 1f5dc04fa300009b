// Stand-in for the Unity engine (UnityEngine): WWW, fetching a URL: file:// and jar:file:// from disk (at once),
// http:// through HttpClient on a background task (so the http_proxy setting points a named host at a local server);
// a request still running when a later frame asks for it is waited for, so results come on a fixed frame.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient client;
        static string clientProxy;
        static readonly object gate = new object();

        readonly string url;
        readonly int? version;
        volatile bool done;
        byte[] data;
        string failure;
        long received, length;
        AssetBundle bundle;
        Task pending;
        int startFrame;

        public WWW(string url) : this(url, null) { }

        WWW(string url, int? version)
        {
            this.url = url;
            this.version = version;
            string file = url.StartsWith("jar:") ? url.Substring(4) : url;
            if (file.StartsWith("file://"))
            {
                try
                {
                    string path = Uri.UnescapeDataString(file.Substring(7).Split('?')[0]);
                    data = File.ReadAllBytes(PlayerLoop.MapPath(path));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    failure = e.Message;
                }
                Finish();
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                HttpClient http = Client();
                startFrame = Time.frameCount;
                pending = Task.Run(() => Download(http));
            }
            else
            {
                failure = "<url> malformed";
                Finish();
            }
        }

        /// <summary>
        /// This stub fetches the URL again on every call and records the version through
        /// Caching.Remember only on success. Unity would load a bundle already cached at that
        /// version without downloading it.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, version);

        // one shared client; made again when the proxy setting (http_proxy) changes, which the system default
        // proxy reads only once per process
        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            lock (gate)
            {
                if (client == null || proxy != clientProxy)
                {
                    var handler = new HttpClientHandler();
                    if (!string.IsNullOrEmpty(proxy))
                        handler.Proxy = new WebProxy(proxy);
                    client = new HttpClient(handler);
                    clientProxy = proxy;
                }
                return client;
            }
        }

        async Task Download(HttpClient http)
        {
            try
            {
                using HttpResponseMessage response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                length = response.Content.Headers.ContentLength ?? 0;
                using Stream stream = await response.Content.ReadAsStreamAsync();
                var buffer = new MemoryStream();
                var chunk = new byte[81920];
                for (int n; (n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0; received += n)
                    buffer.Write(chunk, 0, n);
                data = buffer.ToArray();
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            Finish();
        }

        void Finish()
        {
            if (version != null && failure == null)
                Caching.Remember(url, version.Value);
            done = true;
        }

        bool Done()
        {
            if (!done && pending != null && Time.frameCount > startFrame)
                pending.Wait();
            return done;
        }

        public override bool keepWaiting => !Done();

        public bool isDone => Done();

        public float progress => Done() ? 1f : length > 0 ? (float)received / length : 0f;

        public string error => done ? failure : null;

        public byte[] bytes => done && data != null ? data : new byte[0];

        public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && data != null)
                    bundle = AssetBundle.FromBytes(data, Path.GetFileName(url.Split('?')[0]));
                return bundle;
            }
        }

        public void Dispose() { }
    }
}
