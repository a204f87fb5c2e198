/*
 * Registers an Android device for PlayFab push notifications through the PlayFab Google Cloud
 * Messaging plugin. InitializePushNotification attaches the two plugin callbacks, initializes the
 * plugin with the sender id and turns routing on. When the plugin reports that it is ready, a
 * token is requested. A non-empty token from the registration callback is then sent to PlayFab
 * through the rate-limited client API, and success or failure is only logged.
 */
#region

using Jalrivia.Shared.Base;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

#endregion

namespace Jalrivia.Shared.GameAPIService.Notification
{
    internal class PlayFabAndroidPushNotificationService : BaseMonoBehaviour, IPushNotificationService
    {
        private void OnGCMReady(bool status)
        {
            if (status)
            {
                D.Log("GCM Plugin Ready!");
                // This only asks for a token; any registration with PlayFab happens in
                // OnGCMRegistraion.
                PlayFabGoogleCloudMessaging.GetToken();
            }
            else
            {
                D.Log("Error: GCM is unavailable.");
            }
        }


        private void OnGCMRegistraion(string token, string error)
        {
            // The error argument is never read, so a failed or empty registration ends here
            // without any log.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            D.Log("GCM Init Success");
            var request = new AndroidDevicePushNotificationRegistrationRequest();
            request.DeviceToken = token;


            PlayfabRateLimitedClientAPI.AndroidDevicePushNotificationRegistration(request,
                                                                                  (AndroidDevicePushNotificationRegistrationResult result) =>
                                                                                      {
                                                                                          D.Log(
                                                                                              "Success registering push notification");
                                                                                      }, (PlayFabError err) =>
                                                                                          {
                                                                                              D.Log(
                                                                                                  "Error registering push notification");
                                                                                          }, null);
        }

        /// <summary>
        /// Initialized GCM, PF GCM backend, and sets app routing variable allowing stomping of GCM notification messages.
        /// </summary>
        /// <param name="senderId">Sender identifier.</param>
        public void InitializePushNotification(string senderId)
        {
	        // The handlers are attached before Init so they are in place for callbacks it raises.
	        // Each call adds them again, so repeated calls run each handler more than once.
	        PlayFabGoogleCloudMessaging._RegistrationCallback += OnGCMRegistraion;
	        PlayFabGoogleCloudMessaging._RegistrationReadyCallback += OnGCMReady;

	        PlayFabAndroidPlugin.Init(senderId);
	        PlayFabAndroidPlugin.UpdateRouting(true);
        }

	}
}
