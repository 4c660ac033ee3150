// Stands in for the game's server: an HTTP server on a free loopback port that keeps in memory what
// the game sends and answers from it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Runs a loopback HTTP server on a background thread until Stop closes the listener. Each request
/// is routed by method and path under a lock on the instance and answered as JSON, with 404 for an
/// unknown route and 500 carrying the exception message when handling throws. Posted rides, events
/// and devices are appended to public lists, and players are numbered by registration order. The
/// first link of a Facebook id turns invitations of it into rewards, listed per guid until
/// consumed. Board ranks linked players' best rides in a world, served in pages of ten.
/// </summary>
public class GameServer {

	#region Messages
	public class Player {
		public string guid;
		public long playerId;
	}

	/// <summary>What GET /configuration answers: the server's own values, which the host may change.</summary>
	public class Configuration {
		public int coolDownInterval = 300;
		public int freeGiftInterval = 14400;
		public int freeGift = 5;
		public int easyOneCoins = 4000;
		public int adsInterstitialInterval = 2;
		public float adsGameOverRewardProbability = 0.25f;
		public bool ratingAsk = true;
		public int ratingThreshold = 4;
	}

	public class Ride {
		public string guid, world, vehicle;
		public string reason;
		public int meters, coins;
	}

	public class Property {
		public string key, value;
	}

	public class Event {
		public string guid, type;
		public int value;
		public Property[] properties;
	}

	public class Device {
		public string guid, userId, pushToken;
	}

	public class FacebookLink {
		public string guid, facebookId, name;
	}

	public class Invitation {
		public string guid;
		public string[] facebookIds;
	}

	public class Reward {
		public string guid, uuid, firstName;
	}

	public class Row {
		public string id, name;
		public int meters;
	}
	#endregion

	const int pageSize = 10;
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
	static readonly object ok = new object();

	/// <summary>The base address, without a trailing slash: the ServerManager prefab's serverUrl.</summary>
	public readonly string url;
	public Configuration configuration = new Configuration();
	public readonly List<Ride> rides = new List<Ride>();
	public readonly List<Event> events = new List<Event>();
	public readonly List<Device> devices = new List<Device>();

	/// <summary>Player guids in order of registration; a player's number is its index + 1.</summary>
	readonly List<string> players = new List<string>();
	readonly Dictionary<string, FacebookLink> links = new Dictionary<string, FacebookLink>();
	/// <summary>Inviter guid to the Facebook ids invited.</summary>
	readonly Dictionary<string, List<string>> invites = new Dictionary<string, List<string>>();
	readonly List<Reward> rewards = new List<Reward>();

	readonly HttpListener listener = new HttpListener();

	/// <summary>Starts listening on a free loopback port.</summary>
	public GameServer() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://" + IPAddress.Loopback + ":" + ((IPEndPoint) probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Close();
	}

	void Serve() {
		try {
			while (true) Answer(listener.GetContext());
		} catch (HttpListenerException) {
		} catch (ObjectDisposedException) {
		}
	}

	void Answer(HttpListenerContext context) {
		HttpListenerResponse response = context.Response;
		string body = new StreamReader(context.Request.InputStream).ReadToEnd();
		string text = "";
		try {
			object answer;
			lock (this) {
				answer = Route(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath, body, context.Request.QueryString);
			}
			if (answer == null) response.StatusCode = 404;
			else text = JsonSerializer.Serialize(answer, answer.GetType(), options);
		} catch (Exception e) {
			response.StatusCode = 500;
			text = e.Message;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		response.ContentType = "application/json";
		response.OutputStream.Write(bytes, 0, bytes.Length);
		response.Close();
	}

	static T Read<T>(string body) {
		return JsonSerializer.Deserialize<T>(body, options);
	}

	object Route(string route, string body, NameValueCollection query) {
		switch (route) {
		case "POST /players":
			Player player = Read<Player>(body);
			if (!players.Contains(player.guid)) players.Add(player.guid);
			player.playerId = players.IndexOf(player.guid) + 1;
			return player;
		case "GET /configuration":
			return configuration;
		case "POST /rides":
			rides.Add(Read<Ride>(body));
			return ok;
		case "POST /events":
			events.Add(Read<Event>(body));
			return ok;
		case "POST /devices":
			devices.Add(Read<Device>(body));
			return ok;
		case "POST /facebook":
			return Connect(Read<FacebookLink>(body));
		case "POST /invites":
			Invitation invitation = Read<Invitation>(body);
			if (!invites.ContainsKey(invitation.guid)) invites[invitation.guid] = new List<string>();
			invites[invitation.guid].AddRange(invitation.facebookIds);
			return ok;
		case "GET /rewards":
			return new { rewards = rewards.Where(r => r.guid == query["guid"]).ToArray() };
		case "POST /rewards/consume":
			Reward consumed = Read<Reward>(body);
			rewards.RemoveAll(r => r.guid == consumed.guid && r.uuid == consumed.uuid);
			return ok;
		case "GET /leaderboard":
			return new { rows = Board(query["world"]).Skip(pageSize * int.Parse(query["page"])).Take(pageSize).ToArray() };
		}
		return null;
	}

	/// <summary>
	/// Links a player to a Facebook id; the first time that id connects, each player who invited it
	/// gets a reward.
	/// </summary>
	object Connect(FacebookLink link) {
		bool first = !links.Values.Any(l => l.facebookId == link.facebookId);
		links[link.guid] = link;
		if (first) {
			foreach (KeyValuePair<string, List<string>> invite in invites) {
				if (invite.Value.Contains(link.facebookId)) {
					rewards.Add(new Reward { guid = invite.Key, uuid = Guid.NewGuid().ToString(), firstName = link.name });
				}
			}
		}
		return ok;
	}

	/// <summary>A world's board: the best meters of each connected player, best first.</summary>
	public Row[] Board(string world) {
		lock (this) {
			return rides.Where(r => r.world == world && links.ContainsKey(r.guid)).GroupBy(r => r.guid)
				.Select(g => new Row { id = links[g.Key].facebookId, name = links[g.Key].name, meters = g.Max(r => r.meters) })
				.OrderByDescending(row => row.meters).ToArray();
		}
	}
}
