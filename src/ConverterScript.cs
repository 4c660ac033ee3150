/*
 * Covers a coin shortfall with jams. Open works out how many jams close the gap and shows the
 * dialog, and Convert hands that amount to the store. On a successful conversion it closes the
 * dialog and runs the saved callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Analytics;

public class ConverterScript : MonoBehaviour {

	public Text jamsText;

	public StoreScript storeScript;

	private int jams;

	private Action<bool> callback;

	public void Open(int coins, Action<bool> callback)
	{
		Analytics.CustomEvent("converter.open", null);

		int coinsPerJam = GameManager.settings.coinsPerJam;
		int delta = coins - GameManager.coins;
		// Rounds the shortfall up: at 25 coins per jam, a gap of 60 gives 2 with 10 left over, so
		// jams becomes 3.
		jams = delta / coinsPerJam;
		if (delta % coinsPerJam > 0) {
			jams += 1;
		}

		jamsText.text = jams.ToString();

		this.callback = callback;

		gameObject.SetActive(true);
	}

	public void Convert()
	{
		Analytics.CustomEvent("converter.convert", null);
		storeScript.Try(jams, () => {
			if (GameManagerImpl.ConvertJams(jams))
			{
				gameObject.SetActive(false);
				callback(true);
				return true;
			}
			return false;
		});

		AudioManager.PlayClick();
	}

	/// <summary>
	/// Runs func at once. If func fails, opens the converter for price and reruns func after a
	/// successful conversion.
	/// </summary>
	public void Try(int price, System.Func<bool> func) {
		if (!func()) {
			Open(price, (success) =>{
				func();
			});
		}
	}
}
