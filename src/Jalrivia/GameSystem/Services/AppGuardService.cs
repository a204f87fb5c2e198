/*
 * Logs numeric codes delivered as strings to its two callback methods. It also forwards user and
 * client identifiers to an Android Java bridge class. Incoming data is parsed as an integer and
 * compared with the GameGuardEventType codes. Outgoing calls create the bridge on first use and
 * then call its static methods.
 */
using UnityEngine;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.Services
{
    public class AppGuardService : BaseMonoBehaviour
    {
        /// <summary>
        /// Created lazily by SetUserId or SetUniqueClientId and then shared by both.
        /// </summary>
        AndroidJavaObject mAppGuardClientUnityBridge;

        public void OnS2AuthTryCallback(string data)
        {
            // int.Parse throws FormatException for non-numeric data. Codes other than 1, 2 and 3
            // match no case and are dropped without a log.
            switch (int.Parse(data))
            {
                case GameGuardEventType.S2Auth.S2AUTH_RESULT_SUCCESS:
                    Debug.Log("S2AUTH_RESULT_SUCCESS");
                    break;
                case GameGuardEventType.S2Auth.S2AUTH_RESULT_RETRY:
                    Debug.Log("S2AUTH_RESULT_RETRY");
                    break;
                case GameGuardEventType.S2Auth.S2AUTH_RESULT_FAIL:
                    Debug.Log("S2AUTH_RESULT_FAIL");
                    break;
            }
        }

        public void OnViolationCallback(string data)
        {
            // Only code 21 is logged as an error; every other code is logged as info with the raw
            // string.
            int violationType = int.Parse(data);
            switch (violationType)
            {
                case GameGuardEventType.Detect.DETECT_RUNNING_BAD_APPLICATION:
                    Debug.LogError("DETECT_RUNNING_BAD_APPLICATION");
                    break;
                default:
                    Debug.Log("ViolationCallback: " + data);
                    break;
            }
        }

        /// <summary>
        /// Returns a fixed message and makes no bridge call.
        /// </summary>
        public string SetAppGuardUdid()
        {
            string udid = "Not supported on this platform";

            return udid;
        }

        public void SetUserId(string userid)
        {
            if (mAppGuardClientUnityBridge == null)
            {
                mAppGuardClientUnityBridge = new AndroidJavaClass("com.inca.security.AppGuard.AppGuardClientUnityBridge");
            }
            // The Java method name must match exactly, case included; compare setUniqueClientID
            // below.
            mAppGuardClientUnityBridge.CallStatic("setUserId", userid);
        }


        public void SetUniqueClientId(string uniqueId, long retryTimeSec = 180)
        {
            if (mAppGuardClientUnityBridge == null)
            {
                mAppGuardClientUnityBridge = new AndroidJavaClass("com.inca.security.AppGuard.AppGuardClientUnityBridge");
            }
            // retryTimeSec is narrowed to int, so the default sends 180. Values beyond the int
            // range wrap in the cast.
            mAppGuardClientUnityBridge.CallStatic("setUniqueClientID", uniqueId, (int)retryTimeSec);
        }
    }
}
