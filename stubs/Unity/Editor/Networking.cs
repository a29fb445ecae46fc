// A plain stand-in for the Unity host: web requests, made for real with HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation
    {
        internal Task task;

        public bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private readonly string _url;

        private UnityWebRequest(string url)
        {
            _url = url;
        }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { task = Send() };
        }

        private async Task Send()
        {
            try
            {
                using HttpResponseMessage response = await Client.GetAsync(_url).ConfigureAwait(false);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    result = Result.Success;
                }
                else
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        public void Dispose()
        {
        }
    }
}
