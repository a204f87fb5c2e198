/*
 * Sends JSON requests to a backend through UnityWebRequest coroutines and hands typed results back
 * through callbacks. Setup stores the URL prefix and an optional dispatcher, and must run before
 * any request. Login posts a session ticket and stores the returned session key; later
 * TypedRequest calls send that key as a header unless attachSession is false. TypedRequest builds
 * the request and ProcessTypedRequest sends it. Transport failures go to onRetry, which can resend
 * a copy made by RenewRequest; status codes outside 200–399 go to onError. Other responses are
 * parsed into TypedBeResponse, and their auxiliar part goes to the dispatcher before onSuccess
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Jalrivia.Shared.Base;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Jalrivia.Shared.GameAPIService {
    /// <summary>
    /// One session key is held per component; requests sent before Login succeeds carry no session
    /// header.
    /// </summary>
    public class BeService : BaseMonoBehaviour {
        private string urlPrefix;
        /// <summary>
        /// Stays null until a login succeeds, and only a non-null key is ever attached.
        /// </summary>
        private string sessionKey = null;
        
        private readonly string SESSION_HEADER_KEY = "x-tfsesskey";
        private RemoteCodeAPI.IAugmentedResponseDispatcher dispatcher;

        public void Setup(string _urlPrefix, RemoteCodeAPI.IAugmentedResponseDispatcher dispatcher) {
            D.Log($"Setting up custom backend client url:{_urlPrefix}");
            urlPrefix = _urlPrefix;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// onComplete runs after both a success and an error-code response, so it does not show
        /// whether sessionKey was set; transport failures go to onRetry instead.
        /// </summary>
        public void Login(string playfabSessionTicket, System.Action onComplete, System.Func<System.Action, bool> onRetry) {
            var data = new Dictionary<string, string>();
            data["session_ticket"] = playfabSessionTicket;
            
            // The login request itself is sent without the session header.
            TypedRequest<LoginResponse>(
                BeMethod.POST,
                "/client/session/login",
                postData: data,
                onSuccess: (resp) => {
                    sessionKey = resp.Content.Response.SessionKey;
                    onComplete();
                },
                onError: (resp) => {
                    // An error response leaves sessionKey as it was, so any earlier key stays in
                    // use.
                    onComplete();
                },
                onRetry: (retryCallback) => {
                    // ProcessTypedRequest ignores the returned bool; only whether the given action
                    // is invoked decides if a retry happens.
                    return onRetry(retryCallback);
                },
                attachSession: false
            );
        }
        
        /**
         * Send request that expects typed json response
         */
        public void TypedRequest<T>(BeMethod method, 
            string path, Dictionary<string, string> queryParam = null, object postData = null, 
            System.Action<TypedBeResponse<T>> onSuccess = null, System.Action<BeResponse> onError = null, System.Func<System.Action, bool> onRetry = null, bool attachSession = true) {
            if (!path.StartsWith("/")) {
                path = "/" + path;
            }
            
            UnityWebRequest req = new UnityWebRequest(urlPrefix + path);
            req.method = method.ToString();
            
            // The body is serialized with Json.NET to UTF-8, and Content-Type is set only when
            // there is a body.
            if (postData != null) {
                var postDataStr = JsonConvert.SerializeObject(postData);
                byte[] postDataRaw = Encoding.UTF8.GetBytes(postDataStr);
                UploadHandlerRaw upload = new UploadHandlerRaw(postDataRaw);
                req.uploadHandler = upload;
                req.SetRequestHeader("Content-Type", "application/json");
            }

            // The header is sent only when the caller asks for it and a key is already known.
            if (attachSession
                && sessionKey != null)
            {
                req.SetRequestHeader(SESSION_HEADER_KEY, sessionKey);
            }
            
            // A buffering download handler is needed so BeResponse can read downloadHandler.text.
            req.downloadHandler = new DownloadHandlerBuffer();
            
            // Returns at once; the result arrives through the callbacks on later frames.
            StartCoroutine(ProcessTypedRequest<T>(req, onSuccess, onError, onRetry));
            return;
        }

        private IEnumerator ProcessTypedRequest<T>(UnityWebRequest request, System.Action<TypedBeResponse<T>> onSuccess, System.Action<BeResponse> onError, System.Func<System.Action, bool> onRetry) {
            D.Log($"Starting request to {request.url}");
            yield return request.Send();

            // isError marks transport failures with no usable status; if there is no onRetry, the
            // failure is only logged and neither onError nor onSuccess runs.
            if (request.isError) {
                if (onRetry == null) {
                    D.Error($"System error on requesting BE. Error:{request.error}");
                    yield break;
                }
                // The caller decides when, or whether, to invoke the retry action; it rebuilds the
                // request and starts a new coroutine with the same callbacks.
                onRetry(() => {
                    var retryRequest = RenewRequest(request);
                    StartCoroutine(ProcessTypedRequest<T>(retryRequest, onSuccess, onError, onRetry));
                });
                yield break;
            }

            var code = request.responseCode;
            // Codes 200–399 go on to parsing; for example 404 or 500 go to onError with the raw
            // response.
            if (code < 200 || 400 <= code) {
                D.Log($"Error response code received: {code}");
                onError(new BeResponse(request));
            } else {
                // A JsonException while parsing is logged and leaves resp null, so a malformed
                // body, or a body deserializing to null such as "null", reaches onError.
                TypedBeResponse<T> resp = null;
                try {
                    resp = new TypedBeResponse<T>(request);
                } catch (JsonException e) {
                    D.Log($"Malformed response body: {e.Message}");
                }
                if (resp == null || resp.Content == null) {
                    onError(new BeResponse(request));
                    yield break;
                }
                // The auxiliar payload is dispatched before onSuccess, so its effects are already
                // applied when the caller's handler runs.
                if (dispatcher != null) {
                    dispatcher.ProcessResponse(resp.Content.Auxiliar);
                }
                onSuccess(resp);
            }
            yield break;
        }

        /// <summary>
        /// Copies the URL, method, upload handler, Content-Type and session header into a new
        /// request, with a fresh download buffer for the retry's body.
        /// </summary>
        private UnityWebRequest RenewRequest(UnityWebRequest request) {
            UnityWebRequest newReq = new UnityWebRequest(request.url);
            newReq.method = request.method;
            newReq.uploadHandler = request.uploadHandler;
            var sendContentType = request.GetRequestHeader("Content-Type");
            if (sendContentType != null) {
                newReq.SetRequestHeader("Content-Type", request.GetRequestHeader("Content-Type"));
            }
            // The header is taken from the old request, not from the current sessionKey, so a
            // retry carries the key that was in effect on the first send.
            var sessKey = request.GetRequestHeader(SESSION_HEADER_KEY);
            if (sessKey != null) {
                newReq.SetRequestHeader(SESSION_HEADER_KEY, request.GetRequestHeader(SESSION_HEADER_KEY));
            }
            newReq.downloadHandler = new DownloadHandlerBuffer();
            return newReq;
        }
    }

    /// <summary>
    /// Can only be built from a request that failed at the transport level; any other request
    /// throws.
    /// </summary>
    public class BeErrorResponse {
        public BeErrorResponse(UnityWebRequest request) {
            if (!request.isError) {
                throw new System.Exception("Request did not face error!");
            }

            Error = request.error;
        }

        public string Error { get; private set; }
    }

    /**
     * Enum emulation for unity compatiblity
     */
    public class BeMethod {
        /// <summary>
        /// With the constructor private, the five static instances are the only values; ToString
        /// gives the verb string assigned to req.method.
        /// </summary>
        private string method;
        private BeMethod(string method) {
            this.method = method;
        }

        public static readonly BeMethod GET = new BeMethod("GET");
        public static readonly BeMethod POST = new BeMethod("POST");
        public static readonly BeMethod PUT = new BeMethod("PUT");
        public static readonly BeMethod PATCH = new BeMethod("PATCH");
        public static readonly BeMethod DELETE = new BeMethod("DELETE");

        public override string ToString() {
            return method;
        }
    }


    /**
     * Model for general BE response
     */
    public class BeResponse {
        /// <summary>
        /// Requires a finished request with no transport error, and throws otherwise; it captures
        /// status, headers and body text.
        /// </summary>
        public BeResponse(UnityWebRequest request) {
            if (!request.isDone) {
                throw new System.Exception("Request have to be done before creating response");
            }

            if (request.isError) {
                throw new System.Exception("Request ended with error!");
            }

            ResponseCode = request.responseCode;
            ResponseHeaders = request.GetResponseHeaders();
            Text = request.downloadHandler.text;
        }

        public long ResponseCode { get; private set; }
        public string Text { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }

        /// <summary>
        /// Narrower than ProcessTypedRequest's check: a 302 reaches onSuccess, but IsSuccess
        /// returns false for it.
        /// </summary>
        public bool IsSuccess() {
            return 200 <= ResponseCode && ResponseCode < 300;
        }
    }

    /**
     * BE response with typed json content
     */
    public class TypedBeResponse<T> : BeResponse
    {
        /// <summary>
        /// A JsonException from deserializing Text propagates out of the constructor;
        /// ProcessTypedRequest catches it.
        /// </summary>
        public TypedBeResponse(UnityWebRequest request) : base(request) {
            this.Content = JsonConvert.DeserializeObject<AugmentedBeRespContent<T>>(Text);
        }
        
        public AugmentedBeRespContent<T> Content { get; private set; }
    }

    /// <summary>
    /// Expected body shape is {"response": ..., "auxiliar": ...}; the public parameterless
    /// constructor lets Json.NET create the object.
    /// </summary>
    public class AugmentedBeRespContent<T> {
        // ReSharper disable InconsistentNaming
        // ReSharper disable once UnusedMember.Local
        public AugmentedBeRespContent() {}

        /**
        * Main response content of BE
        */
        [JsonProperty("response")]
        public T Response { get; private set; }

        /**
         * Extra piggy-backed response content
         */
        [JsonProperty("auxiliar")]
        public object Auxiliar { get; private set; }
    }
}
