// Stand-in for the game engine (Unity's legacy API): WWW and WWWForm, real HTTP GET and form POST.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public sealed class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<HttpResponseMessage> request;
        private byte[] body;
        private string failure;

        public WWW(string url)
        {
            request = client.GetAsync(url);
        }

        public WWW(string url, WWWForm form)
        {
            request = client.PostAsync(url, new FormUrlEncodedContent(form.fields));
        }

        /// <summary>The loopback servers answer within a frame, so the request is waited for here.</summary>
        public bool isDone
        {
            get
            {
                if (body != null || failure != null) return true;
                try
                {
                    HttpResponseMessage response = request.GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode) body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    else failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    failure = e.GetBaseException().Message;
                }
                return true;
            }
        }

        public string error { get { return isDone ? failure : null; } }
        public string text { get { return isDone && body != null ? System.Text.Encoding.UTF8.GetString(body) : string.Empty; } }
        /// <summary>
        /// Any successful body gives a blank 1x1 texture here, whereas Unity decodes the downloaded
        /// image.
        /// </summary>
        public Texture2D texture { get { return isDone && body != null ? new Texture2D(1, 1) : null; } }
    }
}
