// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): WWW and WWWForm
// over HttpClient, with real asynchronous requests.
// HostMap (the stand-in's own setting, like a hosts file) maps a host name to an address on this
// machine ("127.0.0.1:5123"); a request to a mapped host goes there over plain http with the same
// path and query. A host that is not mapped is refused: the WWW completes at once with the error
// "Cannot resolve destination host" and nothing is sent.
// WWW.LoadFromCacheOrDownload keeps the downloaded bytes in Caching's folder, by url and hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class HostMap
    {
        static readonly Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void Set(string host, string address) { lock (hosts) hosts[host] = address; }

        // The url sent for a game url, or null when its host is not mapped.
        internal static string Resolve(string url)
        {
            int s = url.IndexOf("://", StringComparison.Ordinal);
            if (s < 0) return null;
            int start = s + 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            if (end < 0) end = url.Length;
            var authority = url.Substring(start, end - start);
            int at = authority.LastIndexOf('@');
            if (at >= 0) authority = authority.Substring(at + 1);
            int colon = authority.IndexOf(':');
            var host = colon >= 0 ? authority.Substring(0, colon) : authority;
            string address;
            lock (hosts) if (!hosts.TryGetValue(host, out address)) return null;
            return "http://" + address + url.Substring(end);
        }
    }

    public partial class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        static int inFlight;
        internal static int InFlight => Volatile.Read(ref inFlight);

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        AssetBundle bundle;

        public string url { get; }
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && error == null) bundle = AssetBundle.FromBytes(bytes, url);
                return bundle;
            }
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            this.url = url;
            if (cacheFile != null && File.Exists(cacheFile))
            {
                bytes = File.ReadAllBytes(cacheFile);
                done = true;
                return;
            }
            var target = HostMap.Resolve(url);
            if (target == null)
            {
                error = "Cannot resolve destination host";
                done = true;
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
                    {
                        request.Content.Headers.Remove("Content-Type");
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            Interlocked.Increment(ref inFlight);
            Task.Run(() => Send(request, cacheFile));
        }

        async Task Send(HttpRequestMessage request, string cacheFile)
        {
            try
            {
                // The shared HttpClient keeps its default timeout of 100 seconds. A request that
                // takes longer is cancelled and ends with the error "Aborted", because the timeout
                // surfaces as an OperationCanceledException. Unity's WWW has no timeout of its
                // own.
                using (var response = await client.SendAsync(request, cancel.Token))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        File.WriteAllBytes(cacheFile, bytes);
                    }
                }
            }
            catch (OperationCanceledException) { error = "Aborted"; }
            catch (Exception e) { error = "Cannot connect to destination host (" + e.Message + ")"; }
            finally
            {
                Interlocked.Decrement(ref inFlight);
                done = true;
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => new WWW(url, null, null, CachePath(url, hash.ToString()));

        internal static string CachePath(string url, string version)
        {
            var key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
            return Path.Combine(Caching.Folder, key + "_" + version);
        }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
        }
    }

    public sealed partial class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}
