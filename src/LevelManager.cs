/*
 * Runs one ride in a level scene. Awake measures the track up to the first child's position and
 * spawns the selected car, or the test car, with its upgrade levels. It also places the coins and
 * links the camera. Start loads the UI scene additively. Each Update passes the UI's inputs to the
 * car, tracks the farthest distance and feeds the HUD. When the ride ends by finishing, crashing
 * or running out of fuel, GameOver follows after three seconds, freezes time, shows the result and
 * saves the ride.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// A car 100 units right of startPosition has travelled 150 m.
	/// </summary>
	public const float metersPerUnit = 1.5f;

	public Vector3 startPosition = Vector3.zero;

	UIScript ui;

	[NonSerialized]
	public Vector3 endPosition;
	[NonSerialized]
	public float length;

	public Vector2 gravity = new Vector2(0, -9.81f);

	public Color particleColor;

	public CoinSpawner coinSpawner;
	public int targetCoinValue;

	public GameObject camera;

	GameObject car;
	CarScript carScript;
	Transform playerTransform;
	float engineAudioPitch = 1.0f;

	bool go = false;
	bool stop = false;
	float meters = 0;
	int coins = 0;
	bool finished = false;
	float timeout;

	public AudioClip coinAudioClip;
	public AudioClip fuelCanAudioClip;
	public AudioClip deadAudioClip;
	public AudioSource sfxAudioSource;
	public AudioSource engineAudioSource;

	public GameObject testCarPrefab;
	public Vector3 testPosition = new Vector3(2, 0, 0);
	public int[] testUpgradeLevels = new int[] { 1, 1, 1, 1 };

	CameraScript cameraScript;
	SceneLoader sceneLoader;

	public bool playing {
		get;
		internal set;
	}

	public bool paused {
		get;
		internal set;
	}

	void Awake() {
		endPosition = transform.GetChild(0).position;
		length = PositionInMeters(endPosition.x);

		// Time scale and audio pause are global and may still be frozen by Pause or GameOver from
		// the previous level, so they are reset here.
		Time.timeScale = 1.0f;
		AudioListener.pause = false;
		playing = true;
		paused = false;

		GameObject prefab;
		Vector3 atPosition;
		int[] upgradeLevels;
		// With no vehicle chosen, the scene runs on its own with the test prefab, position and
		// levels.
		if (GameManager.vehicle == null) {
			GameManager.SelectVehicle(prefab = testCarPrefab);
			atPosition = testPosition;
			upgradeLevels = testUpgradeLevels;
		} else {
			prefab = GameManagerImpl.instance.car;
			atPosition = startPosition;
			upgradeLevels = GameManagerImpl.instance.upgradeLevels;
		}
		car = Instantiate(prefab, atPosition, Quaternion.identity);
		carScript = car.GetComponent<CarScript>();
		// upgradeLevels must hold at least four entries.
		carScript.SetUpgradeLevels(upgradeLevels[0], upgradeLevels[1], upgradeLevels[2], upgradeLevels[3]);
		carScript.SetParticleColor(particleColor);

		if (coinSpawner != null) {
			World world = GameManager.world;
			// The easyone world takes its coin total from remote configuration instead of
			// targetCoinValue.
			if (world != null && world.identifier == "easyone") {
				coinSpawner.Spawn(this, ServerManager.RemoteConfiguration.easyOneCoins);
			} else {
				coinSpawner.Spawn(this, targetCoinValue);
			}
		}

		cameraScript = camera.GetComponent<CameraScript>();
		cameraScript.player = carScript.player;
		cameraScript.endPosition = endPosition;

		sceneLoader = FindObjectOfType<SceneLoader>();

		playerTransform = carScript.player.transform;
	}

	void Start() {
		StartCoroutine(LoadUI());
		Physics2D.gravity = gravity;
		AdManager.Fetch("refuel");
		AdManager.Fetch("game-over");
		AudioManager.musicMode = MusicMode.Play;
		StartCoroutine(ShowScene());
	}

	IEnumerator LoadUI() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("GameUI", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		// An additive LoadScene finishes on the next frame, so the UI is looked up after one
		// yield; until then ui is null and Update skips it.
		yield return null;
		ui = GameObject.FindGameObjectWithTag("EventSystem").GetComponent<UIScript>();
		ui.levelManager = this;
		if (GameManagerImpl.instance != null) {
			ui.bestProgress = GameManagerImpl.instance.GetBestDistance() / length;
		}
	}

	IEnumerator ShowScene() {
		yield return new WaitForSeconds(1f);
		foreach (SleepingObject obj in FindObjectsOfType<SleepingObject>()) {
			obj.Sleep();
		}
		if (sceneLoader != null) {
			sceneLoader.Hide();
		}
	}

	public void Pause() {
		paused = true;
		AudioManager.musicMode = MusicMode.Paused;
		AudioListener.pause = true;
		Time.timeScale = 0;
	}

	public void Resume() {
		paused = false;
		AudioManager.musicMode = MusicMode.Play;
		AudioListener.pause = false;
		Time.timeScale = 1;
	}

	public void Menu() {
		sceneLoader.LoadScene("Main");
	}

	public void OnFuelCanCollected() {
		Refuel();
		sfxAudioSource.PlayOneShot(fuelCanAudioClip);
	}

	public void Refuel() {
		carScript.Refuel();
	}

	public void OnCoinCollected(int value) {
		coins += value;
		sfxAudioSource.PlayOneShot(coinAudioClip);
	}

	public void GameOver() {
		AudioManager.musicMode = MusicMode.Finished;
		AudioListener.pause = true;
		Time.timeScale = 0;
		playing = false;

		// The checks run in order, so a finished ride counts as finish even if the driver is also
		// down.
		string title, reason;
		if (finished) {
			title = "FINISHED";
			reason = "finish";
		} else if (carScript.driverDown) {
			title = "WASTED";
			reason = "death";
		} else if (carScript.outOfFuel) {
			title = "OUT OF FUEL";
			reason = "fuel";
		} else {
			title = "YOU GAVE UP";
			reason = "gaveup";
		}

		ui.GameDidEnd(title);
		// A ride with no coins removes one temperature step without saving; SaveRide then writes
		// it.
		if (coins == 0) {
			GameManagerImpl.CoolDown(null, false);
		}

		GameManagerImpl.instance.SaveRide(reason, (int) meters, coins, (int) Time.timeSinceLevelLoad);
	}

	void Update () {
		if (ui) {
			go = ui.go;
			stop = ui.stop;
		}

		bool stateChanged;
		// After the ride ends, the car gets no input and the timeout counts down; GameOver runs
		// only once because it clears playing.
		if (finished || carScript.driverDown || carScript.outOfFuel) {
			carScript.go = false;
			carScript.stop = false;
			
			if ((timeout -= Time.deltaTime) <= 0 && playing) {
				GameOver();
			}
			stateChanged = false;

		} else {
			carScript.go = go;
			carScript.stop = stop;
			// Reset every frame while driving, so the delay is always a full 3 seconds from the
			// end.
			timeout = 3;
			
			stateChanged = go || stop;
		}

		// Pitch rises 2 per second while accelerating or braking, falls 1 per second otherwise,
		// and stays between 1 and 3.
		if (stateChanged) {
			engineAudioPitch += Time.deltaTime * 2;
		} else {
			engineAudioPitch -= Time.deltaTime * 1;
		}
		engineAudioPitch = Mathf.Clamp(engineAudioPitch, 1.0f, 3.0f);
		engineAudioSource.pitch = engineAudioPitch;

		float progress = PositionInMeters(playerTransform.position.x);
		// Distance only grows and is capped at length; crossing endPosition marks the level
		// finished.
		if (progress > meters) {
			meters = (progress < length ? progress : length);
			if (playerTransform.position.x > endPosition.x) {
				finished = true;
				cameraScript.finished = true;
			}
		}

		if (ui) {
			ui.meters = (int)meters;
			ui.progress = meters / length;
			ui.coins = coins;
			ui.fuel = carScript.remainingFuel;
			ui.fuelLow = carScript.remainingFuel < (carScript.fuelConsumptionActive * 3);
			ui.speed = carScript.speed;
		}
	}

	public float PositionInMeters(float x) {
		return (x - startPosition.x) * metersPerUnit;
	}

	// Visuals only
	void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.TransformPoint(startPosition), 0.5f);

		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.TransformPoint(testPosition), 0.5f);
	}
}
