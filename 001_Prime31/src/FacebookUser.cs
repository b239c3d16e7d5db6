using System;
using System.Collections.Generic;

/// <summary>A Facebook user as the graph API answers: id, name and the game's score.</summary>
[Serializable]
public class FacebookUser
{
	public string userId;
	public string name;
	public int scores;

	public FacebookUser() { }

	public FacebookUser(IDictionary<string, object> graph)
	{
		object v;
		if (graph.TryGetValue("id", out v)) userId = Convert.ToString(v);
		if (graph.TryGetValue("name", out v)) name = Convert.ToString(v);
		if (graph.TryGetValue("score", out v)) scores = Convert.ToInt32(v);
	}
}
