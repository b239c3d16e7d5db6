using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Challenge Container.asset", menuName = "Challenges/New Container")]
public class ChallengesSinglePlayer : ChallengeManager
{
    public ChallengesHighscoreCreator HighscoreNames;

    /// <summary>
    /// How far ahead of its start a cycle's challenge is already added to the active list.
    /// </summary>
    public int ShowChallengesAheadOfInHours = 24;
    long timeAheadSpanInTicks;

    public int TimeSpanInDays;
    public long TimeSpanInTicks { get; set; }
    long timeSpanInTicks;

    public override void Awake()
    {
        if (Application.isPlaying) {

            base.Awake();

            TimeSpan time = TimeSpan.FromDays(TimeSpanInDays);

            TimeSpanInTicks = time.Ticks;

            Delegator.onPlayerDataLoaded += OnPlayerDataLoaded;
            Delegator.onPlayerDataBeforeSave += onPlayerDataBeforeSave;

            // One cycle length; challenge blocks repeat at this period, counted from tick zero.
            timeSpanInTicks = TimeSpan.TicksPerHour * 24 * TimeSpanInDays;
            // 36,000,000,000 ticks is one hour, so e.g. 24 gives a one-day lookahead.
            timeAheadSpanInTicks = 36000000000 * ShowChallengesAheadOfInHours;

            DataMaster.I.Challenges = new ListSet<Challenge>();
            foreach (var c in ChallengeBlocks) {
                DataMaster.I.Challenges.AddRange(c.Challenges);
            }
        }
    }

    public override void UpdateResult(Challenge challenge, ChallengeResultData resData, Action<Challenge> callback)
    {
        // The base callback is replaced with a no-op so the caller's callback runs only after the
        // notification preview and the save.
        base.UpdateResult(challenge, resData, delegate (Challenge chal) { });

        ChallengeManager.ActiveChallengeIndexer challengeIndexer = ChallengeIndexers.Find(o => o.GetChallenge == challenge);
        Highscore mine = challenge.Names.Find(o => o.PlayerID == Highscore.LocalPlayerID);
        if (mine != null && mine.Score < resData.Score) mine.Score = resData.Score; // the list keeps the player's best
        HighscoreNames.SimulateChallengeNotifications(challengeIndexer);

        DataMaster.I.SavePlayer();

        callback(challenge);
    }
    
    public void SetHighscoreNames(Challenge chal)
    {
        if (!HighscoreNames) {
            Debug.LogError("ChallengesHighscoreCreator was null");
            return;
        }

        HighscoreNames.SetScoreNames(chal);
    }

    void onPlayerDataBeforeSave()
    {
        // Writes each challenge's Names into NamesJSON before a save, because a challenge
        // reference comes back empty after deserialization and is rebuilt from this JSON.
        if (!initialized) return;

        foreach (var active in ChallengeIndexers) {

            if (active == null || active.GetChallenge == null || active.GetChallenge.Names == null) {
                continue;
            }
            
            active.NamesJSON = Helpers.ArrayToJSON(active.GetChallenge.Names.ToArray());
        }

        foreach (var finished in FinishedChallengeIndexers) {

            if (finished == null || finished.GetChallenge == null || finished.GetChallenge.Names == null) {
                continue;
            }

            finished.NamesJSON = Helpers.ArrayToJSON(finished.GetChallenge.Names.ToArray());
        }

        DataMaster.I.CurrentPlayer.FinishedChallenges = FinishedChallengeIndexers;
        DataMaster.I.CurrentPlayer.ActiveChallenges = ChallengeIndexers;
    }

    protected override void updateChallengeCard(ChallengeManager.ActiveChallengeIndexer idx, Challenge chal)
    {
        base.updateChallengeCard(idx, chal);
        idx.GetChallenge.IsMultiplayer = false;
        setChallengeTicks(idx);
    }

    public override void OnPlayerDataLoaded()
    {
        // The asset is awake too; only the copy that DataMaster runs (the last awoken) loads.
        if (I != this) return;

        // A challenge is offered once the level after the one it unlocks after is unlocked, as the indexer reckons.
        foreach (var block in ChallengeBlocks) {
            foreach (var c in block.Challenges) {
                c.IsUnlocked = c.UnlocksAfterLevel == 0 || DataMaster.I.IsLevelUnlocked(c.UnlocksAfterLevel + 1);
            }
        }

        // A new list: after a save the player data holds this very list, which the loop below reads.
        ChallengeIndexers = new List<ChallengeManager.ActiveChallengeIndexer>();

        for (int i = 0; i < DataMaster.I.CurrentPlayer.ActiveChallenges.Count; i++) {
            ChallengeManager.ActiveChallengeIndexer idx = DataMaster.I.CurrentPlayer.ActiveChallenges[i];
            Challenge chal = null;


            if (!idx.GetChallenge) {
                // Challenge was null when the list element was serialized
                fixNullElement(idx);
            }

            // Entries that still carry HighscoresJSON are converted once and the field is cleared
            // so they are not converted again.
            if (!string.IsNullOrEmpty(idx.HighscoresJSON)) {
                // deprecated

                if (!idx.GetChallenge) {
                    // Go to old version support
                    fixOldChallenge(idx);
                }

                // from old version
                idx.HighscoresJSON = null;
                chal = idx.GetChallenge;
            } else if (!string.IsNullOrEmpty(idx.ChallengeType) && challengeIdentityCheck(idx)) {
                // from new version
                chal = getChallenge(idx.BlockIDX, idx.ChallengeID);
            }

            if (chal) {

                if (!idx.SeedHasBeenInitialized) {
                    initIndexerSeed(idx, chal);
                }

                // ChallengeID is the key here, so a duplicate saved entry is dropped.
                if (ChallengeIndexers.Find(o => o.ChallengeID == idx.ChallengeID) == null) { // Evades duplicates
                    ChallengeIndexers.Add(idx);
                }

            } else {
                Debug.LogWarning(string.Format("No such challenge! {0} challenge: {1} ... {2}", idx.BlockIDX, idx.ChallengeID, idx.ChallengeType));
            }
        }

        for (int i = 0; i < DataMaster.I.CurrentPlayer.FinishedChallenges.Count; i++) {
            ChallengeManager.ActiveChallengeIndexer idx = DataMaster.I.CurrentPlayer.FinishedChallenges[i];
            Challenge chal = null;

            if (!idx.GetChallenge) {
                // Challenge was null when the list element was serialized
                fixNullElement(idx);
            }

            // For converted entries chal stays null here, so they are not added to the finished
            // list.
            if (!string.IsNullOrEmpty(idx.HighscoresJSON)) {
                // deprecated
                if (!idx.GetChallenge) {
                    fixOldChallenge(idx);
                }

                // from old version
                idx.HighscoresJSON = null;
                
            } else if (!string.IsNullOrEmpty(idx.ChallengeType) && challengeIdentityCheck(idx)) {
                // from new version
                chal = getChallenge(idx.BlockIDX, idx.ChallengeID);
            }

            if (chal && challengeIdentityCheck(idx) && FinishedChallengeIndexers.Find(o => o.ChallengeID == idx.ChallengeID) == null) {

                while(HighscoreNames.SimulateChallengeAI(idx));

                FinishedChallengeIndexers.Add(idx);

                // Activate challenges indicator if the player hasn't participated and the challenge is still active
                if (idx.IsActive() && idx.IsUnlocked()) {
                    DataMaster.I.SetChallengeActivity(true);
                }
            }
        }

        updateChallenges();
    }

    protected override void updateChallenges()
    {
        bool aiCycled = false;

        // The index moves only when an entry is kept, because RemoveAt shifts the next entry into
        // slot i.
        for (int i = 0; i < ChallengeIndexers.Count;) {
            var idx = ChallengeIndexers[i];

            updatePlayerAttempts(idx);

            if (!idx.GetChallenge) {
                // maybe the challenge got removed by a developer OR the challenge was null when the list element was serialized
                fixNullChallenge(idx);
            }

            // Challenge end time
            long challengeEndTime;

            if (!idx.IsSpecialChallenge){
                var block = ChallengeBlocks[idx.BlockIDX];
                // For cycled blocks the end time is the cycle start plus the block's offset and
                // duration; special challenges use their own EndTime.
                challengeEndTime = idx.StartCycle + block.EnabledAtTime
                                            + block.ActiveDuration;
            } else {
                challengeEndTime = idx.GetChallenge.EndTime;
            }

            if (idx.OneHourRemaining == false) {
                var remainingTime = challengeEndTime - DataMaster.UtcNow.Ticks;
                if (remainingTime < TimeSpan.TicksPerHour) {
                    idx.OneHourRemaining = true;
                    if (idx.IsUnlocked()) {
                        DataMaster.I.SetChallengeActivity(true);
                    }
                }
            }
            
            // Challenge has ended
            if (challengeEndTime < DataMaster.UtcNow.Ticks) {

                // An ended challenge is simulated to its end time before it is removed, so final
                // standings include every AI step.
                while (HighscoreNames.SimulateChallengeAI(idx)) {
                    aiCycled = true;
                }

                // Only challenges the player took part in go to the finished list; the rest are
                // dropped.
                if (idx.PlayerHasParticipated && FinishedChallengeIndexers.Find(o=>o.ChallengeID == idx.ChallengeID) == null) {
                    FinishedChallengeIndexers.Add(idx);
                    DataMaster.I.SetChallengeActivity(true);
                }

                ChallengeIndexers.RemoveAt(i);


            } else {
                if (ChallengeIndexers[i].GetChallenge && HighscoreNames.SimulateChallengeAI(ChallengeIndexers[i])) {
                    // Simulated
                    aiCycled = true;
                }
                i++;
            }
        }

        foreach (var block in ChallengeBlocks) {

            long curTime, newCurTime;
            // Start of the current cycle; e.g. a 7-day cycle and a time 9 days after tick zero
            // gives day 7.
            curTime = DataMaster.UtcNow.Ticks - DataMaster.UtcNow.Ticks % timeSpanInTicks;

            int blockIndex;
            blockIndex = ChallengeBlocks.IndexOf(block);

            long curCycleTime = DataMaster.UtcNow.Ticks % timeSpanInTicks;

            long endTime = block.EnabledAtTime + block.ActiveDuration;
            // True when the block's window goes past the cycle end and wraps into the next cycle.
            bool isActiveDurationMoreThanTimeSpan = timeSpanInTicks < block.EnabledAtTime + block.ActiveDuration;
            
            // Create active challengess
            if (isActiveDurationMoreThanTimeSpan) {
                // In the wrapped part at the start of a cycle, the window began in the previous
                // cycle, so that cycle's start is used.
                if (curCycleTime < (endTime % timeSpanInTicks)) {
                    // We are before the end time 
                    // ... and in the current cycle.
                    bool alreadyExists = ChallengeIndexers.Exists(o => o.BlockIDX == blockIndex);
                    if (!alreadyExists) {
                        addBlock(block, blockIndex, curTime - timeSpanInTicks);
                    }
                } else {
                    if (block.EnabledAtTime < curCycleTime) {
                        // We are before the end time 
                        // and after the start time 
                        // ... and in the previous cycle.
                        bool alreadyExists = ChallengeIndexers.Exists(o => o.BlockIDX == blockIndex);
                        if (!alreadyExists) {
                            addBlock(block, blockIndex, curTime);
                        }
                    }
                }
            } else {
                // The current cycle DOES NOT to breach into the next cycle
                if (block.EnabledAtTime < curCycleTime && curCycleTime < endTime) {
                    // We are between the start time and the end time
                    bool alreadyExists = ChallengeIndexers.Exists(o => o.BlockIDX == blockIndex);
                    if (!alreadyExists) {
                        addBlock(block, blockIndex, curTime);
                    }
                }
            }


            // create challengess in advance
            var time = DataMaster.UtcNow;
            // Repeats the same placement for the time one lookahead ahead, so upcoming challenges
            // appear early.
            newCurTime = time.Ticks + timeAheadSpanInTicks;
            newCurTime = newCurTime - newCurTime % timeSpanInTicks;

            long curCycleTimeAhead = time.Ticks + timeAheadSpanInTicks;
            curCycleTimeAhead = curCycleTimeAhead % timeSpanInTicks;

            // Add a cycle if we've entered the new cycle
            if (time.Ticks + timeAheadSpanInTicks < curCycleTime) {
                newCurTime += timeSpanInTicks;
            }

            endTime = block.EnabledAtTime + block.ActiveDuration;
            isActiveDurationMoreThanTimeSpan = timeSpanInTicks < block.EnabledAtTime + block.ActiveDuration;

            if (isActiveDurationMoreThanTimeSpan) {
                if (curCycleTimeAhead < (endTime % timeSpanInTicks)) {
                    // We are before the end time 
                    // ... and in the current cycle.
                    bool alreadyExists = ChallengeIndexers.Exists(o => o.BlockIDX == blockIndex);
                    if (!alreadyExists) {
                        addBlock(block, blockIndex, newCurTime - timeSpanInTicks);
                    }
                } else {
                    if (block.EnabledAtTime < curCycleTimeAhead) {
                        // We are before the end time 
                        // and after the start time 
                        // ... and in the previous cycle.
                        bool alreadyExists = ChallengeIndexers.Exists(o => o.BlockIDX == blockIndex);
                        if (!alreadyExists) {
                            addBlock(block, blockIndex, newCurTime);
                        }
                    }
                }
            } else {
                if (block.EnabledAtTime < curCycleTimeAhead && curCycleTimeAhead < endTime) {
                    // We are between the start time and the end time
                    bool alreadyExists = ChallengeIndexers.Exists(o => o.BlockIDX == blockIndex);
                    if (!alreadyExists) {
                        addBlock(block, blockIndex, newCurTime);
                    }
                }
            }
        }

        // Repairs every entry whose challenge reference or Names list is missing after the list
        // changes above.
        fixAllNulls();

        // Saves only when AI scores changed, not on every tick.
        if (aiCycled) {
            DataMaster.I.SavePlayer();
        }
    }

    void fixAllNulls()
    {
        checkChallengeList(ChallengeIndexers);
        checkChallengeList(FinishedChallengeIndexers);
    }

    protected override void fixNullElement(ChallengeManager.ActiveChallengeIndexer idxr)
    {
        if (!idxr.GetChallenge) {
            fixNullChallenge(idxr);
            if (!idxr.GetChallenge) {
                return;
            }
        }

        // Saved names are read back as the score types they were saved as (their OBJECT_TYPE),
        // with their names and scores.
        if (!string.IsNullOrEmpty(idxr.NamesJSON) && idxr.GetChallenge.Names == null) {
            HighscoreBase[] hscores = Helpers.JSONToArray<HighscoreBase>(idxr.NamesJSON);

            idxr.GetChallenge.Names = new List<Highscore>();
            for (int i = 0; i < hscores.Length; i++) {
                idxr.GetChallenge.Names.Add((Highscore)hscores[i]); // Type conversion
            }

            setJSON(idxr); // Serialize type
        } else if (idxr.GetChallenge.Names == null) {
            SetHighscoreNames(idxr.GetChallenge);
            setJSON(idxr);
        }

        idxr.GetChallenge.IsMultiplayer = false;
    }

    void checkChallengeList(List<ChallengeManager.ActiveChallengeIndexer> list)
    {
        foreach (var item in list) {
            fixNullElement(item);
        }
    }

    void setJSON(ChallengeManager.ActiveChallengeIndexer idxr)
    {
        // ChallengerID is the local player's entry, looked up again after Names is rebuilt.
        idxr.GetChallenge.ChallengerID = idxr.GetChallenge.Names.Find(o => o.PlayerID == Highscore.LocalPlayerID);
        idxr.NamesJSON = Helpers.ArrayToJSON(idxr.GetChallenge.Names.ToArray());
    }

    [Obsolete("Use only when converting from the old challenges.")]
    void fixOldChallenge(ChallengeManager.ActiveChallengeIndexer idxr)
    {
        Challenge chal = Instantiate(ChallengeBlocks[idxr.BlockIDX].Challenges[idxr.ChallengeIDX]);
        chal.UnlockedAtLevel = chal.UnlocksAfterLevel;
        idxr.UnlocksAfterLevel = chal.UnlockedAtLevel;

        idxr.GetChallenge = chal;
        idxr.ChallengeType = idxr.GetChallenge.GetType().ToString();
        idxr.ChallengeID = idxr.GetChallenge._id;
        initIndexerSeed(idxr, chal);

        HighscoreBase[] hscores = Helpers.JSONToArray<HighscoreBase>(idxr.HighscoresJSON);
        List<Highscore> copiedHighscores = new List<Highscore>();
        for (int j = 0; j < hscores.Length; j++) {
            copiedHighscores.Add((Highscore)hscores[j]); // Type conversion
        }
        setChallengeTicks(idxr);

        HighscoreNames.CreateScoresFromDeprecatedScores(idxr, copiedHighscores);
    }

    int checkPlayerRewardCategory(ChallengeManager.ActiveChallengeIndexer indexer)
    {
        return 0;
    }

    bool challengeIdentityCheck(ChallengeManager.ActiveChallengeIndexer indexer)
    {
        // If either the challenge type of the challenge ID are null, the list element may have been serialized before Highscores were set
        if (string.IsNullOrEmpty(indexer.ChallengeType) || string.IsNullOrEmpty(indexer.ChallengeID)) {
            return false;
        }

        var idxType = Type.GetType(indexer.ChallengeType);
        Challenge challenge = ChallengeBlocks[indexer.BlockIDX].FindChallengeByID(indexer.ChallengeID);

        if (challenge == null) {
            // Challenge has been probably been deleted from challenge assets
            return false;
        }

        // An entry matches only if the stored type and ID both equal the asset's, so a changed
        // asset is not bound to old saved data.
        return challenge.GetType() == idxType && challenge._id == indexer.ChallengeID;
    }

    /// <summary>
    /// When list elements are serialized and deserialized the challenge asset is not serialized
    /// and we need to find it via the challenge id.
    /// </summary>
    /// <param name="indexer"></param>
    void fixNullChallenge(ChallengeManager.ActiveChallengeIndexer indexer)
    {
        // Makes a copy of the asset so runtime changes do not alter the shared ScriptableObject.
        Challenge asset = ChallengeBlocks[indexer.BlockIDX].FindChallengeByID(indexer.ChallengeID);
        if (asset == null) {
            return;
        }
        Challenge chal = Instantiate(asset);
        chal.UnlockedAtLevel = chal.UnlocksAfterLevel;

        indexer.GetChallenge = chal;
        indexer.ChallengeType = indexer.GetChallenge.GetType().ToString();
        indexer.ChallengeID = indexer.GetChallenge._id;
        // The type of the challenge hasn't been saved before 0.37 so
        // it has to be handled this way.

        setChallengeTicks(indexer);
    }

    Challenge getChallenge(int block, string challengeID)
    {
        // Block indices out of range give null instead of throwing.
        if (-1 < block && block < ChallengeBlocks.Count) {
            return ChallengeBlocks[block].Challenges.Find(o => o._id == challengeID);
        }
        return null;
    }

    /// <summary>
    /// Runs forever; before initialization it only waits, then it refreshes challenges every
    /// UpdateEverySeconds.
    /// </summary>
    protected override IEnumerator updateEvents()
    {
        while (true) {

            if (!initialized) {
                yield return new WaitForSeconds(UpdateEverySeconds);
            } else {
                updateChallenges();
                yield return new WaitForSeconds(UpdateEverySeconds);
            }
        }
    }
}
