// Stand-in for Unity's UnityEngine (the engine is not rebuilt here): WWW as a real HTTP POST through HttpClient (proxy from HTTP_PROXY), WWWForm.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW
    {
        static HttpClient client;
        static string clientProxy;

        // HTTP_PROXY is read at each request (HttpClient's default proxy is read once a process).
        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
            if (client == null || proxy != clientProxy)
            {
                client = new HttpClient(proxy == null ? new HttpClientHandler() : new HttpClientHandler { Proxy = new System.Net.WebProxy(proxy), UseProxy = true }) { Timeout = TimeSpan.FromSeconds(15) };
                clientProxy = proxy;
            }
            return client;
        }
        readonly Task request;
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => request.IsCompleted;

        /// <summary>
        /// Only the (url, form) constructor exists, so every request is a POST; Unity's WWW(string
        /// url) sends a GET.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            request = Post(url, form);
        }

        async Task Post(string url, WWWForm form)
        {
            try
            {
                using HttpResponseMessage response = await Client().PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        internal void WaitDone() => request.Wait();
    }
}
