// Stand-in for the Facebook SDK for the engine (Facebook.Unity): nobody is logged in unless a test sets
// AccessToken.CurrentAccessToken; logins then succeed, otherwise they come back cancelled; graph calls fail.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }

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
		public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
	}

	public static class FB
	{
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
			=> callback?.Invoke(new Result { Cancelled = !IsLoggedIn });

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
			=> callback?.Invoke(new Result { Error = "Graph API unavailable" });
	}
}
