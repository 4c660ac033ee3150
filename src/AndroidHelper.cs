using UnityEngine;

/// <summary>
/// What the Android platform reports about the device and the store that installed the game; false
/// off Android.
/// </summary>
public static class AndroidHelper {

	public static bool isGooglePlayServicesAvailable {
		get { return Application.platform == RuntimePlatform.Android && Application.installerName == "com.android.vending"; }
	}

	public static bool installedFromAmazonAppstore {
		get { return Application.platform == RuntimePlatform.Android && Application.installerName == "com.amazon.venezia"; }
	}

	public static bool isAndroidTV {
		get { return Application.platform == RuntimePlatform.Android && SystemInfo.deviceType == DeviceType.Console; }
	}
}
