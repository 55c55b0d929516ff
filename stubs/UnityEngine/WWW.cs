// Stand-in for Unity's UnityEngine.WWW and WWWForm: real HTTP; a request completes at the start of the next frame (EngineHost.Step).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };
        static readonly List<WWW> s_pending = new List<WWW>();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly Task m_task;
        byte[] m_resultBytes;
        string m_resultError;
        Dictionary<string, string> m_resultHeaders;
        bool m_done;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (request.Content != null && request.Content.Headers.Contains(h.Key)) request.Content.Headers.Remove(h.Key);
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            m_task = Send(request);
            lock (s_pending) s_pending.Add(this);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_http.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
                {
                    m_resultBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_resultHeaders = headers;
                    if ((int)response.StatusCode >= 400) m_resultError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException)
            {
                m_resultError = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        public string url { get; }
        public bool isDone => m_done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public override bool keepWaiting => !m_done;

        public void Dispose()
        {
            lock (s_pending) s_pending.Remove(this);
            if (!m_done) m_cancel.Cancel();
        }

        void Complete()
        {
            bytes = m_resultBytes ?? new byte[0];
            error = m_resultError;
            responseHeaders = m_resultHeaders ?? new Dictionary<string, string>();
            m_done = true;
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        // Called at the start of each frame: waits for the requests in flight, then marks them done.
        internal static void CompletePending()
        {
            WWW[] pending;
            lock (s_pending) { pending = s_pending.ToArray(); s_pending.Clear(); }
            foreach (WWW w in pending)
            {
                // Blocks the frame until each pending request has finished, so every request
                // completes on the frame after it was made, however long it takes. In Unity,
                // frames keep running while a download is in flight, and isDone turns true on
                // whichever later frame it ends.
                try { w.m_task.Wait(); } catch (AggregateException) { }
                w.Complete();
            }
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> m_fileNames = new List<string>();
        readonly string m_boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");
        bool m_multipart;

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); m_fileNames.Add(null); }
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
            m_fileNames.Add(fileName ?? "file.dat");
            m_multipart = true;
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded" }
        };

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                for (int i = 0; i < m_fields.Count; i++)
                {
                    string name = m_fields[i].Key;
                    byte[] value = m_fields[i].Value;
                    if (!m_multipart)
                    {
                        if (i > 0) Write("&");
                        Write(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(value)));
                        continue;
                    }
                    Write("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"");
                    Write(m_fileNames[i] != null ? "; filename=\"" + m_fileNames[i] + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" : "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    ms.Write(value, 0, value.Length);
                    Write("\r\n");
                }
                if (m_multipart) Write("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
