// Stand-in for the Facebook SDK for the engine (Facebook.Unity): nobody is logged in unless a test sets
// AccessToken.CurrentAccessToken; logins then return that token, otherwise they come back cancelled; graph calls fail.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult { }

	public class AccessToken
	{
		/// <summary>The logged-in user's token; null while nobody is logged in (a test sets it to log someone in).</summary>
		public static AccessToken CurrentAccessToken { get; set; }
		public string UserId { get; }
		public string TokenString { get; }
		public AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; } = "";
		public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var token = AccessToken.CurrentAccessToken;
			callback?.Invoke(new Result { AccessToken = token, Cancelled = token == null });
		}

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
			=> callback?.Invoke(new Result { Error = "Graph API unavailable" });
	}
}
