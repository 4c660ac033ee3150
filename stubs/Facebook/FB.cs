// Stands in for the Facebook Unity SDK: sign-in, app requests and the Graph API calls the game makes,
// answered from what the person at the device would supply (FacebookUser).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	/// <summary>
	/// The person at the device, set by the host or a test: who signs in (null id: the sign-in is
	/// cancelled) and which friends they pick in the app-request dialog (null: cancelled).
	/// </summary>
	public static class FacebookUser {
		public static string id;
		public static string firstName;
		public static string[] friends;
	}

	public class AccessToken {
		public static AccessToken CurrentAccessToken { get; set; }
		public string UserId { get; private set; }

		public AccessToken(string userId) {
			UserId = userId;
		}
	}

	public interface IResult {
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult {
	}

	public interface IAppRequestResult : IResult {
		IEnumerable<string> To { get; }
	}

	public interface IGraphResult : IResult {
		Texture2D Texture { get; }
	}

	class Result : ILoginResult, IAppRequestResult, IGraphResult {
		public IDictionary<string, object> ResultDictionary { get; set; }
		public IEnumerable<string> To { get; set; }
		public Texture2D Texture { get; set; }
	}

	public static class FB {

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init() {
			IsInitialized = true;
		}

		public static void LogAppEvent(string logEvent, float? valueToSum) {
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
			if (FacebookUser.id != null) AccessToken.CurrentAccessToken = new AccessToken(FacebookUser.id);
			if (callback != null) callback(new Result());
		}

		public static void AppRequest(string message, FacebookDelegate<IAppRequestResult> callback = null) {
			if (callback != null) callback(new Result { To = FacebookUser.friends });
		}

		/// <summary>
		/// Answers "me" (the signed-in user's id and first name) and any "ID/picture" (a blank picture).
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null) {
			string path = query.Split('?')[0].Trim('/');
			Result result = new Result();
			if (path.EndsWith("/picture")) {
				result.Texture = new Texture2D(50, 50);
			} else if (path == "me" && IsLoggedIn) {
				result.ResultDictionary = new Dictionary<string, object> { { "id", AccessToken.CurrentAccessToken.UserId }, { "first_name", FacebookUser.firstName } };
			}
			if (callback != null) callback(result);
		}
	}
}
