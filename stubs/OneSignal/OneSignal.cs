// Stands in for the OneSignal push SDK: the device's ids are generated once, and posted notifications are kept.
using System;
using System.Collections.Generic;

public class OneSignal {

	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
	public delegate void IdsAvailable(string userId, string pushToken);

	/// <summary>This device's ids.</summary>
	public static readonly string userId = Guid.NewGuid().ToString();
	public static readonly string pushToken = Guid.NewGuid().ToString("N");

	/// <summary>Every notification posted, in order.</summary>
	public static readonly List<Dictionary<string, object>> notifications = new List<Dictionary<string, object>>();

	public static void Init(string appId, string googleProjectNumber, NotificationReceived handler, bool autoRegister) {
	}

	public static void GetIdsAvailable(IdsAvailable callback) {
		callback(userId, pushToken);
	}

	public static void PostNotification(Dictionary<string, object> data) {
		notifications.Add(data);
	}
}
