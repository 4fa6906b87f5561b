/*
 * Tracks score for one run: pickup and checkpoint gold goes straight into normal score, while
 * stunts and destroyed obstacles feed a delayed score scaled by a combo multiplier and the coin
 * doubler. Each stunt or obstacle restarts a coroutine that, after multiplierDuration seconds
 * without another hit, adds the delayed score to normal score, resets the combo to 1 and updates
 * the HUD. A snapshot taken at each checkpoint lets Reset restore the run after a death, and a
 * timer on unscaled time measures run length. Obscured types keep these values encrypted in
 * memory.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    #region Private
    /// <summary>
    /// Update recomputes currentGameTime only while this is true.
    /// </summary>
    private bool isTimerRunning = false;
    private bool hasPowerupMultiplier = false;
    /// <summary>
    /// Measured in unscaled time, so changing Time.timeScale neither slows nor stops the run clock.
    /// </summary>
    private ObscuredFloat startGameTime;
    private ScoreData currentScoreData;
    /// <summary>
    /// Snapshot from the last checkpoint with its delayed score already banked; Reset copies it
    /// back into currentScoreData to respawn there.
    /// </summary>
    private ScoreData checkpointScoreData;
    /// <summary>
    /// Combo multiplier for stunts and obstacles: starts at 1, rises by one per hit up to
    /// multiplierCap, and returns to 1 when the delay expires, the finish is reached or the run
    /// resets.
    /// </summary>
    private ObscuredInt activeMultiplier;
    /// <summary>
    /// 1 normally and 2 while the powerup multiplier is on; each score gain is multiplied by it.
    /// </summary>
    private ObscuredInt coinDoublerMultiplier;
    /// <summary>
    /// Kept so a new hit can stop the pending coroutine and restart the countdown.
    /// </summary>
    private Coroutine delayedScoreCoroutine;
    #endregion

    #region Serialized
    [SerializeField]
    public float multiplierDuration = 2.0f;
    #endregion

    #region Public
    private ObscuredFloat currentGameTime = 0.0f;
    /// <summary>
    /// Upper bound for activeMultiplier: 5 unless SetMultiplierCap reads another value from the
    /// character's stats.
    /// </summary>
    private ObscuredInt multiplierCap = 5;
    #endregion

    #region API

    #region Properties
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    /// <summary>
    /// Banked score only; points waiting in delayedScore are added once the combo ends.
    /// </summary>
    public ObscuredLong NormalScore
    {
        get { return currentScoreData.normalScore; }
    }

    public ObscuredFloat GameTime
    {
        get { return currentGameTime; }
    }

    public ObscuredBool DidCollectDiamond
    {
        get { return currentScoreData.didCollectDiamond; }
    }

    public ObscuredLong DelayedScore
    {
        get { return currentScoreData.delayedScore; }
    }

    public bool HasPowerupMultiplayer
    {
        get { return hasPowerupMultiplier; }
    }

    public ObscuredInt CoinDoublerMultiplier
    {
        get { return coinDoublerMultiplier; }
    }
    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        currentScoreData = new ScoreData();
        checkpointScoreData = new ScoreData();
        startGameTime = Time.unscaledTime;
        activeMultiplier = 1;
        coinDoublerMultiplier = 1;
    }

    private void Update()
    {
        if (isTimerRunning)
        {
            UpdateTimer();
        }
    }
    #endregion

    #region Game Timer

    /// <summary>
    /// Regularly called in Update to update the timer
    /// </summary>
    private void UpdateTimer()
    {
        // Example: started at 10.0 s unscaled and now 25.5 s, so game time reads 15.5.
        currentGameTime = Time.unscaledTime - (float)startGameTime;
    }

    /// <summary>
    /// Reset the timer of the current run
    /// </summary>
    public void ResetTimer()
    {
        currentGameTime = 0.0f;
        // A running timer restarts from now; a stopped one resumes from zero at the next
        // StartTimer, because StartTimer backdates by currentGameTime.
        if (isTimerRunning)
        {
            startGameTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Start the run timer. Run starts.
    /// </summary>
    public void StartTimer()
    {
        if (!isTimerRunning)
        {
            // Backdating by time already counted resumes instead of restarting: stopped at 12 s
            // and started again at unscaled 100 s gives a start of 88, so the clock continues from
            // 12.
            startGameTime = Time.unscaledTime - (float)currentGameTime;
            isTimerRunning = true;
        }
    }

    public void SetPowerupMultiplier(bool enable)
    {
        // Only gains made after this call use the new doubler; score already earned is not
        // recomputed.
        if (hasPowerupMultiplier == enable)
        {
            return;
        }

        hasPowerupMultiplier = enable;
        coinDoublerMultiplier = (!hasPowerupMultiplier) ? 1 : 2;
    }

    /// <summary>
    /// Stop the run timer. Run has finished.
    /// </summary>
    public void StopTimer()
    {
        isTimerRunning = false;
    }

    #endregion

    #region Score Points

    /// <summary>
    /// A stunt has been completed, return the multiplier that was applied
    /// </summary>
	public ObscuredInt OnStunt(string identifier)
	{
        currentScoreData.stuntsDone += 1;
        // Uses the multiplier before it is raised: a 100-point stunt at multiplier 3 with doubler
        // 2 adds 600 to delayed score, then the multiplier becomes 4.
        currentScoreData.delayedScore += (ObscuredLong)(DataSheet.Stunts.GetScoreById(identifier) * activeMultiplier * coinDoublerMultiplier);

        // Returns the multiplier that was applied, not the raised one.
        ObscuredInt result = activeMultiplier;

        activeMultiplier = IncrementMultiplier(activeMultiplier);

        return result;
	}

    /// <summary>
    /// An obstacle was destroyed, return the multiplier that was applied
    /// </summary>
	public ObscuredInt OnObstacleDestroyed(string identifier)
    {
        currentScoreData.obstaclesHit += 1;
        // Same combo rules as OnStunt, scored from the destructables table.
        currentScoreData.delayedScore += (ObscuredLong)(DataSheet.Destructables.GetScoreById(identifier) * activeMultiplier * coinDoublerMultiplier);
        
        ObscuredInt result = activeMultiplier;

        activeMultiplier = IncrementMultiplier(activeMultiplier);

        return result;
    }

    /// <summary>
    /// Add up the destructable/stunt score with a delay
    /// </summary>
    /// <returns>New multiplier</returns>
    public ObscuredInt IncrementMultiplier(ObscuredInt multiplier)
    {
        // Restarting the coroutine resets the countdown, so the combo continues while hits come
        // less than multiplierDuration apart.
        if (delayedScoreCoroutine != null)
        {
            StopCoroutine(delayedScoreCoroutine);
        }
        delayedScoreCoroutine = StartCoroutine(DelayedScoreAdder());

        // Adds one and clamps to the cap: with a cap of 5, 4 gives 5 and 5 stays 5. The argument
        // is a copy, so the caller has to store the result.
        return (ObscuredInt)Mathf.Min(++multiplier, (int)multiplierCap);
    }

    /// <summary>
    /// Score gets added to normal score after a given amount of time
    /// </summary>
    private IEnumerator DelayedScoreAdder()
    {
        // If a new hit stops this coroutine during the wait, the code below does not run for it.
        yield return CoroutineUtil.WaitForSeconds(multiplierDuration);

        // Banks the delayed score and ends the combo; the HUD gets the new total with true here,
        // whereas pickups pass false.
        currentScoreData.UpdateScore();
        activeMultiplier = 1;

        SingleSceneSingleton<LevelManager>.Instance.gameHUDViewController.OnGoldEarned(currentScoreData.normalScore, true);
    }

    /// <summary>
    /// A pickup (with diamond and gold coins) has been hit
    /// </summary>
    public ObscuredLong OnItemPickedUp(string pickupIdentifier)
    {
        currentScoreData.pickupsHit += 1;

        // A diamond only sets the flag; it adds no gold and skips the data sheet lookup.
        if (pickupIdentifier == "pickup_diamond")
        {
            currentScoreData.didCollectDiamond = true;
        }
        else
        {
            if (pickupIdentifier.StartsWith("cheat_setscore_"))
            {
                // Example: "cheat_setscore_250" adds 250 times the doubler; the suffix has to
                // parse as an int, and the id then still goes through the lookup below.
                string scoreAmount = pickupIdentifier.Substring("cheat_setscore_".Length);

                currentScoreData.normalScore += int.Parse(scoreAmount) * coinDoublerMultiplier;
            }

            DataGeneral data = DataSheet.General.GetById(pickupIdentifier);
            // Known pickups add their gold reward times the doubler; an unknown id logs an error
            // and still adds one coin times the doubler.
            if (data != null)
            {
                currentScoreData.normalScore += data.rewardData.goldAmount * coinDoublerMultiplier;
            }
            else
            {
                Debug.LogError("Unknown pickup!");
                currentScoreData.normalScore += coinDoublerMultiplier;
            }
        }

        SingleSceneSingleton<LevelManager>.Instance.gameHUDViewController.OnGoldEarned(currentScoreData.normalScore, false);

        // Returns banked score, not counting delayed score still in the combo.
        return currentScoreData.normalScore;
    }

    /// <summary>
    /// Creates a collection of all breakdown aspects of the score
    /// </summary>
	public ScoreCollection CreateScoreCollection()
	{
		// Every bonus is set to 0, so GetTotalScore equals gameScore; delayed score counts only
		// once banked, for example by OnFinishReached.
		ScoreCollection result = new ScoreCollection();
		result.gameScore = currentScoreData.normalScore;
		result.checkpointsReached = currentScoreData.checkpointsReached;
		result.retriesDone = currentScoreData.retriesDone;
		result.timeBonus = 0;
		result.retryBonus = 0;
		result.obstacleBonus = 0;
		result.pickupBonus = 0;
		result.stuntCount = currentScoreData.stuntsDone;
		result.stuntBonus = 0;
		result.didCollectDiamond = currentScoreData.didCollectDiamond;
		return result;
	}

    #endregion

    #region Checkpoints

    /// <summary>
    /// Reset the run, for example after a death.
    /// </summary>
    public void Reset(bool fullReset, bool respawnAtCheckpoint)
    {
        activeMultiplier = 1;

        // Full restart: the retry count is raised by one and carried into both fresh records, or
        // set to 0 when fullReset is true; with 2 retries and no full reset, both new records
        // start at 3.
        if (!respawnAtCheckpoint)
        {
            currentScoreData.retriesDone += 1;

            ObscuredInt retryCount = currentScoreData.retriesDone;
            if (fullReset)
            {
                retryCount = 0;
            }

            currentScoreData = new ScoreData();
            currentScoreData.retriesDone = retryCount;

            checkpointScoreData = new ScoreData();
            checkpointScoreData.retriesDone = retryCount;
            startGameTime = Time.unscaledTime;
        }
        else
        {
            // Respawn: the retry is counted on the snapshot, which is then copied over the live
            // record, dropping everything earned since the checkpoint, pending combo points
            // included.
            checkpointScoreData.retriesDone += 1;
            currentScoreData = new ScoreData(checkpointScoreData);
        }
    }

    /// <summary>
    /// Reset the run, for example after a death.
    /// </summary>
    public void Reset(bool resetToCheckpoint)
    {
        activeMultiplier = 1;

        if (!resetToCheckpoint)
        {
            // Unlike the other overload, a restart here keeps the snapshot's retry count without
            // adding one, and the live record's count is discarded.
            ObscuredInt retryCount = checkpointScoreData.retriesDone;

            currentScoreData = new ScoreData();
            currentScoreData.retriesDone = retryCount;

            checkpointScoreData = new ScoreData();
            checkpointScoreData.retriesDone = retryCount;

            startGameTime = Time.unscaledTime;
        }
        else
        {
            // Same respawn path as the other overload: the retry is counted on the snapshot, which
            // then replaces the live record.
            checkpointScoreData.retriesDone += 1;
            currentScoreData = new ScoreData(checkpointScoreData);
        }
    }

    public struct ScoreCollection
    {
        public ObscuredLong gameScore;
        public ObscuredInt checkpointsReached;
        public ObscuredInt retriesDone;
        public ObscuredInt timeBonus;
        public ObscuredInt retryBonus;
        public ObscuredInt obstacleBonus;
        public ObscuredInt pickupBonus;

        public ObscuredInt stuntCount;
        public ObscuredInt stuntBonus;
        public ObscuredBool didCollectDiamond;

        public ObscuredLong GetTotalScore()
        {
            // Sum of game score and all bonuses; with the values CreateScoreCollection fills in,
            // this equals gameScore.
            return gameScore + timeBonus + retryBonus + obstacleBonus + pickupBonus + stuntBonus;
        }
    }

    /// <summary>
    /// Being a struct, each copy is independent, which keeps the checkpoint snapshot apart from the
    /// live score.
    /// </summary>
    public struct ScoreData
    {
        #region Public
        public ObscuredLong normalScore;           // Scores from picking up coins
        public ObscuredLong delayedScore;          // Scores from hitting objects, like obstable, stunts. This delayed score gets added after a combo recharge
        public ObscuredInt checkpointsReached;      // Amount of checkpoints reached in this run
        public ObscuredInt obstaclesHit;            // Amount of obstacles hit in this run
        public ObscuredInt pickupsHit;              // Amount of pickups (gold, diamonds) gathered in this run
        public ObscuredInt stuntsDone;              // Amount of stunts (bonus actions) done in this run
        public ObscuredInt retriesDone;             // Amount of times the player retried during this run
        public ObscuredBool didCollectDiamond;
        #endregion

        public ScoreData(ScoreData other)
        {
            normalScore = other.normalScore;
            delayedScore = other.delayedScore;
            checkpointsReached = other.checkpointsReached;
            obstaclesHit = other.obstaclesHit;
            pickupsHit = other.pickupsHit;
            stuntsDone = other.stuntsDone;
            retriesDone = other.retriesDone;
            didCollectDiamond = other.didCollectDiamond;
        }

        /// <summary>
        /// Set normal score
        /// </summary>
        public void UpdateScore()
        {
            // Example: normal 300 and delayed 450 become normal 750 and delayed 0.
            normalScore += delayedScore;
            delayedScore = 0;
        }
    }

    #endregion

    /// <summary>
    /// Takes the selected character's stat-three level, base plus upgrades, and sets the cap to the
    /// stat effect's value1 rounded; base 2 plus 1 upgrade looks up level 3, and a value1 of 6.4
    /// gives a cap of 6. Any failed lookup leaves the cap unchanged.
    /// </summary>
    public void SetMultiplierCap()
    {
        string characterId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;

        DataCharacter character = DataSheet.Characters.GetCharacterById(characterId);
        PlayerCharacterUnlock playerUnlock = PlayerData.CharacterUnlocks.GetCharacterById(characterId);

        if (character == null || playerUnlock == null)
        {
            return;
        }

        int level = character.startingStatThree + playerUnlock.statThreeUpgradeCounter;

        DataStatUpgrade data = DataSheet.StatUpgrades.GetStatUpgradeForLevel(level);
        if (data == null)
        {
            return;
        }

        DataStatUpgrade.StatEffect statEffect = data.GetStatEffect(true, 3);
        if (statEffect == null)
        {
            return;
        }

        multiplierCap = Mathf.RoundToInt((float)statEffect.value1);
    }

    public ObscuredLong OnCheckpointReached()
    {
        DataGeneral data = GameController.DataSheet.General.GetById("endless_milestone_reward");
        if (data != null)
        {
            currentScoreData.normalScore += data.rewardData.goldAmount * coinDoublerMultiplier;
        }
        else
        {
            // Falls back to 100 gold times the doubler when the milestone reward entry is missing.
            currentScoreData.normalScore += 100 * coinDoublerMultiplier;
        }

        currentScoreData.checkpointsReached += 1;

        // The snapshot is taken after the gold and checkpoint count are added, then has its
        // delayed score banked, so a respawn keeps combo points earned before the checkpoint.
        checkpointScoreData = new ScoreData(currentScoreData);
        checkpointScoreData.UpdateScore();

        // Returns the live banked score, which unlike the snapshot still leaves pending combo
        // points in delayed score.
        return currentScoreData.normalScore;
    }

    public void OnFinishReached()
    {
        // Banks pending delayed score immediately instead of waiting for the combo to expire, so
        // the final collection includes it.
        currentScoreData.UpdateScore();
        activeMultiplier = 1;
    }
    #endregion
}
