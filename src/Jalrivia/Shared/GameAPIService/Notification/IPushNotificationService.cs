/*
 * Contract for setting up push notifications with a sender id.
 */
namespace Jalrivia.Shared.GameAPIService.Notification
{
	public interface IPushNotificationService
	{
		void InitializePushNotification(string senderId);
	}
}
