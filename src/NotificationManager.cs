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

	public void Init() {
		// Registers for OneSignal; device ids are forwarded to the server once available.
		OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification, false);
		OneSignal.GetIdsAvailable(IdsAvailable);
	}

	public void Register() {
	}

	void IdsAvailable(string userID, string pushToken) {
		ServerManager.RegisterDevice(userID, pushToken);
	}

	public void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) {
		return;
	}
}
