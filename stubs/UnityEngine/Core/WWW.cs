// Stand-in for the engine's WWW and WWWForm (engine not available here): real HTTP requests run in the background with System.Net.Http;
// an asset bundle's download goes through the cache (Caching).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private static int s_InFlight;

        // Requests not yet answered (the host keeps frames in step with real time while there are some).
        internal static int InFlight { get { return s_InFlight; } }

        private readonly string m_Url;
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Texture2D m_Texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            m_Url = url;
            System.Threading.Interlocked.Increment(ref s_InFlight);
            Task.Run(() => Run(url, postData, headers, cacheFile));
        }

        // An asset bundle's download: read from the cache if it keeps the bundle for that version, else downloaded and kept.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, null, Caching.FileOf(url, version));
        }

        private void Run(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            try
            {
                if (File.Exists(cacheFile))
                {
                    m_Bytes = File.ReadAllBytes(cacheFile);
                    return;
                }
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage response = s_Client.SendAsync(request).GetAwaiter().GetResult())
                {
                    byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    m_Bytes = body;
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else if (cacheFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                        File.WriteAllBytes(cacheFile, body);
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_Error = inner.Message;
            }
            finally
            {
                m_Done = true;
                System.Threading.Interlocked.Decrement(ref s_InFlight);
            }
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Only 0 or 1 here, whereas Unity reports partial progress while the download runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string url { get { return m_Url; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        // A blank texture of the downloaded image's size.
        public Texture2D texture
        {
            get
            {
                // Made once and then reused here, whereas Unity makes a new Texture2D on each read
                // of this property.
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D();
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        /// <summary>
        /// Does nothing here, so the background request runs on. Unity's Dispose stops a download
        /// still in progress and frees it.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
