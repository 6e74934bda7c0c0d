// Stand-in for Unity's UnityWebRequest: a real HTTP GET, made when the request is sent; the operation it
// returns is then done.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        string url;

        // Null on success; the status on an HTTP error, the reason on a failed connection.
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public AsyncOperation SendWebRequest()
        {
            try
            {
                using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return new AsyncOperation { isDone = true };
        }

        // Nothing native to release here: the response is disposed once it is read.
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }
}
