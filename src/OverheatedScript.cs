/*
 * Runs the cool-down dialog for an overheated vehicle. Open stores the caller's callback, points
 * the gauge at the vehicle, and shows the ad button only when a cool-down ad is ready. The player
 * clears the heat either by finishing an ad or by paying the jam price from settings through
 * storeScript.Try. Both paths close the dialog and call the callback with true.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class OverheatedScript : MonoBehaviour {
    public TemperatureGaugeScript temperatureGauge;
    public Button watchAdButton;
    public Text jamsText;
    public StoreScript storeScript;

    private int jams;
    private Action<bool> callback;

    private void Awake() {
        jams = GameManager.settings.jamsCoolDown;

        jamsText.text = jams.ToString();
    }

    public void Open(string vehicle, Action<bool> callback) {
        this.callback = callback;
        temperatureGauge.vehicle = vehicle;

        watchAdButton.gameObject.SetActive(AdManager.IsAvailable("cool-down"));

        ServerManager.LogEvent("overheated.show", "vehicle", vehicle);
        Analytics.CustomEvent("overheated.show");

        gameObject.SetActive(true);
    }

    public void WatchAd() {
        ServerManager.LogEvent("overheated.cooldown", "tag", "ad");
        Analytics.CustomEvent("overheated.cooldown.ad");
        AdManager.Show("cool-down", (state) => {
            // Only a completed ad cools the vehicle; other states leave the dialog open.
            if (state == AdManager.State.Completed) {
                CoolDown();
            }
        });
        AudioManager.PlayClick();
    }

    public void UseJams() {
        ServerManager.LogEvent("overheated.cooldown", "tag", "jams");
        Analytics.CustomEvent("overheated.cooldown.jams");
        // Try receives the price and a function that reports whether the jams were spent, and
        // cooling happens only when spending succeeds.
        storeScript.Try(jams, () => {
            if (GameManagerImpl.SpendJams(jams, false)) {
                CoolDown();
                return true;
            }
            return false;
        });
        AudioManager.PlayClick();
    }

    private void CoolDown() {
        gameObject.SetActive(false);
        callback(true);
    }
}
