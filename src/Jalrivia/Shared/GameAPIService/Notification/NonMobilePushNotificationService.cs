/*
 * Push notification service for platforms without push support: initialization only logs that
 * nothing is implemented and registers nothing.
 */
#region

using Jalrivia.Shared.Base;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

#endregion

namespace Jalrivia.Shared.GameAPIService.Notification
{
    internal class NonMobilePushNotificationService : BaseMonoBehaviour, IPushNotificationService
    {
        public void InitializePushNotification(string senderId)
        {
            D.Log("No notification implemented for this service.");
        }
    }
}
