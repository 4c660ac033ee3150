using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The ride's HUD on the GameUI scene: shows what LevelManager writes each frame and passes the
/// pedals, arrow keys and buttons back to it.
/// </summary>
public class UIScript : MonoBehaviour {

	[NonSerialized]
	public LevelManager levelManager;
	[NonSerialized]
	public float bestProgress;
	[NonSerialized]
	public int meters;
	[NonSerialized]
	public float progress;
	[NonSerialized]
	public int coins;
	[NonSerialized]
	public float fuel = 1;
	[NonSerialized]
	public bool fuelLow;
	[NonSerialized]
	public float speed;
	[NonSerialized]
	public bool go;
	[NonSerialized]
	public bool stop;

	public Text metersText;
	public Text coinsText;
	public FuelGaugeScript fuelGauge;
	public GameObject fuelLowWarning;
	public SpeedometerScript speedometer;
	public Image progressImage;
	public Image bestProgressImage;

	public GameObject pausePanel;
	public Button refuelAdButton;
	public Button refuelJamsButton;
	public Text refuelJamsText;

	public GameObject gameOverPanel;
	public Text titleText;
	public Text gameOverMetersText;
	public Text gameOverCoinsText;
	public Button gameOverAdButton;

	bool goPressed;
	bool stopPressed;
	bool ended;

	void Awake() {
		refuelJamsText.text = GameManager.settings.jamsRefuel.ToString();
	}

	void Update() {
		go = goPressed || Input.GetKey(KeyCode.RightArrow);
		stop = stopPressed || Input.GetKey(KeyCode.LeftArrow);

		metersText.text = meters + " m";
		coinsText.text = coins.ToString();
		fuelGauge.value = fuel;
		fuelLowWarning.SetActive(fuelLow);
		speedometer.speed = speed;
		speedometer.trip = meters;
		progressImage.fillAmount = progress;
		bestProgressImage.fillAmount = bestProgress;

		// Refuelling is offered while the tank is low, up to the end of the ride.
		bool offerRefuel = fuelLow && !ended;
		refuelAdButton.gameObject.SetActive(offerRefuel && AdManager.IsAvailable("refuel"));
		refuelJamsButton.gameObject.SetActive(offerRefuel);
	}

	/// <summary>
	/// Called by the gas pedal when pressed (true) and released (false).
	/// </summary>
	public void GoPressed(bool pressed) {
		goPressed = pressed;
	}

	/// <summary>
	/// Called by the brake pedal when pressed (true) and released (false).
	/// </summary>
	public void StopPressed(bool pressed) {
		stopPressed = pressed;
	}

	public void Pause() {
		// An ended ride stays ended: GiveUp from its pause would save it again.
		if (ended) return;
		levelManager.Pause();
		pausePanel.SetActive(true);
	}

	public void Resume() {
		levelManager.Resume();
		pausePanel.SetActive(false);
	}

	public void GiveUp() {
		pausePanel.SetActive(false);
		levelManager.GameOver();
	}

	/// <summary>
	/// Leaving for the menu shows the interstitial fetched at the ride's end, when one is at hand.
	/// </summary>
	public void Menu() {
		if (AdManager.IsAvailable("interstitial")) {
			AdManager.Show("interstitial");
		}
		levelManager.Menu();
	}

	public void RefuelByAd() {
		AdManager.Show("refuel", (state) => {
			if (state == AdManager.State.Completed) {
				levelManager.Refuel();
			}
		});
	}

	public void RefuelByJams() {
		if (GameManagerImpl.SpendJams(GameManager.settings.jamsRefuel)) {
			levelManager.Refuel();
		}
	}

	public void GameDidEnd(string title) {
		ended = true;
		titleText.text = title;
		gameOverMetersText.text = meters + " m";
		gameOverCoinsText.text = coins.ToString();
		gameOverAdButton.gameObject.SetActive(AdManager.IsAvailable("game-over"));
		gameOverPanel.SetActive(true);
		AdManager.Fetch("interstitial");
	}

	/// <summary>
	/// The game-over ad, watched to the end, adds GameSettings.rewardGameOver coins.
	/// </summary>
	public void WatchGameOverAd() {
		AdManager.Show("game-over", (state) => {
			if (state == AdManager.State.Completed) {
				gameOverAdButton.gameObject.SetActive(false);
				GameManager.AddCoins(GameManager.settings.rewardGameOver);
			}
		});
	}
}
