// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP request (POST if there is data, else GET), run in the background.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly System.Net.Http.HttpClient s_pobjHttp =
            new System.Net.Http.HttpClient(new SocketsHttpHandler { UseCookies = false });

        private class Reply
        {
            public byte[] m_bytes = new byte[0];
            public string m_strError;
            public Dictionary<string, string> m_dictHeaders = new Dictionary<string, string>();
        }

        private readonly Task<Reply> m_pobjTask;
        private Texture2D m_pobjTexture;
        private readonly int m_n32Frame = Time.frameCount;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (DictionaryEntry entry in headers)
                {
                    string name = entry.Key.ToString();
                    string value = entry.Value == null ? "" : entry.Value.ToString();
                    if (name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                        {
                            request.Content.Headers.Remove(name);
                            request.Content.Headers.TryAddWithoutValidation(name, value);
                        }
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(name, value);
                    }
                }
            }
            m_pobjTask = Send(request);
        }

        private static async Task<Reply> Send(HttpRequestMessage request)
        {
            var reply = new Reply();
            try
            {
                using (HttpResponseMessage response = await s_pobjHttp.SendAsync(request).ConfigureAwait(false))
                {
                    reply.m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    reply.m_dictHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var header in response.Headers)
                    {
                        foreach (string value in header.Value)
                        {
                            reply.m_dictHeaders[header.Key.ToUpperInvariant()] = value;
                        }
                    }
                    foreach (var header in response.Content.Headers)
                    {
                        reply.m_dictHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        reply.m_strError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                reply.m_strError = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                request.Dispose();
            }
            return reply;
        }

        private Reply Done => isDone ? m_pobjTask.Result : null;

        public string url { get; }

        // As in Unity, a request is answered no sooner than the frame after the one that made it.
        public bool isDone => m_pobjTask.IsCompleted && Time.frameCount != m_n32Frame;

        /// <summary>
        /// Gives only 0 or 1, unlike Unity, which reports partial download progress.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public string error => Done?.m_strError;

        public byte[] bytes => Done != null ? Done.m_bytes : new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        public Dictionary<string, string> responseHeaders => Done != null ? Done.m_dictHeaders : new Dictionary<string, string>();

        public Texture2D texture
        {
            get
            {
                // The texture is built once, on the first read after completion, and gets only the
                // image's size with blank pixels, unlike Unity, which decodes them.
                if (m_pobjTexture == null && isDone)
                {
                    m_pobjTexture = new Texture2D(8, 8);
                    m_pobjTexture.LoadImage(bytes);
                }
                return m_pobjTexture;
            }
        }
    }
}
