using UnityEngine;
using System;

/// <summary>
/// Jams store panel: opens when a purchase waits for jams, and retries it each time a bought pack
/// arrives, closing once it succeeds.
/// </summary>
public class StoreScript : MonoBehaviour {

	private Func<bool> func;

	/// <summary>
	/// Runs func; when it fails for want of jams, the store opens and keeps it waiting.
	/// </summary>
	public void Try(int jams, Func<bool> func) {
		if (!func() && GameManager.jams < jams) {
			this.func = func;
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Called by the buy buttons with the store's product id.
	/// </summary>
	public void Buy(string product) {
		StoreManager.instance.Buy(product, (success) => {
			if (success && func != null && func()) {
				gameObject.SetActive(false);
			}
		});
		AudioManager.PlayClick();
	}

	/// <summary>
	/// Closing the store drops what was waiting, so a later purchase does not run it.
	/// </summary>
	void OnDisable() {
		func = null;
	}
}
