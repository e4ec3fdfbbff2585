// Stand-in for UnityEngine.Networking over System.Net.Http. The request runs when sent; a coroutine
// that yields on it resumes once the answer (or the failure) is in.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }

        /// <summary>
        /// isDone blocks until the request has finished and then always gives true; Unity's isDone
        /// returns at once and is false while the request is still in flight.
        /// </summary>
        public override bool isDone
        {
            get
            {
                task.Wait();
                return true;
            }
        }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
        readonly HttpRequestMessage request;

        UnityWebRequest(HttpRequestMessage request) { this.request = request; }

        public bool isNetworkError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formData.fields) });

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Task.Run(async () =>
        {
            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
            }
            catch (System.Exception)
            {
                isNetworkError = true;
            }
        }));

        public void Dispose() => request.Dispose();
    }
}
