/*
 * Runs a looping showcase of preview players that cycles through the characters and rides of an
 * in-app pack. It works either on a turntable orbited by a camera or, in ramp mode, on a physics
 * ramp with slowed time. LoadPackData fills the identifier lists, then Show creates one Player per
 * preview slot and requests the assets, and the ResourceLoader callbacks fill the character and
 * ride pools. Update waits for the cooldown and both load flags, then LoadNextPreviewPlayer moves
 * to the next slot, dresses it from the pools and places its rigidbody. When an "all" reward
 * splits content into batches, pooled assets are used up one at a time and an emptied pool loads
 * the next batch; Hide undoes all of this.
 */
using System.Collections.Generic;
using ExtensionMethods;
using UnityEngine;

public class PreviewModeHandler : MonoBehaviour
{
    [SerializeField] private Player menuPlayer;
    [SerializeField] private Player PlayerPrefab;

    /// <summary>
    /// Preview slots used round-robin; InitializePreviewPlayers puts a fresh Player under each
    /// extraPreviewPlayerObj and stores it in playerObj.
    /// </summary>
    [Header("General settings")] [SerializeField]
    private List<PreviewPlayerObject> previewPlayerInstances = new List<PreviewPlayerObject>();

    [Header("Camera settings")] [SerializeField]
    private Camera originalCamera;

    [SerializeField] private Camera previewCamera;

    [SerializeField] private Transform cameraRotationPivot;
    [SerializeField] private Transform CenterPoint;
    /// <summary>
    /// Seconds between spawns on the turntable; ramp mode uses rampTiming instead, and both Update
    /// and InitializePreviewPlayers pick between the two the same way.
    /// </summary>
    [SerializeField] private float secondsUntilNextSpawn = 4;
    [SerializeField] private float cameraSpeed = 1f;

    [Header("Character Spawnpoints")] [SerializeField]
    private Transform beginPoint;

    [SerializeField] private Transform firstSpawnPoint;

    [Header("Ramp mode settings")] [SerializeField]
    private bool isInRampMode;

    /// <summary>
    /// Switched on by Show and off by Hide, only when ramp mode is active.
    /// </summary>
    [SerializeField] private List<GameObject> rampmodeCollectionObjects = new List<GameObject>();

    [SerializeField] private Camera rampCamera;
    [SerializeField] private Transform spawnpointForRampMode;

    [SerializeField] private Transform secondSpawnpointForRampMode;
    [SerializeField] private Camera backgroundCamera;
    [SerializeField] private float rampTiming = 2.5f;

    /// <summary>
    /// Chunk size when a pack grants all characters or all rides; only the identifiers of one chunk
    /// are requested from ResourceLoader at a time.
    /// </summary>
    [SerializeField] private int numberOfItemsInABatch = 10;

    /// <summary>
    /// Applied to Time.timeScale in ramp mode only; the previous value is kept in oldTimeScale and
    /// put back by Hide.
    /// </summary>
    [SerializeField] private float newTimeScale = 0.75f;

    private int selectedPreviewPlayerIndex;

    /// <summary>
    /// Identifiers of the current load set; in batch mode they hold only the current chunk, so the
    /// GetNumberOf methods read the full data sheet lists instead.
    /// </summary>
    private List<string> ridesInPack = new List<string>();
    private List<string> charactersInPack = new List<string>();
    /// <summary>
    /// A non-empty batch list switches the pools into consuming mode (see HasAnyBatchesLoaded);
    /// only UnloadPool(true) empties them again.
    /// </summary>
    private List<List<DataCharacter>> dataCharacterBatches = new List<List<DataCharacter>>();
    private List<List<DataRide>> dataRidesBatches = new List<List<DataRide>>();

    private int diamondsInPack;

    /// <summary>
    /// Starts at -1 so that the first increment in InitializeNextCharacterAndRideIfPresent selects
    /// entry 0.
    /// </summary>
    private int selectedCharacterIndex = -1;
    private int selectedRideIndex = -1;

    private float oldBackgroundFOV = 25;

    /// <summary>
    /// Filled by the load callbacks in the order the loads complete, which need not match the
    /// identifier order.
    /// </summary>
    private List<GameObject> ridePool = new List<GameObject>();
    private List<CharacterScriptable> characterPool = new List<CharacterScriptable>();
    private int currentRideBatchIndex;
    private int currentCharacterBatchIndex;

    /// <summary>
    /// Requests and completions for the current load set; ReloadPool zeroes them, and the matching
    /// hasLoaded flag turns true once the two counts are equal.
    /// </summary>
    private int characterLoadRequests;
    private int charactersLoaded;
    private int rideLoadRequests;
    private int ridesLoaded;

    /// <summary>
    /// Seconds since the last spawn. InitializePreviewPlayers primes it to the limit, so the first
    /// spawn happens as soon as both loads finish.
    /// </summary>
    private float currentTransitionCooldown;
    private float cameraAngle;
    private float oldTimeScale;
    private bool canLoadNextPreviewPlayer;

    private bool hasLoadedCharacter;
    private bool hasLoadedRide;

    /// <summary>
    /// True only while LoadNextBatchAfterDelay waits; Update spawns nothing during that time.
    /// </summary>
    private bool isInLoadingDelay;

    /// <summary>
    /// Captured in Start so that OnDisable can undo the turntable orbit.
    /// </summary>
    private Quaternion originalRotationOfCameraRotationPivot = Quaternion.identity;

    private PreviewPlayerObject nextPlayerObject;

    /// <summary>
    /// Lets ramp mode alternate between its two spawnpoints. It is not reset by Show, so the
    /// alternation carries over between sessions.
    /// </summary>
    private Transform lastSpawnPoint;

    public ParsedDataSheet DataSheet => GameController.DataSheet;
    public PlayerData PlayerData => GameController.PlayerData;

    private void Start()
    {
        originalRotationOfCameraRotationPivot = cameraRotationPivot.rotation;
    }

    public void Show(bool rampMode = false)
    {
        isInRampMode = rampMode;

        selectedCharacterIndex = -1;
        selectedRideIndex = -1;
        // LoadNextPreviewPlayer increments before use, so with three slots the spawns go 1, 2, 0,
        // 1 and so on.
        selectedPreviewPlayerIndex = 0;

        currentRideBatchIndex = 0;
        currentCharacterBatchIndex = 0;

        hasLoadedCharacter = false;
        hasLoadedRide = false;

        isInLoadingDelay = false;

        // ReloadPool runs in here and requests whatever LoadPackData put in the identifier lists.
        // With empty lists both flags start true and every spawn falls back to the player's own
        // selected skins.
        InitializePreviewPlayers();

        if (isInRampMode)
        {
            for (var i = 0; i < rampmodeCollectionObjects.Count; i++)
            {
                rampmodeCollectionObjects[i].SetActive(true);
            }

            previewCamera.gameObject.SetActive(false);
            originalCamera.gameObject.SetActive(false);
            rampCamera.gameObject.SetActive(true);
            // Hands the ramp camera to the LevelManager main camera wrapper; the turntable branch
            // does the same with previewCamera.
            SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(rampCamera, 0);

            if (backgroundCamera != null)
            {
                // The old field of view is stored only when a background camera exists, matching
                // the null check in Hide.
                oldBackgroundFOV = backgroundCamera.fieldOfView;
                backgroundCamera.fieldOfView = 45;
            }

            // Stored only in ramp mode, and Hide restores it only in ramp mode, so the two
            // branches must stay paired.
            oldTimeScale = Time.timeScale;
            Time.timeScale = newTimeScale;
        }
        else
        {
            previewCamera.gameObject.SetActive(true);
            SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(previewCamera, 0);
        }

        // Activating the object lets Update begin ticking the cooldown and checking the load
        // flags.
        gameObject.SetActive(true);
        GameController.PreviewModeActive = true;
    }

    public void Hide()
    {
        // Must run first: it makes originalCamera the main camera again, releases the slots and
        // unloads every asset, including the batch lists.
        CleanupPreviewPlayers();
        // isInRampMode still holds the value given to Show, so this branch undoes exactly what
        // that call set up.
        if (isInRampMode)
        {
            for (var i = 0; i < rampmodeCollectionObjects.Count; i++)
            {
                rampmodeCollectionObjects[i].SetActive(false);
            }

            rampCamera.gameObject.SetActive(false);
            originalCamera.gameObject.SetActive(true);

            if (backgroundCamera != null)
                backgroundCamera.fieldOfView = oldBackgroundFOV;

            Time.timeScale = oldTimeScale;
        }
        else
        {
            previewCamera.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
        GameController.PreviewModeActive = false;
    }

    /// <summary>
    /// Runs on every deactivation, including Hide. It zeroes the diamond count, so
    /// GetNumberOfDiamondsInPack returns 0 until LoadPackData runs again, and it resets the orbit
    /// to its Start rotation.
    /// </summary>
    private void OnDisable()
    {
        diamondsInPack = 0;
        menuPlayer.ResetPlayerReference();
        cameraAngle = 0;
        cameraRotationPivot.rotation = originalRotationOfCameraRotationPivot;
        GameController.PreviewModeActive = false;
    }

    private void InitializePreviewPlayers()
    {
        // Called before instantiation so the asynchronous asset requests are already in flight
        // while the players are built.
        ReloadPool();

        for (int i = 0; i < previewPlayerInstances.Count; i++)
        {
            PreviewPlayerObject player = previewPlayerInstances[i];
            player.extraPreviewPlayerObj.SetActive(true);

            // Each Show creates a new Player for every slot and overwrites playerObj with it.
            player.playerObj = Instantiate(PlayerPrefab, player.extraPreviewPlayerObj.transform, false);
            Player playerObj = previewPlayerInstances[i].playerObj;

            var rb = playerObj.PhysicalPlayer.rigidbody;
            // Turntable players are flagged as menu players and kept kinematic; only ramp mode
            // gives them live physics.
            playerObj.PhysicalPlayer.IsMenuPlayer = !isInRampMode ? true : false;
            playerObj.PhysicalPlayer.IsPreviewPlayer = true;
            playerObj.PreviewCameraBehaviour = true;
            rb.isKinematic = isInRampMode ? false : true;
        }

        menuPlayer.PreviewCameraBehaviour = true;
        // The menu player stays hidden for the whole preview; CleanupPreviewPlayers shows it
        // again.
        menuPlayer.gameObject.SetActive(false);

        currentTransitionCooldown = !isInRampMode ? secondsUntilNextSpawn : rampTiming;
    }

    /// <summary>
    /// Advances to the next slot, dresses it, then places it. isFirstCharacter only matters on the
    /// turntable, where it chooses firstSpawnPoint over beginPoint; Update uses the default false.
    /// </summary>
    private void LoadNextPreviewPlayer(bool isFirstCharacter = false)
    {
        selectedPreviewPlayerIndex++;

        if (selectedPreviewPlayerIndex >= previewPlayerInstances.Count)
        {
            selectedPreviewPlayerIndex = 0;
        }

        nextPlayerObject = previewPlayerInstances[selectedPreviewPlayerIndex];

        InitializeNextCharacterAndRideIfPresent();

        var rb = nextPlayerObject.playerObj.PhysicalPlayer.rigidbody;

        // Without a rigidbody the slot is dressed but not moved, and lastSpawnPoint keeps its old
        // value.
        if (rb == null)
        {
            return;
        }

        Transform positionTransform = null;
        if (isInRampMode)
        {
            // After the second spawnpoint the first one is used; otherwise, including when
            // lastSpawnPoint is still null, the second one is used.
            if (lastSpawnPoint == secondSpawnpointForRampMode)
            {
                positionTransform = spawnpointForRampMode;
            }
            else
            {
                positionTransform = secondSpawnpointForRampMode;
            }
            // Clears momentum left from the slot's previous run down the ramp. On the turntable
            // the body is kinematic, so only its position is set.
            rb.velocity = Vector3.zero;
            rb.rotation = positionTransform.rotation;
        }
        else
        {
            if (!isFirstCharacter)
            {
                positionTransform = beginPoint;
            }
            else
            {
                positionTransform = firstSpawnPoint;
            }
        }
        rb.position = positionTransform.position;

        lastSpawnPoint = positionTransform;
    }

    /// <summary>
    /// Works in two modes. Without batches, the index walks the pool (0, 1, 2) and wraps to 0
    /// through IsInRange. With any batch loaded, the index is forced to 0 and the entry is removed,
    /// so each asset is shown once. Empty pools and null assets fall back to the player's selected
    /// skins.
    /// </summary>
    private void InitializeNextCharacterAndRideIfPresent()
    {
        if (characterPool.Count > 0)
        {
            selectedCharacterIndex++;
            if (HasAnyBatchesLoaded())
            {
                selectedCharacterIndex = 0;
            }

            if (!characterPool.IsInRange(selectedCharacterIndex))
            {
                selectedCharacterIndex = 0;
            }

            var character = characterPool[selectedCharacterIndex];

            if (HasAnyBatchesLoaded())
            {
                characterPool.RemoveAt(selectedCharacterIndex);
            }

            // An entry can be null when a loaded object was not a CharacterScriptable (see
            // OnCharacterLoaded); such entries fall back to LoadPlayerCharacter.
            if (nextPlayerObject != null && character != null)
            {
                nextPlayerObject.playerObj.InitializeCharacter(character);
            }
            else
            {
                LoadPlayerCharacter();
            }
        }
        else
        {
            LoadPlayerCharacter();
        }

        if (ridePool.Count > 0)
        {
            selectedRideIndex++;

            if (HasAnyBatchesLoaded())
            {
                selectedRideIndex = 0;
            }

            if (!ridePool.IsInRange(selectedRideIndex))
            {
                selectedRideIndex = 0;
            }

            var ride = ridePool[selectedRideIndex];

            if (HasAnyBatchesLoaded())
            {
                ridePool.RemoveAt(selectedRideIndex);
            }

            if (nextPlayerObject != null && ride != null)
            {
                nextPlayerObject.playerObj.Init(null, ride);
            }
            else
            {
                LoadPlayerRide();
            }
        }
        else
        {
            LoadPlayerRide();
        }

        // The next batch loads only after both pools are empty. Example: 23 characters with a
        // batch size of 10 give chunks of 10, 10 and 3, and after the third chunk the index wraps
        // to 0. ReloadPool clears the hasLoaded flags, so Update waits for the new loads.
        if (HasAnyBatchesLoaded() && ridePool.Count == 0 && characterPool.Count == 0)
        {
            LoadNextBatch();
        }
    }

    private void Update()
    {
        currentTransitionCooldown += Time.deltaTime;
        float currentLimit = !isInRampMode ? secondsUntilNextSpawn : rampTiming;
        if (currentTransitionCooldown > currentLimit)
        {
            // The flag stays set until a spawn actually happens, so a spawn held back by loading
            // fires on the first frame both loads are done.
            canLoadNextPreviewPlayer = true;
        }

        if (canLoadNextPreviewPlayer && !isInLoadingDelay && hasLoadedCharacter && hasLoadedRide)
        {
            // The cooldown restarts only when a spawn happens, never while one is being held back.
            currentTransitionCooldown = 0;
            LoadNextPreviewPlayer();
            canLoadNextPreviewPlayer = false;
        }

        if (isInRampMode)
        {
            return;
        }

        // cameraAngle holds only this frame's step: cameraSpeed degrees per second around world up
        // through CenterPoint.
        cameraAngle = cameraSpeed * Time.deltaTime;
        cameraRotationPivot.RotateAround(CenterPoint.position, Vector3.up, cameraAngle);
    }

    /// <summary>
    /// Clears only the identifier lists, not the pools or batches. "CH_ALL" and "RI_ALL" expand to
    /// the first chunk of every available item, other reward types are ignored, and if several
    /// diamond rewards exist the last one wins; int.Parse throws on a non-numeric value.
    /// </summary>
    public void LoadPackData(DataIAPPack pack)
    {
        var allRewards = DataSheet.General.GetSingleRewardCollectionById(pack.packRewardKey);

        charactersInPack.Clear();
        ridesInPack.Clear();

        for (int i = 0; i < allRewards.Count; i++)
        {
            SingleReward reward = allRewards[i];
            switch (reward.rewardType)
            {
                case "character":
                    if (reward.rewardValue == "CH_ALL")
                    {
                        LoadAllCharactersAndPrepareBatchCollection();
                    }
                    else
                    {
                        charactersInPack.Add(reward.rewardValue);
                    }

                    break;
                case "ride":
                    if (reward.rewardValue == "RI_ALL")
                    {
                        LoadAllRidesAndPrepareBatchCollection();
                    }
                    else
                    {
                        ridesInPack.Add(reward.rewardValue);
                    }

                    break;
                case "diamond":
                    diamondsInPack = int.Parse(reward.rewardValue);
                    break;
            }
        }
    }

    private void LoadAllCharactersAndPrepareBatchCollection()
    {
        var characters = DataSheet.Characters.AvailableCharacters;
        // Keeps every chunk for LoadNextBatch, but appends only chunk 0's identifiers for loading
        // now.
        dataCharacterBatches = characters.ChunkBy(numberOfItemsInABatch);
        currentCharacterBatchIndex = 0;
        var batchList = dataCharacterBatches[currentCharacterBatchIndex];
        for (int i = 0; i < batchList.Count; i++)
        {
            charactersInPack.Add(batchList[i].identifier);
        }
    }

    private void LoadAllRidesAndPrepareBatchCollection()
    {
        var rides = DataSheet.Rides.AvailableRides;
        dataRidesBatches = rides.ChunkBy(numberOfItemsInABatch);
        currentRideBatchIndex = 0;
        var batchList = dataRidesBatches[currentRideBatchIndex];
        for (int i = 0; i < batchList.Count; i++)
        {
            ridesInPack.Add(batchList[i].identifier);
        }
    }

    private void LoadNextBatch()
    {
        if (!HasAnyBatchesLoaded())
        {
            return;
        }

        // When only characters are batched, the explicit ride identifiers are copied before
        // UnloadPool clears them and are added back, so they reload together with each new
        // character batch.
        var keptRides = dataRidesBatches.Count == 0 ? new List<string>(ridesInPack) : null;

        UnloadPool();

        if (keptRides != null)
        {
            ridesInPack.AddRange(keptRides);
        }

        // Each batched kind moves forward one chunk, wraps to 0 after the last, and resets its
        // selection to -1.
        if (dataCharacterBatches.Count > 0)
        {
            currentCharacterBatchIndex++;
            if (!dataCharacterBatches.IsInRange(currentCharacterBatchIndex))
            {
                currentCharacterBatchIndex = 0;
            }

            charactersInPack.Clear();
            var batchList = dataCharacterBatches[currentCharacterBatchIndex];
            for (int i = 0; i < batchList.Count; i++)
            {
                charactersInPack.Add(batchList[i].identifier);
            }

            selectedCharacterIndex = -1;
        }

        if (dataRidesBatches.Count > 0)
        {
            currentRideBatchIndex++;
            if (!dataRidesBatches.IsInRange(currentRideBatchIndex))
            {
                currentRideBatchIndex = 0;
            }

            ridesInPack.Clear();
            var batchList = dataRidesBatches[currentRideBatchIndex];
            for (int i = 0; i < batchList.Count; i++)
            {
                ridesInPack.Add(batchList[i].identifier);
            }

            selectedRideIndex = -1;
        }

        ReloadPool();
    }

    /// <summary>
    /// Releases each identifier's asset path, then empties the pools and identifier lists.
    /// clearBatches is passed only by CleanupPreviewPlayers, which ends batch mode; the
    /// unused-asset purge and the forced collection free the released memory.
    /// </summary>
    private void UnloadPool(bool clearBatches = false)
    {
        for (int i = 0; i < charactersInPack.Count; i++)
        {
            string character = charactersInPack[i];
            Singleton<ResourceLoader>.Instance.Unload(
                $"Player/Characters/{character}");
        }

        for (int i = 0; i < ridesInPack.Count; i++)
        {
            string ride = ridesInPack[i];
            Singleton<ResourceLoader>.Instance.Unload(
                $"Player/Rides/{ride}");
        }

        ridePool.Clear();
        characterPool.Clear();

        charactersInPack.Clear();
        ridesInPack.Clear();

        if (clearBatches)
        {
            dataCharacterBatches.Clear();
            dataRidesBatches.Clear();
        }

        Resources.UnloadUnusedAssets();

        System.GC.Collect();
    }

    /// <summary>
    /// Blocks spawning for three seconds through isInLoadingDelay, then moves to the next batch.
    /// </summary>
    private System.Collections.IEnumerator LoadNextBatchAfterDelay()
    {
        isInLoadingDelay = true;
        yield return CoroutineUtil.WaitForSeconds(3);
        LoadNextBatch();
        isInLoadingDelay = false;
        yield return null;
    }

    private void ReloadPool()
    {
        // Empty lists count as already loaded, because no callback will arrive for them. The pools
        // are not cleared here; callers clear them through UnloadPool.
        hasLoadedRide = ridesInPack.Count == 0;
        hasLoadedCharacter = charactersInPack.Count == 0;
        characterLoadRequests = 0;
        charactersLoaded = 0;
        rideLoadRequests = 0;
        ridesLoaded = 0;

        for (int i = 0; i < charactersInPack.Count; i++)
        {
            string character = charactersInPack[i];
            characterLoadRequests++;
            Singleton<ResourceLoader>.Instance.Load(
                $"Player/Characters/{character}",
                OnCharacterLoaded);
        }

        for (int i = 0; i < ridesInPack.Count; i++)
        {
            string ride = ridesInPack[i];
            rideLoadRequests++;
            Singleton<ResourceLoader>.Instance.Load(
                $"Player/Rides/{ride}",
                OnRideLoaded);
        }
    }

    /// <summary>
    /// Counts every completion, even when the cast yields null; that null entry is later skipped in
    /// favour of the player's own skin.
    /// </summary>
    private void OnCharacterLoaded(Object charData)
    {
        charactersLoaded++;
        characterPool.Add(charData as CharacterScriptable);
        if (characterLoadRequests == charactersLoaded)
        {
            hasLoadedCharacter = true;
        }
    }

    private void OnRideLoaded(Object prefab)
    {
        ridesLoaded++;
        ridePool.Add(prefab as GameObject);
        if (rideLoadRequests == ridesLoaded)
        {
            hasLoadedRide = true;
        }
    }

    private void CleanupPreviewPlayers()
    {
        // Ends preview behaviour on the menu player and on each slot before the slots are hidden
        // and the menu player is shown again.
        menuPlayer.PreviewCameraBehaviour = false;

        for (int i = 0; i < previewPlayerInstances.Count; i++)
        {
            var player = previewPlayerInstances[i];
            player.playerObj.Cleanup();
            player.playerObj.PhysicalPlayer.IsPreviewPlayer = false;
            previewPlayerInstances[i].extraPreviewPlayerObj.SetActive(false);
        }

        menuPlayer.gameObject.SetActive(true);
        SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(originalCamera, 0);

        UnloadPool(true);
    }

    private void LoadPlayerCharacter()
    {
        // Dresses the current slot with the player's own main character skin and leaves its ride
        // unchanged; the load flag is set right away because no asynchronous load is involved.
        string skinId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        nextPlayerObject.playerObj.InitByIds(skinId, null);
        hasLoadedCharacter = true;
    }

    private void LoadPlayerRide()
    {
        string skinId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        nextPlayerObject.playerObj.InitByIds(null, skinId);
        hasLoadedRide = true;
    }

    private bool HasAnyBatchesLoaded()
    {
        // True from an "all" reward in LoadPackData until UnloadPool(true) runs.
        return dataCharacterBatches.Count > 0 || dataRidesBatches.Count > 0;
    }

    public int GetNumberOfRidesInPack()
    {
        // In batch mode ridesInPack holds only the current chunk, so the full count of available
        // rides is returned instead.
        return dataRidesBatches.Count > 0 ? DataSheet.Rides.AvailableRides.Count : ridesInPack.Count;
    }

    public int GetNumberOfCharactersInPack()
    {
        return dataCharacterBatches.Count > 0 ? DataSheet.Characters.AvailableCharacters.Count : charactersInPack.Count;
    }

    public int GetNumberOfDiamondsInPack()
    {
        return diamondsInPack;
    }

    /// <summary>
    /// Inspector-configured slot; playerObj is replaced at runtime by InitializePreviewPlayers.
    /// </summary>
    [System.Serializable]
    public class PreviewPlayerObject
    {
        public GameObject extraPreviewPlayerObj;
        public Player playerObj;
        public int currentSpawnIndex = 1;
    }
}
