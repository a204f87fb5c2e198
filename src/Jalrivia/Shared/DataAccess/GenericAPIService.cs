using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using ABaseMonoBehaviour = Jalrivia.Shared.Base.BaseMonoBehaviour;

#if !NET_OVER_3_5
using UnityEngine;
using Jalrivia.Benchmark;
#endif

using Jalrivia.Shared.DataAccess.Services;
using Jalrivia.Shared.Enumerations;
using Jalrivia.Utils;

namespace Jalrivia.Shared.DataAccess
{
    /*!
     * \brief GenericAPIService Class for performing calls against the API, sending callback information for other scene classes to handle,
     * as well as calling error and custom success method overloads.
     */
    public abstract class GenericAPIService : ABaseMonoBehaviour, IGenericAPIService
    {
        public string response_message;
        /* Define your own version of this */
        public abstract string GetIndexAPIEndpoint();
        /* Define your own version of this */
        public abstract string GetBaseAPIEndpoint();
        public string sessionToken = string.Empty;
        public int timeoutSeconds = 10;

        protected GenericAPIService()
        {
        }

        /* Calls a GenericAPIService endpoint with no parameters, callback object, success callback method name, and error callback method name */
        public void SendAPICall(string endpoint, string callbackObject, string callbackSuccess, string callbackError)
        {
            this.SendAPICall(endpoint, new SortedDictionary<string, string>(), callbackObject, callbackSuccess, callbackError);
        }

        /* Calls a GenericAPIService endpoint with no parameters, success callback action, and error callback action. */
        public void SendAPICall(string endpoint, Action<string> successCallback, Action<string> errorCallback)
        {
            this.SendAPICall(endpoint, new SortedDictionary<string, string>(), successCallback, errorCallback);
        }

        /* Calls a GenericAPIService endpoint with parameters, callback object, success callback method name, and error callback method name */
        public void SendAPICall(string endpoint, SortedDictionary<string, string> parameters, string callbackObject, string callbackSuccess, string callbackError)
        {
            var finalEndpoint = GetBaseAPIEndpoint() + endpoint + this.FormParameterString(parameters);
            this.DoRequest(finalEndpoint, callbackObject, callbackSuccess, callbackError);
        }

        /* Calls a GenericAPIService endpoint with parameters, success callback action and error callback action. */
        public void SendAPICall(string endpoint, SortedDictionary<string, string> parameters, Action<string> successCallback, Action<string> errorCallback)
        {
            var finalEndpoint = GetBaseAPIEndpoint() + endpoint + this.FormParameterString(parameters);
       
            D.Log("SendAPICall() : " + finalEndpoint);
            this.DoRequest(finalEndpoint, successCallback, errorCallback);
        }

        /*! \brief Performs a webrequest with a callback object name, success callback method name, and error callback method name parameter.
         *
         * Webrequest defaults to a GET method.
         */
        public void DoRequest(string url, string callbackObject, string callbackSuccess, string callbackError)
        {
            StartCoroutine(DoRequestInternal(url,
                (successResponse) =>
                {
                    GameObject callbackObj = GameObject.Find(callbackObject);
                    callbackObj.SendMessage(callbackSuccess, successResponse, SendMessageOptions.DontRequireReceiver);
                },
                (errorResponse) =>
                {
                    GameObject callbackObj = GameObject.Find(callbackObject);
                    callbackObj.SendMessage(callbackError, errorResponse, SendMessageOptions.DontRequireReceiver);
                }, WebRequestMethod.Get.ToString()));
        }

        /*! \brief Performs a webrequest with callback object name, success callback method name, error callback method name, and method (GET, HEAD, POST, PUT) parameters. */
        public void DoRequest(string url, string callbackObject, string successCallback, string errorCallback, string method)
        {
            StartCoroutine(DoRequestInternal(url,
                (successResponse) =>
                {
                    GameObject callbackObj = GameObject.Find(callbackObject);
                    callbackObj.SendMessage(successCallback, successResponse, SendMessageOptions.DontRequireReceiver);
                },
                (errorResponse) =>
                {
                    GameObject callbackObj = GameObject.Find(callbackObject);
                    callbackObj.SendMessage(errorCallback, errorResponse, SendMessageOptions.DontRequireReceiver);
                }, method));
        }

        /*! \brief Performs a webrequest with success callback action, error callback action, and method (GET, HEAD, POST, PUT) parameters. */
        public void DoRequest(string url, Action<string> successCallback, Action<string> errorCallback, string method)
        {
            StartCoroutine(DoRequestInternal(url, successCallback, errorCallback, method));
        }
    
        /*! \brief Performs a webrequest  success callback action and error callback action. */
        public void DoRequest(string url, Action<string> successCallback, Action<string> errorCallback)
        {
            StartCoroutine(DoRequestInternal(url, successCallback, errorCallback, WebRequestMethod.Get.ToString()));
        }
    
        /*! \brief Performs a webrequest and save to a given file path */
        public void DoRequestSaveResponse(string url, string path, Action<string> successCallback, Action<string> errorCallback)
        {
            StartCoroutine(DoRequestInternal(url, successCallback, errorCallback, WebRequestMethod.Get.ToString(), path));
        }
    
    
        /*! \brief Performs a request with specified success and error callbacks (both are action methods in this overload), and method parameters.
         *
         * This overload is called by the caller-overloaded DoRequest methods, as well as being usable directly.
         */
        private IEnumerator DoRequestInternal(string url, Action<string> successCallback, Action<string> errorCallback, string method, string responseSavePath = null)
        {
#if !NET_OVER_3_5
        Benchmarker.Begin("GenericAPIService_DoRequestInternal", false);
#endif
            D.Log("INITIATE: API Request: [" + url + "]");

            WebAsync webAsync = new WebAsync();
            HttpWebRequest request = null;
            {
#pragma warning disable CC0015               
                IEnumerator response = null;
#pragma warning restore CC0015
                try
                {
                    // set up the web request and call out to WebAsync class
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.Timeout = timeoutSeconds * 1000;
                    request.Method = method.ToUpper();
                    response = webAsync.GetResponse(request);
                }
                catch (Exception e)
                {
                    if (errorCallback != null)
                    {
                        errorCallback("Connection error at " + url + ": " + e);
                    }
                }

                // yield on the request being GC'd and the callback being invoked on the game thread
                if (response != null)
                {
                    // process the result of the webrequest as given by the state var
                    while (response.MoveNext()) yield return response.Current;

                    Stream dataStream = null;
                    HttpWebResponse webResponse = null;
                    try
                    {
                        RequestState state = webAsync.requestState;
                        if (state.errorMessage != null)
                        {
                            if (errorCallback != null)
                            {
                                errorCallback("Error at " + url + " " + state.errorMessage);
                            }
                        }
                        else
                        {
                            webResponse = state.webResponse as HttpWebResponse;
                            dataStream = webResponse.GetResponseStream();
                            // Not every response stream takes a read timeout (setting one throws).
                            if (dataStream.CanTimeout) dataStream.ReadTimeout = timeoutSeconds * 1000;
                            if (responseSavePath == null)
                            {
                                using (StreamReader sr = new StreamReader(dataStream))
                                {
                                    string responseFromServer = sr.ReadToEnd();
                                    if (successCallback != null)
                                    {
                                        successCallback(responseFromServer);
                                    }
                                }
                            }
                            else
                            {
                                using (BinaryWriter writer = new BinaryWriter(File.Open(responseSavePath + "_SAVING", FileMode.Create)))
                                {
                                    var buffer = new byte[50 * 1024];
                                    int bytesRead;
                                    do
                                    {
                                        bytesRead = dataStream.Read(buffer, 0, buffer.Length);
                                        if (0 < bytesRead)
                                        {
                                            writer.Write(buffer, 0, bytesRead);
                                        }
                                    } while (0 < bytesRead);
                                }
                                if (File.Exists(responseSavePath))
                                {
                                    File.Delete(responseSavePath);
                                }
                                File.Move(responseSavePath + "_SAVING", responseSavePath);


                                if (successCallback != null)
                                {
                                    successCallback(responseSavePath);
                                }
                            }
                            dataStream.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback("Connection error at " + url + ": " + e);
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (request != null)
                            {
                                request.Abort();
                            }
                            if (dataStream != null)
                            {
                                dataStream.Dispose();
                            }
                            if (webResponse != null)
                            {
                                webResponse.Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
#if !NET_OVER_3_5
        Benchmarker.End("GenericAPIService_DoRequestInternal");
#endif
        }
        
        /* Forms the parameter string; parameters should be sorted and do not include the "?" parameter separator. */
        private string FormParameterString(SortedDictionary<string, string> parameters)
        {
            StringBuilder paramString = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                if (paramString.Length == 0)
                {
                    paramString.Append("?");
                }
                else
                {
                    paramString.Append("&");
                }
                paramString.Append(kvp.Key);
                paramString.Append("=");
                paramString.Append(Uri.EscapeDataString(kvp.Value));
            }
            return paramString.ToString();
        }
    }
}
