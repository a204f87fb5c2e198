/*
 * Talks to the analytics HTTP server. Initialize starts the DoLogin coroutine, which keeps calling
 * Login until a login succeeds or the retries run out. A successful login stores the server
 * config, builds the CSRF and version headers and broadcasts "AnalyticsAPIService:Ready", which
 * AnalyticsService listens for. Every request, whether login or event batch, goes through
 * DoRequestInternal: PrepareRequest builds an HttpWebRequest with the session cookie and headers,
 * ConnectAndReturn runs the WebAsync steps as coroutines, and ProcessResponse hands the result to
 * the success or error callback. The session ID is taken from the Set-Cookie header of the first
 * successful response and attached to every later request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using UnityEngine;

using Newtonsoft.Json;

using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess.Services;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Services;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Enumerations;

namespace Jalrivia.Shared.Module_Analytics
{
    /// <summary>
    /// Server configuration settings
    /// </summary>
    [System.Serializable]
    public class AnalyticsServiceConfig
    {
        public AnalyticsServiceConfig()
        {
        }

        /// <summary>
        /// Filled by Newtonsoft from the login response body; the token becomes the X-CSRF-TOKEN
        /// header on every later event batch.
        /// </summary>
        public string authenticity_token { get; set; }
        /// <summary>
        /// Server time in Unix seconds, copied into ApplicationInfoService.GameTime on each
        /// successful login.
        /// </summary>
        public int time { get; set; }
        /// <summary>
        /// Seconds between batch sends, applied by AnalyticsService.Configure; a value of 0 or less
        /// stops its periodic sends.
        /// </summary>
        public int batch_frequency { get; set; }
    }

    /// <summary>
    /// The analytics service Api. Exposes methods to talk to
    /// the analytics API server
    /// </summary>
    public class AnalyticsAPIService : BaseMonoBehaviour
    {
        /// <summary>
        /// "login" and "events" are appended by plain concatenation, so this needs a trailing '/'
        /// for those paths to resolve.
        /// </summary>
        private string baseAPIEndpoint = string.Empty;
        /// <summary>
        /// Set while a login request is outstanding so neither Login nor DoLogin starts a second
        /// one.
        /// </summary>
        private bool loginRequestinProgress;
        private bool initialized;
        private AnalyticsServiceConfig config;

        const float DEFAULT_BASE_LOGIN_RETRY_FREQUENCY = 1;
        private float originalLoginRetryFrequency = DEFAULT_BASE_LOGIN_RETRY_FREQUENCY;
        /// <summary>
        /// Seconds DoLogin waits before each attempt. It starts at 0, is reset to
        /// originalLoginRetryFrequency (1) after a successful login and is set from
        /// AnalyticsHelpers.DoEBA after each failure.
        /// </summary>
        private float loginRetryFrequency;
        /// <summary>
        /// Public so AnalyticsService can poll it; its dispatch loop runs only while this is
        /// LoggedIn.
        /// </summary>
        public AnalyticsState State = AnalyticsState.AttemptingToConnect;
        private System.Action<string> logger = null;
        /// <summary>
        /// Starts at 1 and is incremented on each failed login. The tenth failure takes it from 10
        /// to 11, which exceeds maxRetryCount, so State becomes Offline and DoLogin stops.
        /// </summary>
        private int retryCount = 1;
        const int MAX_RETRY_COUNT = 10;
        private int maxRetryCount = MAX_RETRY_COUNT;

        /// <summary>
        /// Empty until a successful response supplies Set-Cookie; nothing in this class clears it,
        /// so later logins reuse it.
        /// </summary>
        private string analyticsSessionID = string.Empty;
        /// <summary>
        /// Rebuilt by GetCustomHeaders after each login and sent with every event batch; it stays
        /// empty before the first login.
        /// </summary>
        private List<KeyValuePair<string, string>> customHeaders = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Blocks overlapping batch POSTs; both callbacks of the batch request clear it.
        /// </summary>
        private bool sendingEventsInProgress = false;

        public static AnalyticsAPIService Instance
        {
            get
            {
                // Resolved through ServiceLocator, so the component must be registered there
                // before any access.
                return ServiceLocator.Get<AnalyticsAPIService>();
            }
        }

        public AnalyticsAPIService()
        {

        }

        /// <summary>
        /// Each call that reaches the uninitialized branch sets State to AttemptingToConnect and
        /// starts another DoLogin coroutine. AnalyticsService passes reset=true to force a fresh
        /// login after certain batch errors. The logger replaces the previous one on every call.
        /// </summary>
        public void Initialize(bool reset, string baseEndPoint, System.Action<string> logger)
        {
            this.logger = logger;
            if (reset)
            {
                Log("[CLYDE::APIService] : Resetting API Service");
                initialized = false;
            }

            if (!initialized)
            {
                baseAPIEndpoint = baseEndPoint;
                State = AnalyticsState.AttemptingToConnect;
                StartCoroutine(DoLogin());
            }
            else
            {
                Log("[CLYDE::APIService] : API Service already initialized");
            }
        }

        public void DoRequest(string url, Action<string> successCallback, Action<string> errorCallback)
        {
            // A plain GET with no headers or body.
            DoRequestInternal(url, successCallback, errorCallback, WebRequestMethod.Get.ToString(), null, null);
        }


        public void DoRequest(string url, Action<string> successCallback, Action<string> errorCallback, string method, List<KeyValuePair<string, string>> customHeaders, string requestBody)
        {
            DoRequestInternal(url, successCallback, errorCallback, method, customHeaders, requestBody);
        }

        /// <summary>
        /// Without a session this starts a login and returns without calling either callback, so
        /// callers keep their data for a later try. A send already in flight also returns silently.
        /// Otherwise eventData is POSTed to "events" with the login headers.
        /// </summary>
        public void SendAnalyticsBatch(string eventData, Action<string> successCallback, Action<string> errorCallback)
        {
            if (string.IsNullOrEmpty(analyticsSessionID))
            {
                Login();
                return;
            }

            if (sendingEventsInProgress)
            {
                return;
            }

            string finalUrl = baseAPIEndpoint + "events";

            // Set before DoRequest so a second call made before the response arrives is dropped.
            sendingEventsInProgress = true;

            DoRequest(finalUrl, (serverResponse) =>
            {
                if (successCallback != null)
                {
                    successCallback(serverResponse);
                }

                sendingEventsInProgress = false;
            }
            , (errorResponse) =>
            {
                if (errorCallback != null)
                {
                    errorCallback(errorResponse);
                }

                sendingEventsInProgress = false;
            }
            , WebRequestMethod.Post.ToString(), customHeaders, eventData);
        }

        void Log(string s)
        {
            if (logger != null)
            {
                logger(s);
            }
        }

        /// <summary>
        /// Sends a GET to "login" unless a login is already outstanding. Success switches State to
        /// LoggedIn and resets the retry counters. Failure raises retryCount and sets the next
        /// wait, leaving DoLogin to send the next attempt.
        /// </summary>
        void Login()
        {
            Log("[CLYDE::APIService] : Attempting to Log in");
            if (loginRequestinProgress)
            {
                return;
            }

            Log("[CLYDE::APIService] : Sending Login attempt to Analytics Server");
            loginRequestinProgress = true;

            string finalUrl = baseAPIEndpoint + "login";

            DoRequest(finalUrl, (successResponse) =>
            {
                Log("[CLYDE::APIService] : Logged in");
                // Parsed first, since GameTime and the headers both depend on config.
                config = JsonConvert.DeserializeObject<AnalyticsServiceConfig>(successResponse);

                Services.ApplicationInfoService.Instance.GameTime = DateTimeHelper.UnixTimeToDateTimeFromSeconds(config.time);

                // Headers are built before the Ready broadcast because listeners start sending
                // batches that use them right away.
                customHeaders = GetCustomHeaders();
                State = AnalyticsState.LoggedIn;
                loginRetryFrequency = originalLoginRetryFrequency;
                loginRequestinProgress = false;
                retryCount = 1;
                Messenger.Broadcast<AnalyticsServiceConfig>("AnalyticsAPIService:Ready", config);
            },
            (errorResponse) =>
            {
                Log("[CLYDE::APIService] : Failed Login attempt, attempting retry");
                loginRequestinProgress = false;
                retryCount++;
                State = AnalyticsState.AttemptingToConnect;

                // For example, a retryCount of 11 is above the limit of 10, so State becomes
                // Offline and DoLogin's loop ends.
                if (retryCount > maxRetryCount)
                {
                    State = AnalyticsState.Offline;
                }

                // The next DoLogin wait comes from AnalyticsHelpers.DoEBA, using the count already
                // incremented above.
                loginRetryFrequency = AnalyticsHelpers.DoEBA(retryCount);
            });
        }

        /// <summary>
        /// While State is AttemptingToConnect, this waits loginRetryFrequency seconds and then logs
        /// in if no request is pending. It also waits before the first attempt. The loop ends on
        /// LoggedIn or Offline.
        /// </summary>
        IEnumerator DoLogin()
        {
            while (State == AnalyticsState.AttemptingToConnect)
            {
                yield return new WaitForSeconds(loginRetryFrequency);

                if (!loginRequestinProgress && State != AnalyticsState.LoggedIn)
                {
                    Log("[CLYDE::APIService] : Retry Login, attempt: " + retryCount + " retry freq: " + loginRetryFrequency);
                    Login();
                }
            }
        }

        private List<KeyValuePair<string, string>> GetCustomHeaders()
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            // Reads config, so this may only run after the login response has been parsed.
            result.Add(new KeyValuePair<string, string>("X-CSRF-TOKEN", config.authenticity_token));
            result.Add(new KeyValuePair<string, string>("X-ANALYTICS-API-VERSION", "2"));
            return result;
        }

        /// <summary>
        /// Exceptions thrown while building the request go to ReportError instead of the caller.
        /// The response is handled later inside the coroutine, so this returns before either
        /// callback runs.
        /// </summary>
        private void DoRequestInternal(string url, Action<string> successCallback, Action<string> errorCallback, string method, List<KeyValuePair<string, string>> customHeaders, string requestBody)
        {
            Log("[CLYDE::APIService] : INITIATE: API Request: [" + url + "]");
            try
            {
                WebAsync webAsync = new WebAsync();
                HttpWebRequest webRequest = PrepareRequest(url, method, customHeaders, requestBody, webAsync);

                StartCoroutine(ConnectAndReturn(webAsync, webRequest, requestBody, (result) =>
                {
                    ProcessResponse(result, successCallback, errorCallback);
                }));
            }
            catch (Exception ex)
            {
                ReportError("Failed to send data", ex, errorCallback);
            }
        }

        private HttpWebRequest PrepareRequest(String url, String method, List<KeyValuePair<string, string>> customHeaders, string requestBody, WebAsync webAsync)
        {
            HttpWebRequest webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.ContentType = "application/json";
            // WebRequestMethod names such as "Post" are upper-cased here so that
            // ConnectAndReturn's "POST" comparison matches.
            webRequest.Method = method.ToUpper();

            if (!string.IsNullOrEmpty(analyticsSessionID))
            {
                // add session cookie
                webRequest.CookieContainer = new CookieContainer();
                // Registered against baseAPIEndpoint's URI; "_session_id=" is also the
                // 12-character prefix that ProcessResponse strips when it captures the value.
                webRequest.CookieContainer.Add(new Uri(baseAPIEndpoint), new Cookie("_session_id", analyticsSessionID));
            }

            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                {
                    webRequest.Headers.Add(header.Key, header.Value);
                }
            }

            return webRequest;
        }

        /// <summary>
        /// For a POST with a body, the body is ASCII-encoded (characters outside ASCII become '?'),
        /// ContentLength is set from the byte count, and WebAsync writes the bytes. The response is
        /// fetched only if no error has been recorded. requestState is passed to callback in every
        /// case; for example, a body of "{}" gives a ContentLength of 2.
        /// </summary>
        private IEnumerator ConnectAndReturn(WebAsync webAsync, HttpWebRequest webRequest, string postData, Action<RequestState> callback)
        {
            if (webRequest.Method == "POST" && postData != null)
            {
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] data = encoding.GetBytes(postData);

                webRequest.ContentLength = data.Length;
                yield return StartCoroutine(webAsync.PreparePostData(webRequest, data));
            }

            if ((webAsync.requestState == null) || (webAsync.requestState.errorMessage == null))
            {
                yield return StartCoroutine(webAsync.GetResponse(webRequest));
            }

            callback(webAsync.requestState);
        }

        /// <summary>
        /// If errorMessage is set, the error body is read when there is one and handed to
        /// errorCallback. Otherwise the session cookie is captured if none is stored yet, the body
        /// is read, the response is closed and successCallback runs. Any exception goes to
        /// ReportError.
        /// </summary>
        private void ProcessResponse(RequestState result, Action<string> successCallback, Action<string> errorCallback)
        {
            try
            {
                if (result.errorMessage != null)
                {
                    if (errorCallback != null)
                    {
                        Encoding encoding = Encoding.ASCII;
                        string responseMessage = string.Empty;

                        if (result.webResponse != null)
                        {
                            Stream errorStream = result.webResponse.GetResponseStream();
                            if (errorStream != null)
                            {
                                using (StreamReader streamReader = new StreamReader(errorStream, encoding))
                                {
                                    responseMessage = streamReader.ReadToEnd();
                                }
                            }
                        }

                        // The error text passed on is WebAsync's message, then " response: ", then
                        // the server body, which is empty if there is none.
                        result.errorMessage = result.errorMessage + " response: " + responseMessage;

                        errorCallback(result.errorMessage);
                    }

                    return;
                }

                Stream responseStream = result.webResponse.GetResponseStream();
                if (responseStream != null)
                {
                    if (string.IsNullOrEmpty(analyticsSessionID))
                    {
                        // Takes the first ';'-separated segment of Set-Cookie and drops its first
                        // 12 characters, the length of "_session_id=". A missing header throws
                        // here and ends in ReportError.
                        String setCookiesString = result.webResponse.Headers["Set-Cookie"];
                        String[] cookies = setCookiesString.Split(';');
                        String sessionIDCookie = cookies[0];
                        analyticsSessionID = sessionIDCookie.Substring(12);
                    }

                    string serverResponse;
                    using (StreamReader streamReader = new StreamReader(responseStream))
                    {
                        serverResponse = streamReader.ReadToEnd();
                    }
                    // Closed only after the stream has been fully read into serverResponse.
                    result.webResponse.Close();

                    if (successCallback != null)
                    {
                        successCallback(serverResponse);
                    }
                }
                else
                {
                    errorCallback("No response stream!");
                }
            }
            catch (Exception ex)
            {
                ReportError("Failed to process response", ex, errorCallback);
            }
        }

        /// <summary>
        /// Logs msg together with the exception. The callback always receives "Failed to start
        /// request: " plus the exception text, whatever msg was.
        /// </summary>
        private void ReportError(string msg, Exception ex, Action<string> errorCallback)
        {
            Log("[CLYDE::APIService] : " + msg + ": " + ex.ToString());
            if (errorCallback != null)
            {
                errorCallback("Failed to start request: " + ex.ToString());
            }
        }
    }
}
