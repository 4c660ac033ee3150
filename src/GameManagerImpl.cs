/*
 * Keeps the persistent player profile and the current session's choices, and links gameplay to
 * local storage and to the social platforms. Awake makes the first instance the shared one and
 * loads settings. It then calls Load, which reads the binary profile or creates and saves a new
 * one, and starts sign-in. SelectWorld and SelectCar set up a run, StartGame copies the equipped
 * upgrade levels and heats the car, and SaveRide records coins, distances and the score when the
 * run ends. Changes to playerData reach disk only when Save rewrites the whole file, and several
 * methods take a save flag so callers can combine changes into one write. Temperatures are [steps,
 * timestamp] pairs that cool by one step per remote coolDownInterval seconds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using GooglePlayGames;

public class GameManagerImpl : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake and read by every static helper; while it is null the helpers return
	/// defaults or do nothing.
	/// </summary>
	[Obsolete]
	public static GameManagerImpl instance;

	public GameSettings settings;

	[NonSerialized]
	public World world;
	[NonSerialized]
	public GameObject car;
	[NonSerialized]
	public CarScript carScript;
	[NonSerialized]
	public PlayerData playerData;

	/// <summary>
	/// Levels for the four upgrade slots of the current run; StartGame overwrites them from the
	/// selected car's equipped levels.
	/// </summary>
	[NonSerialized]
	public int[] upgradeLevels = new int[] { 1, 1, 1, 1 };
	[NonSerialized]
	public bool playing = false;

	private string dataFilePath;
	/// <summary>
	/// Unix epoch in UTC; GetTimestamp counts seconds from it, so it must be set before any
	/// timestamp is taken.
	/// </summary>
	private DateTime epochStart;

	public static PlayerData PlayerData {
		get {
			return instance != null ? instance.playerData : null;
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;

			DontDestroyOnLoad(gameObject);

			// Settings must be loaded before Load, which reads jamsInitial and coinsInitial when
			// it has to create a new profile.
			settings = Resources.Load(GameSettings.file) as GameSettings;

			Load();

			if (AndroidHelper.isGooglePlayServicesAvailable) {
				PlayGamesPlatform.Activate();
			}

			// The callback may run after Awake returns; only a successful Game Center sign-in
			// copies the platform's underage flag, otherwise the false set below stays.
			Social.localUser.Authenticate((bool success) => {
				if (success && Social.Active is GameCenterPlatform) {
					GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
					playerData.underage = Social.localUser.underage;
				}
			});
			playerData.underage = false;

		} else if (instance != this) {
			// A later copy destroys its own object, so the first instance stays the only one.
			Destroy(gameObject);
		}
		epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	}

	public static bool IsPlayerUnderage() {
		return instance != null && instance.playerData.underage;
	}

	public static void SelectWorld(World world) {
		if (instance != null) {
			instance._SelectWorld(world);
		}
	}

	void _SelectWorld(World world) {
		this.world = world;
		PlayerPrefs.SetString("last_world", world.identifier);
	}

	public void SelectCar(GameObject prefab) {
		car = prefab;
		carScript = car.GetComponent<CarScript>();
		PlayerPrefs.SetString("last_vehicle", carScript.identifier);
	}

	public void SetUpgrade(int upgrade, int level) {
		upgradeLevels [upgrade] = level;
	}

	/// <summary>
	/// Needs a selected car and world. Copies the car's equipped levels for all four slots, adds
	/// one saved temperature step and returns the world's name.
	/// </summary>
	public string StartGame () {
		for (int i = 0; i < 4; i++) {
			upgradeLevels [i] = GetEquippedUpgradeLevel (carScript.identifier, i);
		}
		IncreaseTemperature (carScript.identifier);
		playing = true;
		return world.name;
	}

	public static void ShowLeaderboard(World world) {
		if (instance != null) {
			instance._ShowLeaderboard(world);
		}
	}

	void _ShowLeaderboard(World world) {
		if (Social.localUser.authenticated) {
			ShowLeaderboardUI(world.gameCenterLeaderboard, world.gameServicesLeaderboard, world.gameCircleLeaderboard);
		} else {
			Social.localUser.Authenticate((bool success) => {
				if (success) {
					ShowLeaderboardUI(world.gameCenterLeaderboard, world.gameServicesLeaderboard, world.gameCircleLeaderboard);
				}
			});
		}
	}

	/// <summary>
	/// Uses the id for the active platform if it is non-empty, otherwise the platform's generic
	/// leaderboard UI.
	/// </summary>
	void ShowLeaderboardUI(string gameCenter, string gameServices, string gameCircle) {
		if (Social.Active is GameCenterPlatform && gameCenter != null && gameCenter.Length > 0) {
			GameCenterPlatform.ShowLeaderboardUI(gameCenter, TimeScope.AllTime);
		} else if (Social.Active is PlayGamesPlatform && gameServices != null && gameServices.Length > 0) {
			PlayGamesPlatform.Instance.ShowLeaderboardUI(gameServices);
		} else {
			Social.ShowLeaderboardUI();
		}
	}

	/// <summary>
	/// Sends nothing for scores of zero or less or when not signed in; on a platform other than
	/// Game Center or Play Games the id stays null and nothing is sent.
	/// </summary>
	void ReportScore(long score, string gameCenter, string gameServices, string gameCircle) {
		if (score > 0 && Social.localUser.authenticated) {
			string id = null;
			if (Social.Active is GameCenterPlatform) {
				id = gameCenter;
			} else if (Social.Active is PlayGamesPlatform) {
				id = gameServices;
			}
			if (id != null && id.Length > 0) {
				Social.ReportScore(score, id, null);
			}
		}
	}

	/// <summary>
	/// Picks the id the same way as ReportScore; callers pass 100 to mark an achievement complete.
	/// </summary>
	void ReportProgress(double progress, string gameCenter, string gameServices, string gameCircle) {
		if (progress > 0 && Social.localUser.authenticated) {
			string id = null;
			if (Social.Active is GameCenterPlatform) {
				id = gameCenter;
			} else if (Social.Active is PlayGamesPlatform) {
				id = gameServices;
			}
			if (id != null && id.Length > 0) {
				Social.ReportProgress(id, progress, null);
			}
		}
	}

	public static bool premium {
		get {
			return instance != null ? instance.playerData.premium : false;
		}
	}

	/// <summary>
	/// Sets only the in-memory flag, which is written with the next Save.
	/// </summary>
	public static void SetPremium() {
		if (instance != null) {
			instance.playerData.premium = true;
		}
	}

	public void AddJams(int jams, bool save = true) {
		playerData.jams += jams;
		if (save) Save();
	}

	public static bool SpendJams(int jams, bool save = true) {
		return instance != null ? instance._SpendJams(jams, save) : false;
	}

	/// <summary>
	/// All or nothing: if the balance is short, nothing changes and false is returned.
	/// </summary>
	bool _SpendJams(int jams, bool save = true) {
		if (playerData.jams >= jams) {
			playerData.jams -= jams;
			if (save) Save();
			return true;
		}
		return false;
	}

	public static bool ConvertJams(int jams) {
		return instance != null ? instance._ConvertJams(jams) : false;
	}

	/// <summary>
	/// The spend skips its own Save, so the jam deduction and the coin credit are written together;
	/// with coinsPerJam 3750, converting 2 jams adds 7500 coins.
	/// </summary>
	bool _ConvertJams(int jams) {
		if (_SpendJams(jams, false)) {
			playerData.coins += jams * settings.coinsPerJam;
			Save();
			return true;
		}
		return false;
	}

	public void AddCoins(int coins, bool save = true) {
		playerData.coins += coins;
		if (save) Save();
	}

	/// <summary>
	/// Coins and distances are updated and saved first; only then is the ride sent to the server
	/// and reported as a score.
	/// </summary>
	public void SaveRide(string reason, int meters, int coins, int time) {
		playerData.coins += coins;
		string worldId = world.identifier;
		string vehicleId = car.GetComponent<CarScript>().identifier;
		// Bests are kept per world and per world-vehicle key, so world easyone with vehicle rusty
		// updates easyone and easyone-rusty, each only when meters beats the stored value (a
		// missing entry counts as 0).
		if (meters > GetBestDistance(worldId)) {
			playerData.bestDistances[worldId] = meters;
		}
        if (meters > GetBestDistance(worldId + "-" + vehicleId)) {
            playerData.bestDistances[worldId + "-" + vehicleId] = meters;
		}
        playerData.totalDistances[vehicleId] = GetTotalDistance(vehicleId) + meters;

        Save();

        ServerManager.instance.SendRide(playerData.guid, worldId, vehicleId, upgradeLevels, reason, meters, coins, time);

		ReportScore(meters, world.gameCenterLeaderboard, world.gameServicesLeaderboard, world.gameCircleLeaderboard);
	}

	public bool IsWorldUnlocked(World world) {
		return playerData.unlockedWorlds.Contains(world.identifier);
	}

	/// <summary>
	/// An already unlocked world returns true without charging. In either unlocked case the unlock
	/// achievement is reported as complete again, and short coins leave everything unchanged.
	/// </summary>
	public bool UnlockWorld(World world) {
		bool unlocked = false;
		if (IsWorldUnlocked(world)) {
			unlocked = true;
		} else if (world.price <= playerData.coins) {
			playerData.coins -= world.price;
			playerData.unlockedWorlds.Add(world.identifier);
			Save();
			unlocked = true;
		}
		if (unlocked) {
			ReportProgress(100, world.gameCenterUnlockAchievement, world.gameServicesUnlockAchievement, world.gameCircleUnlockAchievement);
		}
		return unlocked;
	}

	public static bool IsVehicleUnlocked(string vehicle) {
		if (instance != null) {
			return instance.playerData.unlockedVehicles.Contains(vehicle);
		}
		return false;
	}

	public bool UnlockVehicle(CarScript vehicle) {
		bool unlocked = false;
		if (IsVehicleUnlocked(vehicle.identifier)) {
			unlocked = true;
		} else if (vehicle.price <= playerData.coins) {
			playerData.coins -= vehicle.price;
			playerData.unlockedVehicles.Add(vehicle.identifier);
			Save();
			unlocked = true;
		}
		if (unlocked) {
			ReportProgress(100, vehicle.gameCenterUnlockAchievement, vehicle.gameServicesUnlockAchievement, vehicle.gameCircleUnlockAchievement);
		}
		return unlocked;
	}

	/// <summary>
	/// A vehicle without an entry is at level 1 in every slot; upgrade is a slot index from 0 to 3.
	/// </summary>
	public int GetEquippedUpgradeLevel(string vehicle, int upgrade) {
		if (playerData.equippedUpgradeLevels.ContainsKey(vehicle)) {
			return playerData.equippedUpgradeLevels[vehicle][upgrade];
		} else {
			return 1;
		}
	}

	public int GetAvailableUpgradeLevel(string vehicle, int upgrade) {
		if (playerData.availableUpgradeLevels.ContainsKey(vehicle)) {
			return playerData.availableUpgradeLevels[vehicle][upgrade];
		} else {
			return 1;
		}
	}

	/// <summary>
	/// If equipped is below available (a bought level was downgraded), re-equipping is free and not
	/// saved. Otherwise, below the max, the next level is bought, which raises available and saves.
	/// Example: equipped 3, available 3, max 5 pays the level-4 price and sets both to 4.
	/// </summary>
	public bool UpgradeUpgrade(string vehicle, int upgrade) {
		int equippedLevel = GetEquippedUpgradeLevel(vehicle, upgrade);
		int availableLevel = GetAvailableUpgradeLevel(vehicle, upgrade);

		int nextLevel = equippedLevel + 1;

		bool go = false;
		bool save = false;

		if (equippedLevel < availableLevel) {
			go = true;
		} else {
			// The max level and the price tier come from the selected carScript, not from the
			// vehicle string.
			int maxLevel = carScript.upgradeMaxLevels[upgrade];
			if (equippedLevel < maxLevel) {
				int price = GetUpgradePrice(vehicle, upgrade, nextLevel);
				if (price <= playerData.coins) {
					playerData.coins -= price;
					go = true;
					save = true;
				}
			}
		}
		if (go) {
			// Only a purchase raises the available level; a free re-equip stays within it.
			if (equippedLevel >= availableLevel) {
				SetAvailableUpgradeLevel(vehicle, upgrade, nextLevel);
			}
			SetUpgradeLevel(vehicle, upgrade, nextLevel, save);
			return true;
		}
		return false;
	}

	public int GetUpgradePrice(string vehicle, int upgrade, int level)
	{
		// GameSettings returns 0 for a tier outside 1 to 4 or a level outside 2 to 20.
		return settings.UpgradePrice(carScript.upgradePriceTiers[upgrade], level);
	}

	/// <summary>
	/// Stops at level 1 and keeps the available level, so UpgradeUpgrade can restore the level for
	/// free; the change is not saved here.
	/// </summary>
	public bool DowngradeUpgrade(string vehicle, int upgrade) {
		int equippedLevel = GetEquippedUpgradeLevel(vehicle, upgrade);
		if (equippedLevel > 1) {
			SetUpgradeLevel(vehicle, upgrade, equippedLevel - 1, false);
			return true;
		}
		return false;
	}

	void SetUpgradeLevel(string vehicle, int upgrade, int level, bool save) {
		if (!playerData.equippedUpgradeLevels.ContainsKey(vehicle)) {
			playerData.equippedUpgradeLevels[vehicle] = new int[] { 1, 1, 1, 1 };
		}
		playerData.equippedUpgradeLevels[vehicle][upgrade] = level;
		if (save) Save();
	}

	void SetAvailableUpgradeLevel(string vehicle, int upgrade, int level) {
		if (!playerData.availableUpgradeLevels.ContainsKey(vehicle)) {
			playerData.availableUpgradeLevels[vehicle] = new int[] { 1, 1, 1, 1 };
		}
		playerData.availableUpgradeLevels[vehicle][upgrade] = level;
	}

	/// <summary>
	/// Returns [steps, timestamp of the last step]. A missing entry or a fully cooled one gives a
	/// new [0, 0], and null means the selected car.
	/// </summary>
	public long[] GetTemperature(string vehicle = null) {
		if (vehicle == null) {
			vehicle = carScript.identifier;
		}
		if (playerData.temperatures.ContainsKey(vehicle)) {
			long[] temperature = playerData.temperatures[vehicle];
			// Whole elapsed intervals are removed and the timestamp moves by exactly those
			// intervals, so the remainder carries over. Example: [3, 1000], interval 600, now 2300
			// gives delta 1300, 2 steps, result [1, 2200]; from now 2800 all 3 steps are gone. The
			// remote interval must be positive.
			if (temperature[0] > 0) {
				int coolDownInterval = ServerManager.RemoteConfiguration.coolDownInterval;
				long delta = GetTimestamp() - temperature[1];
				long steps = delta / coolDownInterval;
				if (steps > 0) {
					if (temperature[0] <= steps) {
						temperature = new long[2];
					} else {
						// This edits the array stored in the dictionary in place; the reset above
						// makes a new array that is kept only if a caller writes it back.
						temperature[0] -= steps;
						temperature[1] += steps * coolDownInterval;
					}
				}
			}
			return temperature;
		} else {
			return new long[2];
		}
	}

	/// <summary>
	/// The first step after cooling starts the clock; later steps keep the timestamp, so cooling
	/// continues from the last step.
	/// </summary>
	public void IncreaseTemperature(string vehicle) {
		long[] temperature = GetTemperature(vehicle);
		if (temperature[0] == 0) {
			temperature[0] = 1;
			temperature[1] = GetTimestamp();
		} else {
			temperature[0] += 1;
		}
		playerData.temperatures[vehicle] = temperature;
		Save();
	}

	public static void CoolDown(string vehicle, bool save = true) {
		if (instance != null) {
			instance._CoolDown(vehicle, save);
		}
	}

	/// <summary>
	/// Removes one step, never below 0, without touching the timestamp; the result, including any
	/// cooling done by GetTemperature, is written back.
	/// </summary>
	void _CoolDown(string vehicle, bool save = true) {
		if (vehicle == null) {
			vehicle = carScript.identifier;
		}
		long[] temperature = GetTemperature(vehicle);
		if (temperature[0] > 0) {
			temperature[0] -= 1;
		}
		playerData.temperatures[vehicle] = temperature;
		if (save) {
			Save();
		}
	}

	/// <summary>
	/// A null key means the current world; with no world or no entry the result is 0.
	/// </summary>
	public int GetBestDistance(string key = null) {
		if (key == null && world != null) {
			key = world.identifier;
		}
		if (key != null && playerData.bestDistances.ContainsKey(key)) {
			return playerData.bestDistances[key];
		}
		return 0;
	}

	public long GetTotalDistance(string vehicle = null) {
		if (vehicle == null) {
			vehicle = carScript.identifier;
		}
		if (playerData.totalDistances.ContainsKey(vehicle)) {
			return playerData.totalDistances[vehicle];
		}
		return 0;
	}

	/// <summary>
	/// Seconds until the next free gift, never below 0; an interval of 3600 with the last gift 1000
	/// seconds ago gives 2600.
	/// </summary>
	public long freeGiftWaitTime {
		get {
			long remaining = ServerManager.RemoteConfiguration.freeGiftInterval - (GetTimestamp() - playerData.lastFreeGiftTimestamp);
			return remaining > 0 ? remaining : 0;
		}
	}

	public void ConsumeFreeGift(int jams) {
		playerData.lastFreeGiftTimestamp = GetTimestamp();
		AddJams(jams);
	}

	public void SetVersionRated() {
		playerData.ratedGame = true;
		playerData.lastRatedVersion = Application.version;
		Save();
	}

	/// <summary>
	/// Overwrites the file at dataFilePath, which Load sets, so Save must not run before Load.
	/// </summary>
	public void Save() {
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		using FileStream file = File.Create(dataFilePath);
		binaryFormatter.Serialize(file, playerData);
		file.Close();
	}

	public void Load() {
		dataFilePath = Utility.DataFilePath("data");
		if (File.Exists(dataFilePath)) {
			FileStream file = File.Open(dataFilePath, FileMode.Open);
			try {
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Binder = new PlayerDataBinder();
				// The binder limits which types the stream may name; any other type throws
				// SerializationException.
				playerData = (PlayerData) binaryFormatter.Deserialize(file);
				playerData.FixLegacyData();
			} catch (SerializationException) {
			}
			file.Close();
		}

		// A new profile gets a random guid and the starting jams and coins from settings, and is
		// written at once.
		if (playerData == null) {
			playerData = new PlayerData();
			playerData.guid = Guid.NewGuid();
			playerData.jams = settings.jamsInitial;
			playerData.coins = settings.coinsInitial;
			Save();
		}
	}

	public long GetTimestamp() {
		return (long) (DateTime.UtcNow - epochStart).TotalSeconds;
	}

	// Resolves only the types that make up PlayerData and its collections.
	private sealed class PlayerDataBinder : SerializationBinder {
		/// <summary>
		/// The type must resolve and pass IsAllowed; otherwise this throws, and Load catches it.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName) {
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null || !IsAllowed(type)) {
				throw new SerializationException("Unexpected type in player data: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Arrays and List, Dictionary and KeyValuePair pass only if every element or argument type
		/// passes, checked recursively. The last rule admits core-library string comparers, such as
		/// the one a Dictionary stores with its entries.
		/// </summary>
		static bool IsAllowed(Type type) {
			if (type.IsArray) {
				return IsAllowed(type.GetElementType());
			}
			if (type == typeof(PlayerData) || type.IsPrimitive || type == typeof(string) || type == typeof(Guid)) {
				return true;
			}
			if (type.IsGenericType) {
				Type definition = type.GetGenericTypeDefinition();
				if (definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)) {
					foreach (Type argument in type.GetGenericArguments()) {
						if (!IsAllowed(argument)) return false;
					}
					return true;
				}
			}
			return type.Assembly == typeof(object).Assembly && typeof(IEqualityComparer<string>).IsAssignableFrom(type);
		}
	}
}

/// <summary>
/// BinaryFormatter writes the whole object; temperatures map a vehicle to [steps, timestamp].
/// </summary>
[Serializable]
public class PlayerData {
	public Guid guid;
	public long playerId;
	public bool premium;
	public bool underage;
	public int coins;
	public int jams;
	public List<string> unlockedWorlds;
	public List<string> unlockedVehicles;
	public Dictionary<string, int[]> equippedUpgradeLevels;
	public Dictionary<string, int[]> availableUpgradeLevels;
	public Dictionary<string, long[]> temperatures;
	public Dictionary<string, int> bestDistances;
	public Dictionary<string, long> totalDistances;
	public long lastFreeGiftTimestamp;
	[System.Obsolete][NonSerialized]
	public long lastDailyGiftTimestamp;
	public bool ratedGame;
	public string lastRatedVersion;

	public PlayerData() {
		SetDefaults();
	}

	/// <summary>
	/// BinaryFormatter does not run the constructor, so this fills any collection that is absent
	/// from the stream.
	/// </summary>
	[OnDeserialized()]
	internal void SetDefaults(StreamingContext context) {
		SetDefaults();
	}

	/// <summary>
	/// Acts only while the old id is unlocked and the new one is not, so later runs do nothing.
	/// Only available levels are copied; equipped levels are not.
	/// </summary>
	internal void FixLegacyData() {
		if (unlockedVehicles.Contains("oldjohny") && !unlockedVehicles.Contains("oldjohnny")) { // was spelled with a 'y'
			unlockedVehicles.Add("oldjohnny");
			int[] levels = availableUpgradeLevels.ContainsKey("oldjohnny") ? availableUpgradeLevels["oldjohnny"] : new int[] { 1, 1, 1, 1 };
			int[] legacyLevels = availableUpgradeLevels.ContainsKey("oldjohny") ? availableUpgradeLevels["oldjohny"] : new int[] { 1, 1, 1, 1 };
			for (int i = 0; i < levels.Length; i++) {
				levels[i] = legacyLevels[i]; // copy levels
			}
			availableUpgradeLevels["oldjohnny"] = levels;
		}
	}

	/// <summary>
	/// A collection is created only when it is null, so loaded values are kept.
	/// </summary>
	void SetDefaults() {
		if (unlockedWorlds == null) {
			unlockedWorlds = new List<string>();
			unlockedWorlds.Add("easyone"); // purchased by default
		}
		if (unlockedVehicles == null) {
			unlockedVehicles = new List<string>();
			unlockedVehicles.Add("rusty"); // purchased by default
		}
		if (equippedUpgradeLevels == null) {
			equippedUpgradeLevels = new Dictionary<string, int[]>();
		}
		if (availableUpgradeLevels == null) {
			availableUpgradeLevels = new Dictionary<string, int[]>();
		}
		if (temperatures == null) {
			temperatures = new Dictionary<string, long[]>();
		}
		if (bestDistances == null) {
			bestDistances = new Dictionary<string, int>();
		}
		if (totalDistances == null) {
			totalDistances = new Dictionary<string, long>();
		}
	}
}
