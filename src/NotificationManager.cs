/*
 * Static calls go through ManagerWrapper to one persistent NotificationManagerImpl. Init starts
 * OneSignal, and once ids arrive it stores the user id and registers the device. Register
 * schedules a push for when the free gift is ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : ManagerWrapper<NotificationManagerImpl, NotificationManagerImpl> {

	public NotificationManager() { }

	public static void Init() {
		instance.Init();
	}

	public static void Register() {
		instance.Register();
	}
}

public class NotificationManagerImpl : MonoBehaviour {

	string userID;

	public void Init() {
		OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification, false);
		OneSignal.GetIdsAvailable(IdsAvailable);
	}

	/// <summary>
	/// userID is set only by the IdsAvailable callback; the send time is now plus the remaining
	/// gift wait, in universal sortable format.
	/// </summary>
	public void Register() {
		OneSignal.PostNotification(new Dictionary<string, object> {
			{ "contents", new Dictionary<string, string> { { "en", "Your free gift is waiting!" } } },
			{ "include_player_ids", new List<string> { userID } },
			{ "send_after", System.DateTime.UtcNow.AddSeconds(GameManager.freeGiftWaitTime).ToString("u") }
		});
	}

	void IdsAvailable(string userID, string pushToken) {
		this.userID = userID;
		ServerManager.RegisterDevice(userID, pushToken);
	}

	public void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) {
		return;
	}
}
