/*
 * Replays a recorded run as a ghost rider. LoadRecording decodes recording bytes, taken from the
 * argument or from the selected track's resource, and picks character and ride ids from the level
 * data, random overrides, or in multiplayer the recording itself. It requests both through
 * InitByIds and converts the records into loadedRecording. The load callbacks lead to
 * InternalInit, which builds the inert ghost and swaps its materials to ghostShader, after which
 * IsFullyInitialized turns true. Each frame, Update fades the ghost by its distance to the player
 * and steers a time offset so it keeps pace, while PlayRecordingRoutine places it by interpolating
 * the recording at that time. After the last record the trigger is armed, and the player's touch
 * leads to TriggerDeath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GhostPlayer : MonoBehaviour
{
    /// <summary>
    /// Renderers whose materials received ghostShader; Update writes the fade value to their
    /// materials.
    /// </summary>
    private List<UnityEngine.Renderer> ghostRenderers = new List<UnityEngine.Renderer>();
    /// <summary>
    /// Update only produces targets between 0.5 and 1, so -1 forces the next Update to write the
    /// fade to freshly built materials.
    /// </summary>
    private float lastSetAlpha = -1;
    public Transform characterContainer;
    public Transform rideContainer;
    public Shader ghostShader;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private GameController GameController
    {
        get
        {
            return Singleton<GameController>.Instance;
        }
    }

    [HideInInspector]
    public Character CharInstance;
    [HideInInspector]
    public Ride RideInstance;

    /// <summary>
    /// Reused for every interpolated result, so each call to GetPositionForGameTime overwrites the
    /// object returned by the previous call.
    /// </summary>
    private RecordObject cachedRecordObj = new RecordObject();
    private List<RecordObject> loadedRecording = new List<RecordObject>();

    /// <summary>
    /// Set by InternalInit once both parts exist, and by LoadRecording in the tutorial or on error,
    /// so Update stops waiting even when no ghost was built.
    /// </summary>
    private bool didFinishLoading;
    public bool IsFullyInitialized
    {
        get
        {
            if (didFinishLoading)
            {
                return true;
            }
            return false;
        }
    }

    public void InitByIds(string characterIdentifier, string rideIdentifier)
    {
        StartCoroutine(InternalInitByIds(characterIdentifier, rideIdentifier));
    }

    /// <summary>
    /// The character is requested first, then the ride one frame later; their callbacks feed
    /// InitializeCharacter and Init.
    /// </summary>
    public IEnumerator InternalInitByIds(string characterIdentifier, string rideIdentifier)
    {
        Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + characterIdentifier, OnCharacterLoaded);
        yield return null;
        Singleton<ResourceLoader>.Instance.Load("Player/Rides/" + rideIdentifier, OnRideLoaded);
    }

    private void OnCharacterLoaded(Object charData)
    {
        InitializeCharacter(charData as CharacterScriptable);
    }

    private void OnRideLoaded(Object prefab)
    {
        Init(null, prefab as GameObject);
    }

    /// <summary>
    /// Reuses the current character when it was made from the same prefab; otherwise it replaces
    /// it. Init(null, null) runs even with null data, so InternalInit can check whether both
    /// character and ride are now present.
    /// </summary>
    public void InitializeCharacter(CharacterScriptable characterData)
    {
        if (characterData != null)
        {
            if (CharInstance != null && CharInstance.CharData.Prefab != characterData.Prefab)
            {
                Destroy(CharInstance.gameObject);
                CharInstance = null;
            }
            if (CharInstance == null)
            {
                GameObject go = Instantiate(characterData.Prefab, Vector3.zero, Quaternion.identity);
                CharInstance = go.GetComponent<Character>();
            }
            CharInstance.Init(characterData);
            CharInstance.transform.SetParent(characterContainer.transform, false);
            CharInstance.enabled = false;
        }
        Init(null, null);
    }

    public void Init(GameObject characterPrefab, GameObject ridePrefab)
    {
        StartCoroutine(InternalInit(characterPrefab,ridePrefab));
    }

    /// <summary>
    /// The character, the ride and the final setup each take their own frame. Only the call that
    /// finds both instances present links them and marks loading finished.
    /// </summary>
    private IEnumerator InternalInit(GameObject characterPrefab, GameObject ridePrefab)
    {
        // New materials need the fade again, so the cached alpha is invalidated.
        lastSetAlpha = -1;
        if (characterPrefab != null)
        {
            if (CharInstance != null)
            {
                Destroy(CharInstance.gameObject);
            }
            GameObject characterObject = Instantiate(characterPrefab, Vector3.zero, Quaternion.identity);
            CharInstance = characterObject.GetComponent<Character>();
            CharInstance.transform.SetParent(characterContainer.transform, false);
            CharInstance.enabled = false;
            // The layer change is followed by moving the trigger's collider object back to
            // Obstacle, so it can still register the player.
            characterObject.SetLayerRecursively(LayerMask.NameToLayer("Ghost"));
            ghostPlayerTrigger.SetLayer(LayerMask.NameToLayer("Obstacle"));

            // Colliders are disabled and rigidbodies put to sleep so that the ghost neither blocks
            // nor simulates physics.
            Collider[] colliders = CharInstance.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
                col.enabled = false;
            }

            Rigidbody[] rigidbodies = CharInstance.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in rigidbodies)
            {
                rb.Sleep();
            }
        }

        yield return null;

        if (ridePrefab != null)
        {
            if (RideInstance != null)
            {
                Destroy(RideInstance.gameObject);
            }
            GameObject rideObject = Instantiate(ridePrefab, Vector3.zero, Quaternion.identity);
            RideInstance = rideObject.GetComponent<Ride>();
            RideInstance.transform.SetParent(rideContainer.transform, false);
            RideInstance.enabled = false;
            rideObject.SetLayerRecursively(LayerMask.NameToLayer("Ghost"));
            ghostPlayerTrigger.SetLayer(LayerMask.NameToLayer("Obstacle"));

            Collider[] colliders = RideInstance.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
                col.enabled = false;
            }

            Rigidbody[] rigidbodies = RideInstance.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in rigidbodies)
            {
                rb.Sleep();
            }
        }

        yield return null;

        // Applied to the whole ghost once both parts have been placed, then the trigger is set
        // back to Obstacle as above.
        gameObject.SetLayerRecursively(LayerMask.NameToLayer("Ghost"));
        ghostPlayerTrigger.SetLayer(LayerMask.NameToLayer("Obstacle"));

        if (CharInstance != null && RideInstance != null)
        {
            // The character's IK is driven by the ride's RideIKController, so this step needs both
            // instances.
            CharInstance.RideIK = RideInstance.GetComponent<RideIKController>();
            CharInstance.InitIK();

            ghostRenderers.Clear();
            Renderer[] charRenderers = CharInstance.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < charRenderers.Length; i++)
            {
                if (charRenderers[i] is MeshRenderer || charRenderers[i] is SkinnedMeshRenderer)
                {
                    for (int j = 0; j < charRenderers[i].materials.Length; j++)
                    {
                        // Materials whose names start with "NULL" keep their shader and do not by
                        // themselves add the renderer to ghostRenderers.
                        if (!StringExt.StringUtil.StartsWithFast(charRenderers[i].materials[j].name, "NULL"))
                        {
                            charRenderers[i].materials[j].shader = ghostShader;
                            if (!ghostRenderers.Contains(charRenderers[i]))
                                ghostRenderers.Add(charRenderers[i]);
                        }
                    }
                }
            }

            Renderer[] rideRenderers = RideInstance.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rideRenderers.Length; i++)
            {
                if (rideRenderers[i] is MeshRenderer || rideRenderers[i] is SkinnedMeshRenderer)
                {
                    for (int j = 0; j < rideRenderers[i].materials.Length; j++)
                    {
                        if (!StringExt.StringUtil.StartsWithFast(rideRenderers[i].materials[j].name, "NULL"))
                        {
                            rideRenderers[i].materials[j].shader = ghostShader;
                            if (!ghostRenderers.Contains(rideRenderers[i]))
                                ghostRenderers.Add(rideRenderers[i]);
                        }
                    }
                }
            }

            didFinishLoading = true;
        }
    }

    /// <summary>
    /// Loads "Track Data/Recordings/" plus the selected track's resource name. A missing asset
    /// leaves binaryAsset null, and the .bytes access then throws, which LoadRecording's catch
    /// handles.
    /// </summary>
    private byte[] GetBytesFromRecordingFile()
    {
        byte[] bytes;

        var filename = Singleton<GameController>.Instance.GetPlayerSelectedTrackResourceName();
        TextAsset binaryAsset = Resources.Load("Track Data/Recordings/" + filename) as TextAsset;
        bytes = binaryAsset.bytes;

        return bytes;
    }

    /// <summary>
    /// With null bytes the track's bundled recording is used. In the tutorial no ghost is loaded,
    /// and loading is marked done with an empty recording, so PlayRecording does nothing.
    /// </summary>
    public void LoadRecording(byte[] bytes)
    {
        if (TutorialManager.TutorialState != TutorialState.NONE)
        {
            didFinishLoading = true;
            return;
        }
        // Cleared before the try, so any failure below leaves an empty recording.
        loadedRecording.Clear();
        try
        {
            if (bytes == null)
            {
                bytes = GetBytesFromRecordingFile();
            }

            RecordingContainerBinary recording = RecordingContainerBinary.ToObject(bytes);
            int levelIndex = (int)PlayerData.selectedLevelIndex;
            // Outside multiplayer the level decides the ghost's look; in multiplayer the ids
            // stored in the recording are used.
            string charId = this.GameController.GameMode != GameMode.Multiplayer ? DataSheet.Levels.GetGhostCharacterIdForLevel(levelIndex) : recording.characterId;
            string rideId = this.GameController.GameMode != GameMode.Multiplayer ? DataSheet.Levels.GetGhostRideIdForLevel(levelIndex) : recording.rideId;

            // The random overrides apply only outside multiplayer, and an empty override keeps the
            // id chosen above.
            if (DataSheet.Settings.GetBool("ghost_override_charride_enabled") && this.GameController.GameMode != GameMode.Multiplayer)
            {
                var tempId = DataSheet.Settings.GetRandomOverrideGhostCharacter();

                if (!string.IsNullOrEmpty(tempId))
                {
                    charId = tempId;
                }

                tempId = DataSheet.Settings.GetRandomOverrideGhostRide();

                if (!string.IsNullOrEmpty(tempId))
                {
                    rideId = tempId;
                }
            }

            if (string.IsNullOrEmpty(charId) || string.IsNullOrEmpty(rideId))
            {
                // Caught below, which logs the error and marks loading as finished.
                throw new System.Exception("Unable to get identifiers");
            }

            // Building starts before the records are converted; loadedRecording is swapped in only
            // after every record converts, so a failure midway leaves it empty.
            InitByIds(charId, rideId);

            List<RecordObject> _loadedRecording = new List<RecordObject>(recording.recording.Count);

            foreach (RecordObjectBinary _recordObj in recording.recording)
            {
                _loadedRecording.Add(new RecordObject(_recordObj));
            }

            loadedRecording = _loadedRecording;
        }
        catch (System.Exception e)
        {
            Debug.LogError("An error occured loading the ghost player recording! Output : " + e);
            didFinishLoading = true;
            return;
        }
    }

    /// <summary>
    /// Destroys the spawned character and ride and then this ghost object.
    /// </summary>
    public void Cleanup()
    {
        if (RideInstance != null)
        {
            Destroy(RideInstance.gameObject);
        }

        if (CharInstance != null)
        {
            Destroy(CharInstance.gameObject);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// The squared distance at which the 2^-x term in Update reaches one half.
    /// </summary>
    const float C_halfAlphaDistSqr = 1;
    [SerializeField] private GhostPlayerTrigger ghostPlayerTrigger;
    private bool isPlaying;

    private void Update()
    {
        if (!IsFullyInitialized)
        {
            return;
        }

        Vector3 playerPosition = SingleSceneSingleton<LevelManager>.Instance.PhysicalPlayer.transform.position;
        Vector3 dir = (transform.position - playerPosition);
        float distSqr = dir.sqrMagnitude;

        // Worked values: distSqr 0 gives 0, then 0.5 after the remap below; distSqr 1 gives 0.5,
        // then 0.75; far away both approach 1.
        float target = 1 - Mathf.Pow(2, -distSqr / C_halfAlphaDistSqr);

        target = (target + 1) / 2;

        if (DidFinishGhost)
        {
            target = 1;
        }

        // Materials are touched only when the value changes, so standing still costs no material
        // writes.
        if (lastSetAlpha != target)
        {
            lastSetAlpha = target;

            for (int i = 0; i < ghostRenderers.Count; i++)
            {
                UnityEngine.Renderer _renderer = ghostRenderers[i];

                foreach (Material _mat in _renderer.materials)
                {
                    _mat.SetFloat(UphillRushHash.SHADER_GHOST_FADE, target);
                }
            }
        }

        // Game time near zero means a new run, so all pacing state resets and the finish trigger
        // is disarmed.
        if (SingleSceneSingleton<LevelManager>.Instance.GameTime <= 0.1f)
        {
            // 0.5 matches the fixed record time that PlayRecordingRoutine uses before DidStart.
            TimeOffset = 0.5f;
            TimeOffsetCooldown = TimeOffsetRate;
            TimeOffsetStrength = initialStrength;
            DidStart = false;
            DidFinishGhost = false;
            ghostPlayerTrigger.SetCollider(false);

        }

        if (DidFinishGhost == false)
        {
            // Until game time reaches 0.5 the ghost holds the pose at record time 0.5. After that
            // the offset drops to 0 and the ghost follows game time plus the steering offset.
            if (!DidStart && SingleSceneSingleton<LevelManager>.Instance.GameTime >= 0.5f)
            {
                TimeOffset = 0f;
                DidStart = true;
            }

            // Steering runs whenever the cooldown drops below zero, then waits TimeOffsetRate
            // (0.01 s) again.
            if (TimeOffsetCooldown < 0)
            {

                // Steering strength changes only when the ghost is more than 3 units away (squared
                // distance over 9). dir.x below 0 means the ghost lies at smaller x than the
                // player.
                if (dir.sqrMagnitude > 9)
                {
                    if (dir.x < 0)
                    {
                        //do minus increase
                        if (TimeOffsetState)
                        {
                            TimeOffsetState = false;
                        }
                        else
                        {
                            TimeOffsetStrength += TimeOffsetStrengthRatePlus;
                        }
                    }
                    else
                    {
                        //do plus increase
                        if (!TimeOffsetState)
                        {
                            TimeOffsetState = true;
                        }
                        else
                        {
                            TimeOffsetStrength -= TimeOffsetStrengthRateMinus;
                        }
                    }

                    TimeOffsetStrength = Mathf.Clamp(TimeOffsetStrength, -TimeOffsetStrengthMax, TimeOffsetStrengthMax);
                }

                // The offset moves by 0.1 × strength × deltaTime even within 3 units; at the
                // initial strength of -1 and a deltaTime of 0.02, that takes 0.002 s off the
                // ghost's time.
                TimeOffset += TimeOffsetValuePerUpdate * TimeOffsetStrength * Time.deltaTime;
                TimeOffsetCooldown = TimeOffsetRate;
            }
            else
            {
                TimeOffsetCooldown -= Time.deltaTime;
            }

            // Read by PlayRecordingRoutine as the record time to show.
            CalculatedTime = SingleSceneSingleton<LevelManager>.Instance.GameTime + TimeOffset;
        }
    }

    private float CalculatedTime;
    private float TimeOffset = 0.5f;
    private float TimeOffsetCooldown = 0;
    private float TimeOffsetStrength = initialStrength;
    private const float initialStrength = -1;
    private const float TimeOffsetStrengthMax = 5;
    const float TimeOffsetStrengthRatePlus = 0.02f;
    const float TimeOffsetStrengthRateMinus = 0.05f;
    private float TimeOffsetRate = 0.01f;
    private float TimeOffsetValuePerUpdate = 0.1f;
    private bool TimeOffsetState;
    private bool DidStart;

    /// <summary>
    /// One set of x, y and z offset curves, sampled over 0 to 1 by PlayCurves.
    /// </summary>
    [System.Serializable]
    public class DeathCurves
    {
        public AnimationCurve posX;
        public AnimationCurve posY;
        public AnimationCurve posZ;
    }

    [SerializeField]
    private List<DeathCurves> ghostDeathCurves = new List<DeathCurves>();

    private Coroutine playRecordingRoutine;

    /// <summary>
    /// Does nothing with an empty recording or while already playing. The routine is started only
    /// once, so a later call after a pause just resumes it.
    /// </summary>
    public void PlayRecording()
    {
        if (loadedRecording.Count == 0) return;
        if (isPlaying) return;
        isPlaying = true;
        if (playRecordingRoutine != null) return;
        playRecordingRoutine = StartCoroutine(PlayRecordingRoutine());
    }

    public void UnpauseRecording()
    {
        isPlaying = true;
    }

    public void PauseRecording()
    {
        isPlaying = false;
    }

    private bool DidFinishGhost;
    /// <summary>
    /// Runs for the life of the object. Paused frames only yield, and before DidStart the ghost
    /// shows record time 0.5.
    /// </summary>
    private IEnumerator PlayRecordingRoutine()
    {
        while (true)
        {
            if (!isPlaying)
            {
                yield return null;
                continue;
            }
            if (!DidFinishGhost)
            {

                float time = CalculatedTime;

                if (!DidStart)
                {
                    time = 0.5f;
                }

                // Never null here, since PlayRecording requires records. Times before the first
                // record hold the first pose, because Lerp clamps negative factors to 0.
                RecordObject record = GetPositionForGameTime(time);

                transform.position = record.position;
                transform.rotation = record.rotation;

                // The last record itself comes back only once game time reaches its timestamp. The
                // loop then continues without yielding into the finish branch in the same frame.
                if (record == loadedRecording.Last())
                {
                    DidFinishGhost = true;
                    ghostPlayerTrigger.SetCollider(true);
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                // The finish wobble runs until Update clears DidFinishGhost at a new run; then it
                // is stopped.
                ghostBreakRoutine = StartCoroutine(PlayGhostDeathRoutine());
                while (DidFinishGhost)
                {
                    yield return null;
                }
                if (ghostBreakRoutine != null)
                {
                    StopCoroutine(ghostBreakRoutine);
                }
            }
        }
    }

    private Coroutine ghostBreakRoutine;

    [SerializeField]
    AnimationCurve ghostBreakCurve;
    /// <summary>
    /// Samples ghostBreakCurve 300 times over [0, 1) as x offsets and plays them from the finish
    /// position over one second. The loop ends early once the trigger collider is off, which
    /// happens when the player hits it, so TriggerDeath's animation takes over.
    /// </summary>
    private IEnumerator PlayGhostDeathRoutine()
    {
        Vector3 finishPosition = transform.position;

        List<Vector3> playDeathList = new List<Vector3>();

        int sampleCount = 300;

        for (int i = 0; i < sampleCount; i++)
        {
            float value = i / (float)sampleCount;

            float posX = ghostBreakCurve.Evaluate(value);

            playDeathList.Add(new Vector3(posX, 0, 0));
        }

        float duration = 1f;
        float time = 0f;

        while (time < duration)
        {
            if (!ghostPlayerTrigger.GetColliderState())
            {
                break;
            }

            float progress = time / duration;
            float val = Mathf.Lerp(0, sampleCount, progress);

            // progress can reach about 1 on the last frame, rounding to 300, so the index is
            // clamped to the last of the 300 samples.
            int index = Mathf.RoundToInt(val);

            if (index >= playDeathList.Count)
            {
                index = playDeathList.Count - 1;
            }

            Vector3 positionToTake = playDeathList[index];

            this.transform.position = finishPosition + positionToTake;

            time += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Linear scan for the first record later than gameTime, lerping from the one before it. With
    /// records at 1.0 and 2.0 and gameTime 1.25, the factor is 0.25. Past the end, the last record
    /// is returned; null comes back only for an empty recording.
    /// </summary>
    private RecordObject GetPositionForGameTime(float gameTime)
    {
        if (cachedRecordObj == null)
        {
            cachedRecordObj = new RecordObject();
        }

        for (int i = 0; i < loadedRecording.Count; i++)
        {
            RecordObject first = loadedRecording[i];
            RecordObject second = (i != loadedRecording.Count - 1) ? loadedRecording[i + 1] : first;

            // The last index pairs a record with itself, which marks the end of the recording.
            if (first == second)
            {
                //gameover. return last record
                return first;
            }

            if (second.timestamp > gameTime)
            {
                float currentTimestampDifference = (second.timestamp - first.timestamp);
                float currentGameTimeDifference = (gameTime - first.timestamp);
                float diffFactor = currentGameTimeDifference / currentTimestampDifference;

                Vector3 pos = Vector3.Lerp(first.position, second.position, diffFactor);
                Quaternion rot = Quaternion.Lerp(first.rotation, second.rotation, diffFactor);

                cachedRecordObj.position = pos;
                cachedRecordObj.rotation = rot;
                cachedRecordObj.timestamp = gameTime;

                return cachedRecordObj;
            }
        }

        return null;
    }


    /// <summary>
    /// Picks one of the ghostDeathCurves sets at random; Random.Range with int arguments excludes
    /// Count.
    /// </summary>
    public void TriggerDeath()
    {
        var index = UnityEngine.Random.Range(0, ghostDeathCurves.Count);

        var curveObjs = ghostDeathCurves[index];

        StartCoroutine(PlayCurves(curveObjs));
    }

    /// <summary>
    /// Plays the sampled curve offsets from the current position over two seconds. Lerping to
    /// sampleCount - 1 keeps the rounded index within the 300 samples.
    /// </summary>
    IEnumerator PlayCurves(DeathCurves curves)
    {
        Vector3 initialPosition = transform.position;

        List<Vector3> playDeathList = new List<Vector3>();

        int sampleCount = 300;

        for (int i = 0; i < sampleCount; i++)
        {
            float value = i / (float)sampleCount;

            float posX = curves.posX.Evaluate(value);

            float posY = curves.posY.Evaluate(value);
            float posZ = curves.posZ.Evaluate(value);

            playDeathList.Add(new Vector3(posX, posY, posZ));
        }

        float duration = 2f;
        float time = 0f;

        while (time < duration)
        {
            float progress = time / duration;
            float val = Mathf.Lerp(0, sampleCount - 1, progress);
            
            int index = Mathf.RoundToInt(val);

            Vector3 positionToTake = playDeathList[index];

            this.transform.position = initialPosition + positionToTake;

            time += Time.deltaTime;
            yield return null;
        }
    }

}
