using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.Unity;

/// <summary>
/// The game's client of its server: the player's number, the remote configuration, rides, events,
/// the device, Facebook sign-in, invites, friend rewards and the friends' boards. Requests are JSON
/// posted (or got) at paths under serverUrl.
/// </summary>
public class ServerManager : MonoBehaviour {

	public static ServerManager instance;

	/// <summary>
	/// The server's base address, without a trailing slash; set on the prefab.
	/// </summary>
	public string serverUrl;

	static RemoteConfiguration _remoteConfiguration;
	static Device pendingDevice;
	static readonly Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };

	Dictionary<string, Leaderboard> leaderboards = new Dictionary<string, Leaderboard>();
	Dictionary<string, Sprite> pictures = new Dictionary<string, Sprite>();

	#region Messages
	[Serializable]
	class Player {
		public string guid;
		public long playerId;
	}

	[Serializable]
	class Ride {
		public string guid, world, vehicle;
		public int[] upgradeLevels;
		public string reason;
		public int meters, coins, time;
	}

	[Serializable]
	class EventProperty {
		public string key, value;
	}

	[Serializable]
	class Event {
		public string guid, type;
		public int value;
		public EventProperty[] properties;
	}

	[Serializable]
	class Device {
		public string guid, userId, pushToken;
	}

	[Serializable]
	class FacebookLink {
		public string guid, facebookId, name;
	}

	[Serializable]
	class Invitation {
		public string guid;
		public string[] facebookIds;
	}

	[Serializable]
	class Reward {
		public string guid, uuid, firstName;
	}

	[Serializable]
	class RewardList {
		public Reward[] rewards;
	}
	#endregion

	void Awake() {
		// The first instance survives scene loads; later copies destroy themselves.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
			if (pendingDevice != null) SendPendingDevice();
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}

	static string guid {
		get { return GameManager.playerUuid.ToString(); }
	}

	/// <summary>
	/// Registers the player, whose number the server answers, fetches the remote configuration and
	/// initializes Facebook.
	/// </summary>
	public static void Init() {
		Request("/players", new Player { guid = guid }, text => {
			GameManagerImpl.PlayerData.playerId = JsonUtility.FromJson<Player>(text).playerId;
			GameManagerImpl.instance.Save();
		});
		// A new run holds the defaults until the server answers, not an earlier run's answer.
		_remoteConfiguration = null;
		Request("/configuration", null, text => _remoteConfiguration = JsonUtility.FromJson<RemoteConfiguration>(text));
		FB.Init();
	}

	/// <summary>
	/// Never null: defaults (GameSettings' values where it has them) until the server answers.
	/// </summary>
	public static RemoteConfiguration RemoteConfiguration {
		get {
			if (_remoteConfiguration == null) {
				GameSettings settings = GameManager.settings;
				_remoteConfiguration = new RemoteConfiguration {
					coolDownInterval = (int) settings.coolDownInterval,
					freeGiftInterval = 86400,
					freeGift = settings.jamsDailyGift,
					easyOneCoins = 5000,
					adsInterstitialInterval = 3,
					adsGameOverRewardProbability = settings.probabilityGameOver,
					ratingAsk = true,
					ratingThreshold = 4
				};
			}
			return _remoteConfiguration;
		}
	}

	/// <summary>
	/// Posts body as JSON to the path (or gets the path when body is null) and hands the answer's
	/// text to done. Nothing is sent while no ServerManager exists.
	/// </summary>
	static void Request(string path, object body, Action<string> done = null) {
		if (instance != null) {
			instance.StartCoroutine(instance._Request(path, body, done));
		}
	}

	IEnumerator _Request(string path, object body, Action<string> done) {
		WWW www = body == null ? new WWW(serverUrl + path) : new WWW(serverUrl + path, Encoding.UTF8.GetBytes(JsonUtility.ToJson(body)), headers);
		yield return www;
		if (www.error != null) {
			Debug.LogWarning("Server " + path + ": " + www.error);
		} else if (done != null) {
			done(www.text);
		}
	}

	public void SendRide(Guid guid, string world, string vehicle, int[] upgradeLevels, string reason, int meters, int coins, int time) {
		Request("/rides", new Ride { guid = guid.ToString(), world = world, vehicle = vehicle, upgradeLevels = upgradeLevels, reason = reason, meters = meters, coins = coins, time = time });
		// The boards kept so far may now be out of date.
		leaderboards.Clear();
	}

	#region Events
	public static void LogEvent(string type) {
		LogEvent(type, 0, null);
	}

	public static void LogEvent(string type, string key, string value) {
		LogEvent(type, 0, new Dictionary<string, object> { { key, value } });
	}

	public static void LogEvent(string type, int value, Dictionary<string, object> properties = null) {
		Event e = new Event { guid = guid, type = type, value = value };
		if (properties != null) {
			e.properties = properties.Select(p => new EventProperty { key = p.Key, value = Convert.ToString(p.Value) }).ToArray();
		}
		Request("/events", e);
	}
	#endregion

	/// <summary>
	/// Push ids may come before any ServerManager exists; they are then sent once one does.
	/// </summary>
	public static void RegisterDevice(string userId, string pushToken) {
		pendingDevice = new Device { userId = userId, pushToken = pushToken };
		if (instance != null) instance.SendPendingDevice();
	}

	void SendPendingDevice() {
		pendingDevice.guid = guid;
		Request("/devices", pendingDevice);
		pendingDevice = null;
	}

	#region Friends
	/// <summary>
	/// Calls back once for each of the player's pending friend rewards.
	/// </summary>
	public static void RequestReward(Action<string, string> callback) {
		Request("/rewards?guid=" + guid, null, text => {
			foreach (Reward reward in JsonUtility.FromJson<RewardList>(text).rewards) {
				callback(reward.firstName, reward.uuid);
			}
		});
	}

	public static void ConsumeReward(string uuid) {
		Request("/rewards/consume", new Reward { guid = guid, uuid = uuid });
	}

	public static bool FacebookAvailable {
		get { return FB.IsInitialized; }
	}

	public bool loggedIn {
		get { return FB.IsLoggedIn; }
	}

	/// <summary>
	/// Signs in to Facebook, then links the player's Facebook id and first name on the server.
	/// </summary>
	public void Login() {
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result => {
			if (FB.IsLoggedIn) {
				FB.API("/me?fields=first_name", HttpMethod.GET, me => {
					Request("/facebook", new FacebookLink { guid = guid, facebookId = AccessToken.CurrentAccessToken.UserId, name = (string) me.ResultDictionary["first_name"] });
				});
			}
		});
	}

	/// <summary>
	/// Sends an app request; the ids invited go to the server, which rewards the player when one of
	/// them connects.
	/// </summary>
	public void Invite() {
		FB.AppRequest("Come and drive with me!", callback: result => {
			if (result.To != null) {
				Request("/invites", new Invitation { guid = guid, facebookIds = result.To.ToArray() });
			}
		});
	}

	/// <summary>
	/// The friends' board of a world, fetched once and kept; null until it arrives.
	/// </summary>
	public Leaderboard getLeaderboard(string world, int page) {
		string key = world + "/" + page;
		if (!leaderboards.ContainsKey(key)) {
			leaderboards[key] = null;
			Request("/leaderboard?world=" + world + "&page=" + page, null, text => leaderboards[key] = JsonUtility.FromJson<Leaderboard>(text));
		}
		return leaderboards[key];
	}

	/// <summary>
	/// A Facebook user's picture, fetched once and kept; null until it arrives.
	/// </summary>
	public Sprite getPicture(string id) {
		if (!pictures.ContainsKey(id)) {
			pictures[id] = null;
			FB.API("/" + id + "/picture?type=square", HttpMethod.GET, result => {
				if (result.Texture != null) {
					pictures[id] = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
				}
			});
		}
		return pictures[id];
	}
	#endregion
}
