/* Stand-in for UnityEngine.WWW (Unity engine web request): really performs the request in the background
 * (GET, or POST of a WWWForm; file:// addresses read the local file). A coroutine that yields it resumes
 * when it is done. error is null on success, else the failure (for HTTP, "<code> <reason>"). */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        readonly object m_Lock = new object();
        bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            byte[] body = form != null ? form.data : null;
            Dictionary<string, string> headers = form != null ? form.headers : null;
            Task.Run(() => Run(url, body, headers));
        }

        public bool isDone { get { lock (m_Lock) return m_Done; } }

        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { lock (m_Lock) return m_Error; } }

        public string text { get { lock (m_Lock) return m_Done ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }

        // A blank texture the size of the downloaded PNG image (8 x 8 when the size cannot be read, as Unity's
        // question-mark texture).
        public Texture2D texture
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_Texture == null)
                    {
                        int width = 8, height = 8;
                        byte[] b = m_Done ? m_Bytes : null;
                        if (b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
                        {
                            width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                            height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                        }
                        m_Texture = new Texture2D(width, height);
                    }
                    return m_Texture;
                }
            }
        }

        // The request holds nothing native here; the response bytes go with the object.
        public void Dispose()
        {
        }

        async Task Run(string address, byte[] body, Dictionary<string, string> headers)
        {
            byte[] result = new byte[0];
            string failure = null;
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    result = File.ReadAllBytes(uri.LocalPath);
                }
                else
                {
                    using (var request = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, uri))
                    {
                        if (body != null)
                        {
                            request.Content = new ByteArrayContent(body);
                            if (headers != null)
                                foreach (KeyValuePair<string, string> header in headers)
                                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                        {
                            result = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            if (!response.IsSuccessStatusCode)
                                failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                failure = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            lock (m_Lock)
            {
                m_Bytes = result ?? new byte[0];
                m_Error = failure;
                m_Done = true;
            }
        }
    }
}
