using System.Collections.Generic;

public partial class ChallengesHighscoreCreator
{
	/// <summary>
	/// Turns the scores that saves kept in HighscoresJSON before challenge types were saved into
	/// a named score list: fresh names of the challenge's score type, then the old scores in their
	/// order onto the opponents, and the local player's onto the local entry.
	/// </summary>
	public void CreateScoresFromDeprecatedScores(ChallengeManager.ActiveChallengeIndexer idxr, List<Highscore> oldScores)
	{
		Challenge chal = idxr.GetChallenge;
		SetScoreNames(chal);

		Highscore local = chal.Names.Find(o => o.PlayerID == Highscore.LocalPlayerID);
		List<Highscore> opponents = chal.Names.FindAll(o => o != local);
		int next = 0;

		foreach (Highscore old in oldScores) {
			Highscore target = old.PlayerID == Highscore.LocalPlayerID ? local : (next < opponents.Count ? opponents[next++] : null);

			if (target != null) {
				target.Score = old.Score;
				target.AIAttempts = old.AIAttempts;
			}
		}

		chal.ChallengerID = local;
	}
}
