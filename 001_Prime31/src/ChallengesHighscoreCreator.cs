/*
 * Fills a challenge's score list with opponents named from a tier-sorted pool, then advances
 * simulated AI opponents' scores over time and reacts when the local player drops to a worse
 * reward bracket. SetScores builds the entries and whileIteration hands out names tier by tier.
 * SimulateChallengeAI replays missed AI update intervals from the indexer's saved random state.
 * SimulateChallengeNotifications steps ahead to the challenge end to schedule a notification for
 * when the player would lose a bracket. Both go through simulationStep, and the bracket held
 * before a run is kept in a field for lateSimulation to compare against.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New_ChallengesHighscoreCreator.asset", menuName = "Challenges/New ChallengesHighscoreCreator")]
public partial class ChallengesHighscoreCreator : ScriptableObject
{
    /// <summary>
    /// Pool of opponent names with their tiers; SetScores sorts it in place so lower tiers come
    /// first.
    /// </summary>
    public List<TierName> Names = new List<TierName>();

    /// <summary>
    /// Caps how many AI steps one SimulateChallengeAI call runs; callers repeat the call while it
    /// returns true to catch up further.
    /// </summary>
    public const int MAX_SIMULATION_CYCLES_PER_UPDATE = 50;

    #region Create scores
    public void SetScoreNames(Challenge chal)
    {
        SetScores(chal, chal.GetScoreType());
    }

    public void SetScores(Challenge challenge, System.Type t)
    {
        // Sorting puts the lowest tier first, which whileIteration relies on when it takes the
        // tier of the first remaining name.
        Names.Sort();

        challenge.Names = new List<Highscore>();
               
        // Opponent entries get IDs 0 up to OpponentCount-2 as strings; with the local entry added
        // below, the list holds OpponentCount scores.
        for (int i = 0; i < challenge.OpponentCount - 1; i++) {
            challenge.Names.Add((Highscore)System.Activator.CreateInstance(t));
            challenge.Names[i].OBJECT_TYPE = t.ToString();
            challenge.Names[i].PlayerID = i.ToString();
        }

        // The local entry is added only if no opponent ID already matches the local player's ID.
        if (!challenge.Names.Exists(o => o.PlayerID == Highscore.LocalPlayerID)) {
            Highscore myScore = (Highscore)System.Activator.CreateInstance(t);
            myScore.OBJECT_TYPE = t.ToString();

            if (Connection.I.IsSigned()) {
                myScore.PlayerName = Connection.I.UserName;
            } else {
                myScore.PlayerName = Translation.Translate("ID_PLAYER_DISPLAY_NAME");
            }

            myScore.PlayerID = Highscore.LocalPlayerID;
           
            challenge.Names.Add(myScore);
        }

        // Only indices below OpponentCount-1 are named, so the local entry appended last keeps its
        // own name.
        whileIteration(challenge.OpponentCount - 1, (name, index) =>
            challenge.Names[index].PlayerName = name.Name);
    }

    /// <summary>
    /// Works on a copy so Names stays intact. Each pass takes every name sharing the first
    /// remaining name's tier, removes them from the copy, and assigns them in random order to
    /// consecutive indices until the tier runs out or scoreCount is reached. Example: tier 1 {A,
    /// B}, tier 2 {C} and scoreCount 3 give indices 0 and 1 A and B in either order, and index 2 C.
    /// With fewer names than scores, the later indices get no call.
    /// </summary>
    void whileIteration(int scoreCount, Delegator.Action<TierName, int> action)
    {
        List<TierName> originalNames = new List<TierName>(Names.ToArray());
        int challengeActiveIndex = 0;

        while (0 < scoreCount
               && 0 < originalNames.Count) {

            var name = originalNames[0];
            int tier = name.Tier;
            List<TierName> tieredNames = originalNames.FindAll(o => o.Tier == tier);

            // there is always at least one player in a tier

            for (int i = 0; i < tieredNames.Count; i++) {
                originalNames.Remove(tieredNames[i]);
            }

            // i stays 0; the loop ends when RemoveAt has shrunk tieredNames to empty.
            for (int i = 0; i < tieredNames.Count && challengeActiveIndex < scoreCount; challengeActiveIndex++) {
                int random = Random.Range(0, tieredNames.Count);
                TierName tierName = tieredNames[random];
                tieredNames.RemoveAt(random); // names are selected at random until scores are all populated with names or all tiers are exhausted 
                action.Invoke(tierName, challengeActiveIndex);
            }
        }
    }

    public int GetPlayerTier(string name)
    {
        TierName tierName = Names.Find(o => o.Name == name);

        if (tierName == null) {
            Debug.LogWarning("Tier name was null");
            return 0;
        }

        // Tiers are stored from 1, so this returns an index into TierMinMaxScores; a missing name
        // gives 0, and a tier of 0 would give -1, which simulationStep clamps.
        return tierName.Tier - 1;
    }
    #endregion

    [System.Serializable]
    public struct TierName : System.IComparable<TierName>
    {
        public int Tier;
        public string Name;

        /// <summary>
        /// Orders by tier, then by name within a tier, which is the order Names.Sort produces.
        /// </summary>
        public int CompareTo(TierName other)
        {
            if (Tier.CompareTo(other.Tier) == 0) {
                return Name.CompareTo(other.Name);
            } else {
                return Tier.CompareTo(other.Tier);
            }
        }

        /// <summary>
        /// Lets a TierName be used where a string is expected, yielding its Name.
        /// </summary>
        public static implicit operator string(TierName tn)
        {
            return tn.Name;
        }
    }

    #region Simulation
	/// <summary>
	/// Starts the rolls from the indexer's saved random state, the same state SimulateChallengeAI
	/// starts from, and restores the global random state at the end.
	/// </summary>
	public void SimulateChallengeNotifications(ChallengeManager.ActiveChallengeIndexer idxr)
    {

        Debug.Log("Started notification simulation");

        var idxrCopy = idxr.GetCopy();

        var oldRandomState = Random.state;
        Random.state = idxrCopy.lastState;

        Challenge chal = idxrCopy.GetChallenge;
        int playerRewardIndex = chal.GetRewardIndexByPlayerIndex(chal.GetPlayerIndexByID(Highscore.LocalPlayerID));
        // A negative reward index is treated as holding no bracket, so there is none to lose.
        bool playerLostBracket = playerRewardIndex < 0;
        int playerListIndex = chal.Names.FindIndex(o => o.PlayerID == Highscore.LocalPlayerID);

        Highscore best = chal.GetBestScore();
        bool playerWonBestScore = best.PlayerID.Equals(Highscore.LocalPlayerID);

        int cycleCount = 0;
        // Stepping starts no earlier than the challenge start.
        if (idxrCopy.LastAIUpdate < chal.StartTime) {
            idxrCopy.LastAIUpdate = chal.StartTime;
        }
        long curTime = idxrCopy.LastAIUpdate;

        // Notifications already scheduled for this challenge are cancelled before new ones are
        // scheduled.
        PushNotificationsHelper.CancelChallengeEventNotifications(chal);
        // Runs while the player holds the best score or still holds a bracket, stepping until the
        // challenge end; if the player has neither, nothing is simulated.
        while ((playerWonBestScore || !playerLostBracket) && curTime < idxrCopy.GetChallenge.EndTime) {

            if (simulationStep(idxrCopy, out Highscore challenger, out float score, playerListIndex)) {
                cycleCount++;
                // Each step advances the simulated clock by the update interval in minutes, at
                // least one, as ticks; 10 minutes is 6,000,000,000 ticks.
                curTime += Mathf.Max(1, idxrCopy.GetChallenge.AIUpdateInterval) * System.TimeSpan.TicksPerMinute;

                int listIndex = chal.Names.IndexOf(challenger);
                chal.Names[listIndex].AIAttempts++;

                Debug.LogError("TODO: detect if the player's position gets worse and send a local notification in that case");

                int playerNewRewardId = chal.GetRewardIndexByPlayerIndex(chal.GetPlayerIndexByID(Highscore.LocalPlayerID));

                // player has lost bracket
                if (!playerLostBracket && playerRewardIndex < playerNewRewardId) {
                    playerLostBracket = true;

                    Debug.Log($"{challenger.PlayerName} score: {score}");
                    Debug.Log($"Last AI update={new System.DateTime(idxr.LastAIUpdate)} Time now={DataMaster.UtcNow} old bracket: {playerRewardIndex} {playerNewRewardId}");

                    playerLosesBracket(curTime, idxr.GetChallenge, challenger.GetPlayerName);
                }
            }
        }

        Random.state = oldRandomState;
        Debug.Log($"sim count={cycleCount} playerHasBestScore={playerWonBestScore} playerLostBracket={playerLostBracket}");
        Debug.Log("Ended notification simulation");
    }

    /// <summary>
    /// Logs and schedules a record-broken notification at the given tick time.
    /// </summary>
    void playerLosesBestScore(long time, Challenge challenge, string name)
    {
        Debug.Log("Player lost best score in the future @ " + new System.DateTime(time) + " " + name + " " + challenge.GetType());
        PushNotificationsHelper.ChallengeRecordBroken(time, challenge, name);
    }

    void playerLosesBracket(long time, Challenge challenge, string name)
    {
        Debug.Log("Player lost reward bracket in the future @ " + new System.DateTime(time) + " " + challenge.GetType());
        PushNotificationsHelper.ChallengeRewardPositionChanged(time, challenge, name);
    }

    /// <summary>
    /// Simulates AI scores.
    /// </summary>
    /// <param name="idxr"></param>
    /// <returns>True if simulation occured</returns>
    public bool SimulateChallengeAI(ChallengeManager.ActiveChallengeIndexer idxr)
    {
        Challenge chal = idxr.GetChallenge;

        int scoreUpdateDelta = Mathf.Max(chal.AIUpdateInterval, 1);

        var time = DataMaster.UtcNow;

        // Runs only if a full update interval fits before the earlier of the challenge end and
        // now. Example: with a 10 minute interval and the last update 180 minutes ago, the loop
        // steps from 180 down to 20 minutes ago, 17 cycles, leaving the last update 10 minutes
        // ago.
        if (idxr.LastAIUpdate + scoreUpdateDelta * System.TimeSpan.TicksPerMinute < System.Math.Min(chal.EndTime, time.Ticks)) {
            // The challenge has already before the AI was in the race
            if (idxr.LastAIUpdate < chal.StartTime) {
                idxr.LastAIUpdate = chal.StartTime;
            }

            // Each indexer carries its own random state, loaded here and saved after the loop, so
            // successive calls continue one sequence per challenge.
            UnityEngine.Random.state = idxr.lastState;
            if (chal.TierMinMaxScores == null || chal.TierMinMaxScores.Length == 0) {
                Debug.LogError("Challenge min max scores were null or empty >:(");
                // Returning false here also stops callers that loop while this returns true.
                return false;
            }

            int cycleCount = 0;
            int playerIndex = chal.Names.FindIndex(o => o.PlayerID == Highscore.LocalPlayerID);

            int playerRewardBracket = getPlayerRewardBracket(idxr);

            while (cycleCount < MAX_SIMULATION_CYCLES_PER_UPDATE && idxr.LastAIUpdate + scoreUpdateDelta * System.TimeSpan.TicksPerMinute < System.Math.Min(chal.EndTime, DataMaster.UtcNow.Ticks)) { // This is the number of times AI does something from the last time the user viewed the level
                cycleCount++;

                // simulationStep always returns true, so every cycle advances LastAIUpdate by one
                // interval and counts an attempt for the chosen opponent.
                if (simulationStep(idxr, out Highscore challenger, out float score, playerIndex)) {

                    idxr.LastAIUpdate += scoreUpdateDelta * System.TimeSpan.TicksPerMinute;

                    int listIndex = chal.Names.IndexOf(challenger);
                    chal.Names[listIndex].AIAttempts++;

                    Debug.LogError("TODO: detect if the player's position gets worse and set the challenge icon active in that case");
                }
            }

            Debug.Log("Simulation count: " + cycleCount);
            idxr.lastState = Random.state;
            // Stored in a field so lateSimulation can compare the bracket after the run with the
            // one before it.
            playerRewardBracketBeforeSimulation = playerRewardBracket;
            lateSimulation(idxr);
            // True means at least one cycle ran.
            return true;
        }
        return false;
    }

    bool simulationStep(ChallengeManager.ActiveChallengeIndexer idxr, out Highscore challenger, out float score, int playerIndex)
    {
        challenger = null;
        score = -1;

        Challenge challenge = idxr.GetChallenge;
        // Adds an offset from 1 to OpponentCount-1 and wraps, so the player's own index is never
        // chosen. Example: 5 entries, playerIndex 4 and offset 3 give (4+3)%5 = 2.
        int random = (playerIndex + UnityEngine.Random.Range(1, challenge.OpponentCount)) % challenge.OpponentCount;
        challenger = challenge.Names[random];

        // just in case the challenge was created for an older version
        int tier = GetPlayerTier(challenge.Names[random].GetPlayerName);
        // Clamping keeps the tier inside TierMinMaxScores for names missing from the pool or with
        // tiers beyond the table.
        tier = UnityEngine.Mathf.Clamp(tier, 0, challenge.TierMinMaxScores.Length - 1);

        score = UnityEngine.Random.Range(challenge.TierMinMaxScores[tier].x, challenge.TierMinMaxScores[tier].y);
        // Each earlier attempt by this opponent raises the roll by CumulativeScorePerAttempt, so
        // AI scores climb over the challenge; callers increment AIAttempts after the step.
        score += challenge.CumulativeScorePerAttempt * challenge.Names[random].AIAttempts;
        if (challenger.Score < score) challenger.Score = score; // an attempt counts when it beats the opponent's best
        return true;
    }

    void playerLostBestScoreIndicator(Challenge chal, float score)
    {
        // If player has participated in the challenge at least once
        // and ai has changed their score before player
        // set the challenge indicator for player to unaware
        var best = chal.GetBestScore();

        // Flags activity only for an unlocked challenge whose current best has a named holder and
        // is beaten by the given score.
        if (chal.IsUnlocked && best.Score < score && !string.IsNullOrEmpty(best.PlayerName)) {
            DataMaster.I.SetChallengeActivity(true);
        }
    }

    int getPlayerRewardBracket(ChallengeManager.ActiveChallengeIndexer indexer)
    {
        int playerIndex = indexer.GetChallenge.GetPlayerIndexByID(Highscore.LocalPlayerID);
        int playerRewardCategory = indexer.GetChallenge.GetRewardIndexByPlayerIndex(playerIndex);
        return playerRewardCategory;
    }

    /// <summary>
    /// Shared by every challenge this asset simulates; it is written just before each
    /// lateSimulation call, which reads it.
    /// </summary>
    int playerRewardBracketBeforeSimulation;
    void lateSimulation(ChallengeManager.ActiveChallengeIndexer indexer)
    {
        // The activity flag is set only for unlocked challenges where the player's reward index
        // grew during the run.
        if (playerDroppedFromBracket(indexer.GetChallenge) && indexer.IsUnlocked()) {
            DataMaster.I.SetChallengeActivity(true);
        }
    }

    bool playerDroppedFromBracket(Challenge challenge)
    {
        int playerIndex = challenge.GetPlayerIndexByID(Highscore.LocalPlayerID);
        int playerRewardCategory = challenge.GetRewardIndexByPlayerIndex(playerIndex); 
        return playerRewardCategory > playerRewardBracketBeforeSimulation;
    }

    #endregion
}
