// Stands in for the Unity engine (part 6: UnityWebRequest over HttpClient, WWWForm).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Decodes nothing: its texture is blank.</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture => new Texture2D(8, 8);
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", null) { downloadHandler = new DownloadHandlerTexture() };
    }

    /// <summary>Real HTTP on a worker thread; a coroutine yielding SendWebRequest() resumes when it is done.</summary>
    public class UnityWebRequest
    {
        /// <summary>
        /// The shared client keeps HttpClient's default timeout of 100 seconds, so a stalled
        /// request ends then as a network error, while a UnityWebRequest's default timeout of 0
        /// means it waits without limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        readonly string url, method;
        readonly List<KeyValuePair<string, string>> form, headers = new List<KeyValuePair<string, string>>();
        AsyncOperation operation;

        internal UnityWebRequest(string url, string method, List<KeyValuePair<string, string>> form)
        {
            this.url = url;
            this.method = method;
            this.form = form;
        }

        /// <summary>Get and Post come with a buffer; Delete comes with none, as in the engine.</summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE", null) { downloadHandler = null };
        /// <summary>Sent as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => new UnityWebRequest(uri, "POST", new List<KeyValuePair<string, string>>(formFields));
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData.fields);

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public AsyncOperation SendWebRequest()
        {
            if (operation != null) return operation;
            operation = new AsyncOperation();
            Task.Run(Send);
            return operation;
        }

        async Task Send()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (form != null) request.Content = new FormUrlEncodedContent(form);
                foreach (var h in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var response = await client.SendAsync(request))
                {
                    if (downloadHandler != null) downloadHandler.text = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                // The error text is the .NET exception's message, not one of Unity's own network
                // error strings.
                error = e.GetBaseException().Message;
            }
            operation.done = true;
        }
    }
}
