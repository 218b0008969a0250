// Stand-in for the Unity engine (not Unity): WWW reads a plain path or file:// URL from disk and
// makes a real HTTP request for http:// (GET, or a form POST of a WWWForm's fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : IDisposable
    {
        private readonly string url;
        private readonly Task request;
        private byte[] data = new byte[0];
        private AssetBundle bundle;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://")) {
                request = Send(form);
            } else {
                string path = url.StartsWith("file://") ? "/" + url.Substring("file://".Length).TrimStart('/') : url;
                try {
                    // The file is read at construction, so the request is done at once, whereas
                    // Unity's WWW loads asynchronously.
                    data = File.ReadAllBytes(path);
                } catch (Exception ex) {
                    error = "Couldn't open file " + path + ": " + ex.Message;
                }
            }
        }

        public bool isDone { get { return request == null || request.IsCompleted; } }
        public string error { get; private set; }
        public byte[] bytes { get { return data; } }

        /// <summary>One text asset, named after the downloaded file, whose bytes are the whole download.</summary>
        public AssetBundle assetBundle
        {
            get {
                if (bundle == null && error == null) {
                    bundle = new AssetBundle(Path.GetFileName(url.Split('?')[0]), data);
                }
                return bundle;
            }
        }

        private async Task Send(WWWForm form)
        {
            try {
                using (HttpClient client = new HttpClient()) {
                    client.Timeout = TimeSpan.FromSeconds(30);
                    HttpResponseMessage response = form == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    data = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400) {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            } catch (Exception ex) {
                error = ex.GetBaseException().Message;
            }
        }

        /// <summary>
        /// Does nothing, so a running HTTP request continues; Unity's Dispose aborts an unfinished
        /// download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
