// Stand-in for Unity's UnityEngine.WWW: a real HTTP request (HttpClient) or local file read (file://) run on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        static readonly byte[] empty = new byte[0];

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile float downloaded;
        byte[] data = empty;
        string failure;
        Dictionary<string, string> headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            CancellationToken token = cancel.Token;
            Task.Run(() => Run(url, postData, headers, token));
        }

        public bool isDone => done;
        public float progress => done ? 1f : downloaded;
        public override bool keepWaiting => !done;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data : empty;
        public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose() => cancel.Cancel();

        async Task Run(string address, byte[] postData, Dictionary<string, string> requestHeaders, CancellationToken token)
        {
            try
            {
                string path = LocalPath(address);
                if (path != null)
                {
                    if (File.Exists(path)) data = await File.ReadAllBytesAsync(path, token).ConfigureAwait(false);
                    else failure = "Couldn't open file " + path;
                }
                else
                {
                    await Fetch(address, postData, requestHeaders, token).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Aborted" : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        static string LocalPath(string address)
        {
            // A jar:file URL is turned into a plain disk path by dropping the prefix and replacing
            // "!/" with "/". On Android, Unity reads such URLs from inside the package archive.
            if (address.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
                return address.Substring("jar:file://".Length).Replace("!/", "/");
            if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return address.Substring("file://".Length);
            return null;
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> requestHeaders, CancellationToken token)
        {
            using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address))
            {
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (requestHeaders != null)
                {
                    foreach (var pair in requestHeaders)
                    {
                        if (request.Headers.TryAddWithoutValidation(pair.Key, pair.Value)) continue;
                        if (request.Content == null) continue;
                        request.Content.Headers.Remove(pair.Key);
                        request.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                }
                using (HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    var received = new Dictionary<string, string>();
                    received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    headers = received;

                    long? total = response.Content.Headers.ContentLength;
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                    using (var buffer = new MemoryStream())
                    {
                        var chunk = new byte[81920];
                        int n;
                        while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, token).ConfigureAwait(false)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            if (total > 0) downloaded = Math.Min(0.99f, (float)buffer.Length / total.Value);
                        }
                        data = buffer.ToArray();
                    }
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }
    }
}
