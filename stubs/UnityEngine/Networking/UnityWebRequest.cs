// Stand-in for the Unity engine: UnityEngine.Networking web requests (real HTTP with HttpClient on a worker thread).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT",
            kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_client = new HttpClient();
        readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_responseHeaders;
        UnityWebRequestAsyncOperation m_operation;
        CancellationTokenSource m_cancel;
        volatile bool m_isDone;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri.AbsoluteUri; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.AbsoluteUri; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isDone => m_isDone;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isError => isNetworkError;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        public void SetRequestHeader(string name, string value) => m_requestHeaders[name] = value;
        public string GetRequestHeader(string name) => m_requestHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => m_responseHeaders;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
        /// <summary>
        /// The body goes out as raw UTF-8 bytes, whereas Unity's Post URL-encodes postData before
        /// sending it.
        /// </summary>
        public static UnityWebRequest Post(string uri, string postData)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" });

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace('+', ' '));

        public AsyncOperation Send()
        {
            // A second Send only logs an error and hands back the first operation, whereas Unity
            // throws an InvalidOperationException.
            if (m_operation != null) { Debug.LogError("UnityWebRequest has already been sent; it can't be sent again."); return m_operation; }
            m_operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            var message = BuildMessage();
            Interlocked.Increment(ref EngineHost.s_inFlight);
            Task.Run(() => Run(message));
            return m_operation;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            byte[] body = uploadHandler?.data;
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                string type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType;
                if (type != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var h in m_requestHeaders)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        async Task Run(HttpRequestMessage message)
        {
            try
            {
                // The whole body is counted as uploaded before anything is sent, whereas Unity
                // counts bytes as they go out.
                uploadedBytes = (ulong)(uploadHandler?.data?.Length ?? 0);
                using (var response = await s_client.SendAsync(message, m_cancel.Token))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    byte[] data = await response.Content.ReadAsByteArrayAsync();
                    downloadedBytes = (ulong)data.Length;
                    // The download handler gets the whole body in one call after the response is
                    // fully read, whereas Unity feeds it data as the data arrives.
                    downloadHandler?.ReceiveData(data);
                    m_responseHeaders = headers;
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                isNetworkError = true;
                error = m_aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                message.Dispose();
                if (downloadHandler != null) downloadHandler.m_isDone = true;
                m_isDone = true;
                Interlocked.Decrement(ref EngineHost.s_inFlight);
                m_operation.CompleteFromThread();
            }
        }

        bool m_aborted;
        public void Abort() { m_aborted = true; m_cancel?.Cancel(); }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    public abstract partial class DownloadHandler : IDisposable
    {
        internal volatile bool m_isDone;
        protected byte[] m_data;
        public bool isDone => m_isDone;
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => m_data;
        protected virtual string GetText() => m_data == null ? null : Encoding.UTF8.GetString(m_data);
        internal virtual void ReceiveData(byte[] bytes) { m_data = bytes; }
        public virtual void Dispose() { }
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public abstract partial class UploadHandler : IDisposable
    {
        protected byte[] m_data;
        public byte[] data => m_data;
        public string contentType { get; set; }
        /// <summary>
        /// Fixed at 1 even before the request is sent, whereas Unity reports the actual upload
        /// progress.
        /// </summary>
        public float progress => 1f;
        public virtual void Dispose() { }
    }

    public sealed partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }
}
