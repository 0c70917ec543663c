// Stand-in for the engine's web requests: real HTTP through HttpClient, completed on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }

        /// <summary>Raised on the frame loop; a handler added after the end is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove { _completed -= value; }
        }

        internal virtual bool Ready()
        {
            return true;
        }

        internal virtual void Finish()
        {
            isDone = true;
            var handlers = _completed;
            _completed = null;
            if (handlers != null)
            {
                Engine.Invoke(() => handlers(this));
            }
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task<HttpResponseMessage> Task;

        public UnityWebRequest webRequest { get; internal set; }

        internal override bool Ready()
        {
            return Task.IsCompleted;
        }

        internal override void Finish()
        {
            webRequest.Complete(Task);
            base.Finish();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Each request fails after 30 seconds, unlike Unity, whose UnityWebRequest has no timeout
        /// until one is set; a timeout or any other send failure ends up as a network error with
        /// the exception's message.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly HttpMethod _method;
        private readonly WWWForm _form;
        private HttpResponseMessage _response;

        private UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            _method = method;
            _form = form;
        }

        public string url { get; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, HttpMethod.Get, null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, HttpMethod.Post, formData);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var request = new HttpRequestMessage(_method, url);
            if (_form != null)
            {
                request.Content = new FormUrlEncodedContent(_form.Fields);
            }
            var operation = new UnityWebRequestAsyncOperation { webRequest = this, Task = Client.SendAsync(request) };
            Engine.Track(operation);
            return operation;
        }

        internal void Complete(Task<HttpResponseMessage> task)
        {
            if (task.IsCompletedSuccessfully)
            {
                var response = _response = task.Result;
                responseCode = (long)response.StatusCode;
                downloadHandler.text = response.Content.ReadAsStringAsync().Result;
                isHttpError = responseCode >= 400;
                error = isHttpError ? "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase : null;
            }
            else
            {
                isNetworkError = true;
                downloadHandler.text = "";
                error = task.Exception?.GetBaseException().Message ?? "Request aborted";
            }
        }

        public void Dispose()
        {
            _response?.Dispose();
        }
    }
}
