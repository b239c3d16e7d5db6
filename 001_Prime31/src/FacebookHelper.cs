/*
 * Loads the logged-in player's Facebook profile and friends and posts a score through the Graph
 * API, with every call going through graph. Each public method gives graph a query, an HTTP
 * method, an optional form and a callback that stores the reply. graph reports false at once when
 * not logged in. Otherwise it runs use only on success and then passes the outcome to onDone, so
 * User and Friends change only after successful replies.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// The player's Facebook side through the graph API: the user, friends and the posted score (unlocked levels).
/// Works only while logged in to Facebook (Connection.TryLoginFB); otherwise every call reports failure.
/// </summary>
public class FacebookHelper
{
	public static readonly FacebookHelper I = new FacebookHelper();

	public FacebookUser User { get; private set; }
	public List<FacebookUser> Friends { get; private set; }

	public void TryLoadUser(Action<bool> onDone)
	{
		graph("me?fields=id,name,score", HttpMethod.GET, null, r => User = new FacebookUser(r.ResultDictionary), onDone);
	}

	public void TryLoadFriends(Action<bool> onDone)
	{
		graph("me/friends?fields=id,name,score", HttpMethod.GET, null, r =>
		{
			Friends = new List<FacebookUser>();
			object data;
			// A reply with no data list leaves Friends empty, and entries that are not
			// dictionaries are skipped, so neither case fails.
			if (r.ResultDictionary.TryGetValue("data", out data) && data is IEnumerable<object>)
				foreach (object friend in (IEnumerable<object>)data)
					if (friend is IDictionary<string, object>)
						Friends.Add(new FacebookUser((IDictionary<string, object>)friend));
		}, onDone);
	}

	public void TryPostScores(int score, Action<bool> onDone = null)
	{
		var form = new Dictionary<string, string> { { "score", score.ToString() } };
		// User.scores changes only after a successful post, and only when User was loaded earlier.
		graph("me/scores", HttpMethod.POST, form, r => { if (User != null) User.scores = score; }, onDone);
	}

	static void graph(string query, HttpMethod method, Dictionary<string, string> form, Action<IGraphResult> use, Action<bool> onDone)
	{
		if (!FB.IsLoggedIn)
		{
			if (onDone != null) onDone(false);
			return;
		}
		FB.API(query, method, result =>
		{
			bool ok = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
			if (ok) use(result);
			else UnityEngine.Debug.Log("Facebook " + query + " failed: " + result.Error);
			if (onDone != null) onDone(ok);
		}, form);
	}
}
