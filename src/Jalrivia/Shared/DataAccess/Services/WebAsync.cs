using System;
using System.Collections;
using System.Net;

namespace Jalrivia.Shared.DataAccess.Services
{
    /// <summary>
    /// The outcome of a web request: the response, or the error message (with the response the
    /// server sent along with an error status, if any).
    /// </summary>
    public class RequestState
    {
        public WebResponse webResponse;
        public string errorMessage;
    }

    /// <summary>
    /// Runs the blocking parts of an HttpWebRequest off the game thread; the coroutines yield
    /// each frame until they are done and leave the outcome in requestState.
    /// </summary>
    public class WebAsync
    {
        public RequestState requestState;

        public IEnumerator GetResponse(HttpWebRequest request)
        {
            var state = new RequestState();
            var work = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    state.webResponse = request.GetResponse();
                }
                catch (WebException e)
                {
                    state.webResponse = e.Response;
                    state.errorMessage = e.Message;
                }
                catch (Exception e)
                {
                    state.errorMessage = e.Message;
                }
            });
            while (!work.IsCompleted) yield return null;
            requestState = state;
        }

        public IEnumerator PreparePostData(HttpWebRequest request, byte[] data)
        {
            var state = new RequestState();
            var work = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                catch (Exception e)
                {
                    state.errorMessage = e.Message;
                }
            });
            while (!work.IsCompleted) yield return null;
            requestState = state;
        }
    }
}
