/*
 * Each time it is enabled, shows the free gift amount from remote configuration and offers to
 * double it through an ad. The amount it holds when disabled is granted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class FreeGiftScript : MonoBehaviour {

	public Text jamsText;

	public Button doubleButton;

	private int	jams;

	void OnEnable() {
		jams = ServerManager.RemoteConfiguration.freeGift;
		jamsText.text = jams.ToString();
		doubleButton.gameObject.SetActive(false);
		AdManager.Fetch("free-gift");
		Analytics.CustomEvent("freeGift.show", null);
		ServerManager.LogEvent("freeGift.show");
		doubleButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Grants whatever jams holds at this moment, so a doubling that lands before the panel closes
	/// is included.
	/// </summary>
	void OnDisable() {
		GameManager.ConsumeFreeGift(jams);
		NotificationManager.Register();
		ServerManager.LogEvent("freeGift.consume");
	}

	public void WatchAd()
	{
		if (AdManager.IsAvailable("free-gift")) {
			AdManager.Show("free-gift", (state) => {
				if (state == AdManager.State.Completed) {
					doubleReward();
				}
			});
		} else {
			AdManager.Show("static", null);
			doubleReward();
		}
		Analytics.CustomEvent("freeGift.double", null);
		ServerManager.LogEvent("freeGift.double");
	}

	private void doubleReward()
	{
		jams = jams * 2;
		jamsText.text = jams.ToString ();
		doubleButton.gameObject.SetActive (false);
	}
}
