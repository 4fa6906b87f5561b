/*
 * Loads track files into per-track containers of instantiated pieces, keeps per-source piece
 * counts, caches checkpoint and start poses, and saves edited pieces back to track files.
 * LoadAllASync replaces the tracks list and starts a routine that staggers one loading coroutine
 * per track and waits until each has removed its container from loadingTrackContainers. In endless
 * mode, InitializeEndlessModeRoutine reads trackContainers, so it has to run after loading; it
 * builds a pool of track indexes plus cumulative height offsets, and EndlessUpdate then joins two
 * active containers end to end as the player moves. Delete, Clear, SpawnBuildingBlockEditor and
 * SpawnPieceAt act only on the first track and container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrackManager : SingleSceneSingleton<TrackManager>
{

    #region Endless mode

    /// <summary>
    /// Load state of one track: its file name and location, parsed data, spawned pieces and
    /// per-source counts, which AddPiece and RemovePiece keep in step with buildingBlocks.
    /// </summary>
    [Serializable]
    public class TrackLoadData
    {
        public string levelName;
        public TrackFileLocation trackFileLocation;
        public Track trackData;
        public List<Piece> buildingBlocks = new List<Piece>();
        public int totalBlockCounter;
        public Dictionary<string, int> buildingBlockCounter = new Dictionary<string, int>();
        public GameObject[] staticObjects;


        /// <summary>
        /// Increments the count for the piece's Source, creating the entry at 1 on first use, so
        /// two pieces from the same source give a count of 2 and raise totalBlockCounter by two.
        /// </summary>
        public void AddPiece(Piece piece)
        {
            buildingBlocks.Add(piece);
            if (buildingBlockCounter.ContainsKey(piece.Data.Source))
                buildingBlockCounter[piece.Data.Source]++;
            else
                buildingBlockCounter.Add(piece.Data.Source, 1);
            totalBlockCounter++;
        }

        /// <summary>
        /// Counts are only decremented when the piece was actually in the list; a source entry is
        /// removed when it reaches zero, so buildingBlockCounter only holds positive counts.
        /// </summary>
        public void RemovePiece(Piece piece)
        {

            if (buildingBlocks.Remove(piece))
            {
                if ((--buildingBlockCounter[piece.Data.Source]) == 0)
                    buildingBlockCounter.Remove(piece.Data.Source);
                totalBlockCounter--;
            }
        }
    }

    /// <summary>
    /// Replaced wholesale by LoadAllASync; trackContainers is built in the same order, so one index
    /// names the same track in both.
    /// </summary>
    [SerializeField] private List<TrackLoadData> tracks = new List<TrackLoadData>();
    [SerializeField] private TrackPiece endlessStartPiece;
    /// <summary>
    /// Number of track slots in the endless sequence; slot indexes past it wrap around with modulo
    /// in EndlessUpdate.
    /// </summary>
    [SerializeField] private int endlessPoolSize = 256;
    /// <summary>
    /// How many most recently used track indexes a random pick may not repeat, when there are more
    /// tracks than this.
    /// </summary>
    [SerializeField] private int endlessRepeatQueueSize = 3;
    [SerializeField] private float endlessStartingHeight = 50;
    [SerializeField] private List<TrackSegmentSet> segmentSets;
    /// <summary>
    /// Static so an order inserted before this manager exists is still seen by the next
    /// InitializeEndlessModeRoutine, which consumes it once and clears the flag.
    /// </summary>
    private static bool hasInsertedEndlessPool = false;
    private static int[] insertedEndlessPool;
    /// <summary>
    /// Track index for each endless slot; slot n shows trackContainers[EndlessPool[n %
    /// endlessPoolSize]].
    /// </summary>
    public int[] EndlessPool { get; private set; }

    /// <summary>
    /// Cumulative heightDelta values, one entry longer than the pool, so entry n+1 minus entry n is
    /// the height change across slot n.
    /// </summary>
    private float[] endlessOffsets;
    /// <summary>
    /// The two containers shown at once in endless mode, stored at slot index % 2 so consecutive
    /// slots alternate between the two entries.
    /// </summary>
    private TrackContainer[] activeEndlessContainers;

    [HideInInspector] public TrackContainer[] trackContainers;
    /// <summary>
    /// Containers whose LoadSingleTrackRoutine has not finished; LoadAllTracksRoutine waits until
    /// this is empty.
    /// </summary>
    private List<TrackContainer> loadingTrackContainers;
    [HideInInspector] public LevelEditorTableViewHandler LevelEditorTableViewHandler;
    /// <summary>
    /// Named like the type, which is why the static call in InitializeEndlessModeRoutine needs the
    /// global:: prefix.
    /// </summary>
    private GameController GameController
    {
        get
        {
            return Singleton<GameController>.Instance;
        }
    }

    /// <summary>
    /// Keyed by "containerIndex-pieceID", with the start line stored under the empty string; filled
    /// by CacheCheckPoints and SpawnEndlessStartPiece.
    /// </summary>
    private Dictionary<string, Vector3> cachedCheckpointPositions = new Dictionary<string, Vector3>();
    private Dictionary<string, Quaternion> cachedCheckpointRotations = new Dictionary<string, Quaternion>();

    /// <summary>
    /// Maps a resource path to its loaded prefab; a null value marks a load still in progress.
    /// Cleared once all tracks of a batch have loaded.
    /// </summary>
    private Dictionary<string, Piece> cachedPiecePrefabs = new Dictionary<string, Piece>();

    /// <summary>
    /// Registers this instance as the scene singleton without calling the base Awake.
    /// </summary>
    protected override void Awake()
    {
        SetInstance(this);
    }

    /// <summary>
    /// Reads the raw saved JSON for a track from its stored location; an index at or past the track
    /// count gives null.
    /// </summary>
    public string GetSavedTrackData(int trackIndex)
    {
        if (trackIndex >= tracks.Count)
        {
            return null;
        }

        var data = tracks[trackIndex];
        return Track.LoadJson(data.levelName, data.trackFileLocation);
    }

    /// <summary>
    /// Renames the track's file starting from its current level name; an index at or past the track
    /// count gives false.
    /// </summary>
    public bool RenameTrackFile(int trackIndex, string fileName)
    {
        if (trackIndex >= tracks.Count)
        {
            return false;
        }

        var data = tracks[trackIndex];
        return Track.RenameFile(data.levelName, fileName);
    }

    /// <summary>
    /// Persistent pieces cannot be deleted; otherwise the selected piece is taken out of the first
    /// track's counts before being destroyed.
    /// </summary>
    public void Delete()
    {
        if (Piece.Selected.Persistent)
        {
            return;
        }

        tracks[0].RemovePiece(Piece.Selected);
        Piece.DeleteSelected();
    }

    public void Clear()
    {
        // Walks from the end, taking every non-persistent piece out of the first track's counts
        // and destroying it; persistent ones stay, and the manipulator is hidden afterwards.
        for (int i = Piece.Blocks.Count - 1; i >= 0; i--)
        {
            if (!Piece.Blocks[i].Persistent)
            {
                tracks[0].RemovePiece(Piece.Blocks[i]);
                Destroy(Piece.Blocks[i].gameObject);
            }
        }

        SingleSceneSingleton<Manipulator>.Instance.Hide();
    }

    /// <summary>
    /// Destroys every piece, persistent ones included, and empties the shared Piece.Blocks list;
    /// the counters inside tracks are left as they are.
    /// </summary>
    public void ResetTrackManager()
    {
        for (int i = 0; i < Piece.Blocks.Count; i++)
        {
            Destroy(Piece.Blocks[i].gameObject);
        }

        Piece.Blocks.Clear();
    }

    /// <summary>
    /// Wraps one track in a new list, so it replaces any previously loaded tracks.
    /// </summary>
    public Coroutine LoadASync(TrackLoadData track)
    {

        List<TrackLoadData> tracks = new List<TrackLoadData>();
        tracks.Add(track);

        return LoadAllASync(tracks);
    }

    public Coroutine LoadAllASync(List<TrackLoadData> tracks)
    {
        this.tracks = tracks;
        return StartCoroutine(LoadAllTracksRoutine());
    }

    /// <summary>
    /// Sums the count for one source across all tracks; a track without that source adds nothing,
    /// e.g. counts 2 and 3 give 5.
    /// </summary>
    public int GetBuildingBlockUsedAmount(string source)
    {
        int counter = 0;

        for (int i = 0; i < tracks.Count; i++)
        {
            int value = 0;

            if (tracks[i].buildingBlockCounter.TryGetValue(source, out value))
                counter += value;

        }

        return counter;
    }

    public int GetTotalBlocksUsed()
    {
        int counter = 0;

        for (int i = 0; i < tracks.Count; i++)
            counter += tracks[i].totalBlockCounter;

        return counter;
    }

    IEnumerator LoadAllTracksRoutine()
    {
        // One new GameObject with a TrackContainer per track, in the same order as tracks.
        trackContainers = new TrackContainer[tracks.Count];

        for (int i = 0; i < tracks.Count; i++)
        {
            var go = new GameObject();
            trackContainers[i] = go.AddComponent<TrackContainer>();
        }

        loadingTrackContainers = new List<TrackContainer>(tracks.Count);

        // The endless start piece is spawned once before any track loads; the field then holds
        // that instance, which InitializeEndlessModeRoutine uses to place the first container.
        if (GameController.IsEndlessMode())
            endlessStartPiece = SpawnEndlessStartPiece();

        for (int i = 0; i < tracks.Count; i++)
        {

            // Registered before the coroutine starts so the wait loop below sees it even if
            // loading finishes quickly.
            loadingTrackContainers.Add(trackContainers[i]);

            StartCoroutine(LoadSingleTrackRoutine(tracks[i], trackContainers[i]));
            // Starts are spaced 0.2 seconds of real time apart, while the started loads then run
            // concurrently.
            yield return CoroutineUtil.WaitForSecondsRealtime(.2f);
        }

        while (loadingTrackContainers.Count > 0)
            yield return null;

        // Prefabs are only cached for one load batch; afterwards unreferenced assets are unloaded
        // and a garbage collection is forced.
        cachedPiecePrefabs.Clear();

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    IEnumerator LoadSingleTrackRoutine(TrackLoadData currentTrack, TrackContainer currentContainer)
    {
        // Cleared so the polling loop below waits for this load rather than leftover data.
        currentTrack.trackData = null;

        // If the saved file yields no data, the internal TEMPLATE track is loaded in its place.
        StartCoroutine(Track.LoadASyncRoutine(currentTrack.levelName, currentTrack.trackFileLocation, (trackData) =>
        {
            currentTrack.trackData = trackData;

            if (currentTrack.trackData == null)
            {
                StartCoroutine(Track.LoadASyncRoutine("TEMPLATE", TrackFileLocation.InternalFolder, (trackData2) =>
               {
                   currentTrack.trackData = trackData2;
               }));
            }
        }));


        // Polls each frame until one of the callbacks has stored data.
        while (currentTrack.trackData == null)
        {
            yield return null;
        }

        for (int k = 0; k < currentTrack.trackData.Blocks.Count; k++)
        {
            // Blocks are spawned one after another, each waiting for its prefab load.
            yield return StartCoroutine(SpawnBuildingBlockRoutine(currentTrack, currentTrack.trackData.Blocks[k], currentContainer));
        }

        // Neighbor IDs can only be resolved once all pieces of the track exist.
        InitializeNeighbors(currentTrack.buildingBlocks);



        // Count taken once; pieces are rebuilt one per frame, skipping null entries.
        int nrOfBlocks = currentTrack.buildingBlocks.Count;
        for (int i = 0; i < nrOfBlocks; i++)
        {
            if (currentTrack.buildingBlocks[i] != null)
            {
                currentTrack.buildingBlocks[i].Rebuild();
                yield return null;
            }
        }

        // Static pieces are combined under the container only after every rebuild has run.
        Batch(currentTrack.buildingBlocks, currentContainer.gameObject);

        // Bounds are recalculated before they are used to move the container.
        currentContainer.RecalculateBounds();
        currentContainer.name = currentTrack.levelName;

        // In the editor the container and editor camera are raised by the editor bounds' center
        // height; elsewhere the container is lifted so its lowest bound sits at height zero, e.g.
        // a minimum y of -12 gives a move of +12.
        if (SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
        {
            currentContainer.transform.Translate(Vector3.up * SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.center.y);
            SingleSceneSingleton<LevelEditorCamera>.Instance.transform.Translate(Vector3.up * SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.center.y);
        }
        else
        {
            currentContainer.transform.Translate(Vector3.up * -currentContainer.Bounds.min.y);
        }


        // Cached after the move so start-line and checkpoint transforms are read at their final
        // positions.
        CacheCheckPoints(currentTrack, currentContainer);

        // Removing the container tells LoadAllTracksRoutine this track is done.
        loadingTrackContainers.Remove(currentContainer);
    }

    /// <summary>
    /// Resolves each track piece's two neighbor IDs to piece references in the same list; an ID
    /// with no match leaves null.
    /// </summary>
    private void InitializeNeighbors(List<Piece> blocks)
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            TrackPiece tp = blocks[i] as TrackPiece;

            if (tp != null)
            {
                tp.Neighbors[0] = FindByID(blocks, tp.Data.Neighbors[0]) as TrackPiece;
                tp.Neighbors[1] = FindByID(blocks, tp.Data.Neighbors[1]) as TrackPiece;
            }
        }
    }

    /// <summary>
    /// Collects the static GameObjects among the pieces and combines them into static batches under
    /// root.
    /// </summary>
    private void Batch(List<Piece> blocks, GameObject root)
    {
        List<GameObject> staticObjects = new List<GameObject>();

        for (int i = 0, l = blocks.Count; i < l; i++)
        {
            if (blocks[i] == null)
            {
                continue;
            }

            GameObject go = blocks[i].gameObject;

            if (go.isStatic)
            {
                staticObjects.Add(go.gameObject);
            }
        }

        StaticBatchingUtility.Combine(staticObjects.ToArray(), root);
    }

    /// <summary>
    /// Linear search for the first non-null piece whose data ID matches; null when none does.
    /// </summary>
    public static Piece FindByID(List<Piece> blocks, string id)
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i] != null && blocks[i].Data.ID == id)
            {
                return blocks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Supplies a fixed pool order for the next InitializeEndlessModeRoutine instead of a random
    /// one.
    /// </summary>
    public static void InsertEndlessPoolOrder(int[] newEndlessPoolOrder)
    {
        insertedEndlessPool = newEndlessPoolOrder;
        hasInsertedEndlessPool = true;
    }

    /// <summary>
    /// Drops the current pool and the inserted-order flag; insertedEndlessPool itself is kept.
    /// </summary>
    public void ClearEndlessPoolOrder()
    {
        EndlessPool = null;
        hasInsertedEndlessPool = false;
    }

    /// <summary>
    /// The first min(track count, pool size) slots list the tracks in order; unless an order was
    /// inserted, the rest are random picks avoiding the last endlessRepeatQueueSize indexes. With 5
    /// tracks, pool 256 and repeat size 3: slots 0 to 4 hold 0 to 4, the queue starts as 2, 3, 4,
    /// so slot 5 can only be 0 or 1; picking 1 makes the queue 3, 4, 1.
    /// </summary>
    public IEnumerator InitializeEndlessModeRoutine()
    {
        activeEndlessContainers = new TrackContainer[2];

        // An inserted order is used as is, so its length has to cover endlessPoolSize; its first
        // slots are still overwritten by the sequential loop below.
        EndlessPool = hasInsertedEndlessPool ? insertedEndlessPool : new int[endlessPoolSize];

        int maxFirstOrder = Mathf.Min(tracks.Count, endlessPoolSize);
        // Only the last endlessRepeatQueueSize sequential slots seed the no-repeat queue; with
        // fewer tracks than that the threshold goes negative and all are queued.
        int addToQeueuThreshold = maxFirstOrder - endlessRepeatQueueSize;
        Queue<int> lastUsedTrackIndexes = new Queue<int>(endlessRepeatQueueSize);

        for (int i = 0; i < maxFirstOrder; i++)
        {
            EndlessPool[i] = i;

            if (i >= addToQeueuThreshold)
                lastUsedTrackIndexes.Enqueue(i);
        }

        int endlessPoolCounter = maxFirstOrder;
        int newTrackIndex = 0;
        if (!hasInsertedEndlessPool)
        {
            // Seeded from a fresh GUID hash so each run gets a different pool.
            UnityEngine.Random.InitState(Guid.NewGuid().GetHashCode());
            while (endlessPoolCounter < endlessPoolSize)
            {
                newTrackIndex = UnityEngine.Random.Range(0, tracks.Count);

                // With no more tracks than the queue size the repeat check is skipped, since every
                // index could be blocked and no pick would pass.
                if (tracks.Count > endlessRepeatQueueSize && lastUsedTrackIndexes.Contains(newTrackIndex))
                    continue;

                // The oldest index leaves as the new pick joins, keeping the queue length fixed.
                lastUsedTrackIndexes.Dequeue();
                lastUsedTrackIndexes.Enqueue(newTrackIndex);

                EndlessPool[endlessPoolCounter] = newTrackIndex;

                endlessPoolCounter++;
            }
        }
            
            

        // The inserted order is consumed once.
        hasInsertedEndlessPool = false;

        // global:: reaches the GameController type rather than the property of the same name.
        global::GameController.ResetRandomSeed();

        // E.g. height deltas -10 and -15 for slots 0 and 1 give offsets 0, -10, -25.
        endlessOffsets = new float[endlessPoolSize + 1];

        endlessOffsets[0] = 0;

        for (int i = 0; i < endlessPoolSize; i++)
        {
            endlessOffsets[i + 1] = endlessOffsets[i] + trackContainers[EndlessPool[i]].heightDelta;
        }
        // Only the first container stays active; one container is toggled per frame.
        for (int i = 0; i < tracks.Count; i++)
        {
            trackContainers[i].gameObject.SetActive(i < 1);
            yield return null;
        }

        // Places the first container at the start piece's Nodes[1] minus its own Nodes[0], raised
        // by endlessStartingHeight.
        trackContainers[0].transform.position = endlessStartPiece.Nodes[1] - trackContainers[0].Nodes[0]
                + new Vector3(0, endlessStartingHeight, 0);

        trackContainers[0].Index = 0;
        trackContainers[0].IsHalfWay = false;

        activeEndlessContainers[0] = trackContainers[0];
    }

    /// <summary>
    /// For each active container, when CheckHalfWay reports true, the adjacent slot (next if the
    /// container is marked half way, previous otherwise) is loaded into the other active entry and
    /// attached at the matching node; then the background camera offset is interpolated from the
    /// height offsets.
    /// </summary>
    public void EndlessUpdate(Vector3 worldPos)
    {

        if (activeEndlessContainers == null)
            return;

        for (int i = 0; i < 2; i++)
        {

            if (activeEndlessContainers.Length < i)
                break;

            // The bool conversion of a Unity object is false for null or destroyed containers, so
            // an empty entry is skipped.
            if ((bool)activeEndlessContainers[i])
            {
                float normalized;
                if (activeEndlessContainers[i].CheckHalfWay(worldPos, out normalized))
                {
                    int index = activeEndlessContainers[i].Index + (activeEndlessContainers[i].IsHalfWay ? 1 : -1);

                    // There is no slot below zero, so nothing is attached.
                    if (index < 0)
                        continue;

                    // Slot parity picks the entry and the modulo wraps the pool, e.g. slot 257
                    // with a pool of 256 uses entry 1 and track EndlessPool[1].
                    int key = index % 2;
                    int id = EndlessPool[index % endlessPoolSize];
                    int localStartNode = activeEndlessContainers[i].IsHalfWay ? 0 : 1;
                    int localEndNode = activeEndlessContainers[i].IsHalfWay ? 1 : 0;


                    // Only when a different container is needed is the old one deactivated and the
                    // new one activated.
                    if (activeEndlessContainers[key] != trackContainers[id])
                    {
                        if ((bool)activeEndlessContainers[key])
                        {
                            activeEndlessContainers[key].gameObject.SetActive(false);
                        }

                        activeEndlessContainers[key] = trackContainers[id];
                        activeEndlessContainers[key].gameObject.SetActive(true);
                    }

                    // The reused track's resettable components are reset before it is shown again.
                    ResetTrack(tracks[id]);

                    // The new container is positioned so its end node lands on the world position
                    // of the current container's start node; both node indexes are chosen by
                    // IsHalfWay.
                    Vector3 attachPoint = activeEndlessContainers[i].transform.localToWorldMatrix.MultiplyPoint3x4(activeEndlessContainers[i].Nodes[localStartNode]);

                    activeEndlessContainers[key].transform.position = attachPoint - activeEndlessContainers[key].Nodes[localEndNode];
                    activeEndlessContainers[key].Index = index;
                    // The new container gets the opposite half-way state of the current one.
                    activeEndlessContainers[key].IsHalfWay = !activeEndlessContainers[i].IsHalfWay;

                    if (activeEndlessContainers[i].IsHalfWay)
                    {
                        Debug.LogFormat("Endless mode: {0} -> {1} Track: {2}", activeEndlessContainers[i].Index, index,
                            tracks[id].levelName);
                    }
                    else
                    {
                        Debug.LogFormat("Endless mode: {1} <- {0} Track: {2}", activeEndlessContainers[i].Index, index,
                            tracks[id].levelName);
                    }
                }

                if (normalized >= 0 && normalized < 1)
                {
                    // E.g. offsets -30 and -40 around the current slot with normalized 0.5 give an
                    // upward background offset of -35.
                    float depth = Mathf.Lerp(endlessOffsets[activeEndlessContainers[i].Index % endlessPoolSize], endlessOffsets[activeEndlessContainers[i].Index % endlessPoolSize + 1], normalized);
                    SingleSceneSingleton<BackgroundCamera>.Instance.Offset = Vector3.up * depth;
                }
            }

        }
    }

    /// <summary>
    /// In endless mode only the active containers are tested; otherwise the bounds of every loaded
    /// container are.
    /// </summary>
    public bool CheckPlayerInsideBounds(Vector3 worldPos)
    {
        if(GameController.IsEndlessMode() && activeEndlessContainers != null)
        {
            bool insideBounds = false;

            for (int i = 0; i < activeEndlessContainers.Length; i++)
            {
                if (activeEndlessContainers[i] != null)
                {
                    Bounds containerBounds = activeEndlessContainers[i].Bounds;

                    if (containerBounds.Contains(worldPos))
                    {
                        insideBounds = true;
                    }
                }
            }

            return insideBounds;
        }
        else
        {
            bool insideBounds = false;

            for (int i = 0; i < trackContainers.Length; i++)
            {
                if (trackContainers[i] != null)
                {
                    if (trackContainers[i].Bounds.Contains(worldPos))
                    {
                        insideBounds = true;
                    }
                }
            }

            return insideBounds;
        }

    }

    #endregion

    /// <summary>
    /// Each track's block data is replaced by the data of every piece in Piece.Blocks and written
    /// to its file, together with the current world index; a track still named TEMPLATE gets a
    /// fresh local_N name first.
    /// </summary>
    public void Save()
    {
        for (int i = 0; i < tracks.Count; i++)
        {
            var trackt = tracks[i];

            trackt.trackData.Blocks.Clear();

            for (int j = 0; j < Piece.Blocks.Count; j++)
            {
                trackt.trackData.Blocks.Add(Piece.Blocks[j].Data);
            }

            if (trackt.levelName == "TEMPLATE")
            {
                trackt.levelName = GetNewLocalTrackName();

            }

            trackt.trackData.WorldIndex = (int)GameController.PlayerData.selectedWorldIndex;
            trackt.trackData.SaveAs(trackt.levelName);
        }
    }

    /// <summary>
    /// Returns the name after the highest local_N. Sorting by length then ordinal puts local_10
    /// after local_9, so local_2 and local_10 give local_11. Substring(6) drops the six-character
    /// local_ prefix; a non-numeric rest gives local_0, and an empty list yields local_1.
    /// </summary>
    string GetNewLocalTrackName()
    {
        List<string> localTrackNames = Track.GetAllLocalTrackNames();
        localTrackNames.Sort((a, b) => a.Length == b.Length ? string.CompareOrdinal(a, b) : a.Length - b.Length);

        if (localTrackNames.Count == 0)
            localTrackNames.Add("local_0");

        string lastTrackName = localTrackNames[localTrackNames.Count - 1];

        string firstPart = lastTrackName.Substring(6);

        int trackNumber = -1;

        if (int.TryParse(firstPart, out trackNumber) == false || trackNumber == -1)
        {
            return "local_0";
        }

        return "local_" + (trackNumber + 1).ToString();
    }


    /// <summary>
    /// Loads the prefab for one piece, caching it by path, and instantiates it into the container
    /// with the saved transform and data. A missing prefab is looked up again under Old, and an
    /// empty source or a second miss falls back to a bare UnknownPiece object.
    /// </summary>
    public IEnumerator SpawnBuildingBlockRoutine(TrackLoadData track, PieceData bb, TrackContainer container = null)
    {
        string pieceLocation = "Track Data/Pieces/" + bb.Source;

        Piece loadedPiece = null;

        if (cachedPiecePrefabs.ContainsKey(pieceLocation) == false)
        {
            // A null placeholder marks the load as started, so other coroutines asking for the
            // same path wait in the loop below instead of loading again.
            cachedPiecePrefabs.Add(pieceLocation, null);

            // check if the source exist!
            if (string.IsNullOrEmpty(bb.Source) == false)
            {
                var request = Resources.LoadAsync<Piece>("Track Data/Pieces/" + bb.Source);

                while (request.isDone == false)
                    yield return null;


                loadedPiece = request.asset as Piece;


                if (loadedPiece == null)
                {
                    if (GameController.debugMessagesActive)
                        Debug.LogError("TrackPiece \"" + bb.Source + "\" not found. Looking in old folder");

                    request = Resources.LoadAsync<Piece>("Track Data/Pieces/Old/" + bb.Source);

                    while (request.isDone == false)
                        yield return null;

                    loadedPiece = request.asset as Piece;

                    if (loadedPiece == null)
                    {
                        Debug.LogError("TrackPiece \"" + bb.Source + "\" not found in old folder.");
                        loadedPiece = CreateEmptyPiece();
                    }


                }
            }
            else
            {

                loadedPiece = CreateEmptyPiece();
            }

            cachedPiecePrefabs[pieceLocation] = loadedPiece;
        }

        // Only entered when another coroutine is loading this path; the cache is polled each frame
        // until the prefab appears.
        while (loadedPiece == null)
        {
            cachedPiecePrefabs.TryGetValue(pieceLocation, out loadedPiece);
            yield return null;
        }

        string pieceName = loadedPiece.name;


        // The UnknownPiece object is added to the track as it is, without instantiation or
        // counting.
        if (loadedPiece.gameObject.name == "UnknownPiece")
        {
            track.buildingBlocks.Add(loadedPiece);
            yield break;
        }

        // In endless mode Start and Finish pieces are not spawned; they only set the container's
        // entry and exit nodes from their saved position plus the prefab's own node offset.
        if (GameController.IsEndlessMode())
        {
            if (pieceName == "Start")
            {
                container.Nodes[0] = bb.Position + (loadedPiece as TrackPiece).Nodes[1];
                yield break;
            }
            else if (pieceName == "Finish")
            {
                container.Nodes[1] = bb.Position + (loadedPiece as TrackPiece).Nodes[0];
                yield break;
            }
        }

        // In the editor, loading the Start piece moves the editor camera to 20 units along +x from
        // it.
        if (SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
        {
            if (pieceName == "Start")
            {
                SingleSceneSingleton<LevelEditorCamera>.Instance.transform.position = bb.Position + Vector3.right * 20;
            }
        }

        // Parented to the container with the saved position and rotation; the saved scale is
        // applied afterwards.
        Piece instance = Instantiate(loadedPiece, bb.Position, bb.Rotation, container.transform);
        instance.trackContainer = container;
        instance.transform.localScale = bb.Scale;
        instance.Data = bb;
        instance.name = "BB:" + bb.Source;


        TrackPiece tpInstance = instance as TrackPiece;
        if (tpInstance)
            SetTrackPieceInstanceSegmentSet(ref tpInstance);

        // Counted only after setup, so the counters match the pieces actually spawned.
        track.AddPiece(instance);

        // Diamond pieces are spawned but kept inactive in endless mode.
        if (GameController.IsEndlessMode() && pieceName == "Diamond")
            instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// A world of None is first stored as World1; the index is the world value minus one, and an
    /// index past the available sets falls back to 0, e.g. a world value of 3 with two sets gives
    /// 2, which becomes 0.
    /// </summary>
    private void SetTrackPieceInstanceSegmentSet(ref TrackPiece tpInstance)
    {
        if (GameController.PlayerData.selectedWorldIndex == (ObscuredInt)(int)GameController.WorldIndexes.None)
            GameController.PlayerData.selectedWorldIndex = (ObscuredInt)(int)GameController.WorldIndexes.World1;

        tpInstance.WorldIndex = (int)GameController.PlayerData.selectedWorldIndex - 1;

        if (tpInstance.WorldIndex >= segmentSets.Count)
            tpInstance.WorldIndex = 0;

        if (segmentSets.Count > 0)
            tpInstance.SegmentSet = segmentSets[tpInstance.WorldIndex];
    }

    /// <summary>
    /// Placeholder for missing prefabs; its name is what SpawnBuildingBlockRoutine checks.
    /// </summary>
    private Piece CreateEmptyPiece()
    {
        GameObject go = new GameObject();
        go.name = "UnknownPiece";
        go.AddComponent<Piece>();
        return go.GetComponent<Piece>();
    }

    /// <summary>
    /// Stores a pose for every non-null piece under "containerIndex-pieceID", e.g. "0-7" for ID 7
    /// in container 0, overwriting existing entries. Start pieces go under the empty key using
    /// their StartLine child, checkpoints use their CheckPoint child even if inactive, and other
    /// pieces use their saved pose.
    /// </summary>
    private void CacheCheckPoints(TrackLoadData track, TrackContainer container)
    {
        for (int j = 0; j < track.buildingBlocks.Count; j++)
        {
            if (track.buildingBlocks[j] == null)
            {
                continue;
            }

            PieceData bb = track.buildingBlocks[j].Data;

            string checkPointIdentifier = string.Format("{0}-{1}", container.Index, bb.ID);

            Vector3 position = bb.Position;
            Quaternion rotation = bb.Rotation;

            if (bb.IsStart)
            {
                checkPointIdentifier = string.Empty;

                var startLine = track.buildingBlocks[j].GetComponentInChildren<StartLine>();

                if (startLine != null)
                {
                    position = startLine.transform.position;
                    rotation = startLine.transform.rotation;
                }
                else
                {
                    Debug.LogError("Startline object does not have a startline script!");
                }
            }
            else if (bb.IsCheckpoint)
            {
                var checkpoint = track.buildingBlocks[j].GetComponentInChildren<CheckPoint>(true);

                if (checkpoint != null)
                {
                    position = checkpoint.transform.position;
                    rotation = checkpoint.transform.rotation;
                }
                else
                {
                    Debug.LogError("Checkpoint object does not have a checkpoint script!");
                }
            }

            if (!cachedCheckpointPositions.ContainsKey(checkPointIdentifier))
            {
                cachedCheckpointPositions.Add(checkPointIdentifier, position);
            }
            else
            {
                cachedCheckpointPositions[checkPointIdentifier] = position;
            }

            if (!cachedCheckpointRotations.ContainsKey(checkPointIdentifier))
            {
                cachedCheckpointRotations.Add(checkPointIdentifier, rotation);
            }
            else
            {
                cachedCheckpointRotations[checkPointIdentifier] = rotation;
            }
        }
    }

    /// <summary>
    /// Instantiates the endless start template at endlessStartingHeight and records its start-line
    /// pose under the empty key only when none is stored yet; returns null without a template.
    /// </summary>
    public TrackPiece SpawnEndlessStartPiece()
    {

        if (endlessStartPiece == null)
        {
            return null;
        }

        TrackPiece instance = Instantiate(endlessStartPiece);
        instance.transform.localPosition = new Vector3(0, endlessStartingHeight, 0);
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;
        instance.Data = endlessStartPiece.Data;
        instance.name = "BB:Start (Endless)";


        TrackPiece tpInstance = instance as TrackPiece;
        if (tpInstance)
            SetTrackPieceInstanceSegmentSet(ref tpInstance);

        Vector3 position = instance.transform.localPosition;
        Quaternion rotation = instance.transform.localRotation;

        var startLine = instance.GetComponentInChildren<StartLine>();

        if (startLine != null)
        {
            position = startLine.transform.position;
            rotation = startLine.transform.rotation;
        }

        if (!cachedCheckpointPositions.ContainsKey(string.Empty))
        {
            cachedCheckpointPositions.Add(string.Empty, position);
        }

        if (!cachedCheckpointRotations.ContainsKey(string.Empty))
        {
            cachedCheckpointRotations.Add(string.Empty, rotation);
        }

        instance.Rebuild();

        return instance;
    }

    /// <summary>
    /// Calls ResetComponent on every non-null resettable component of every non-null piece in the
    /// track.
    /// </summary>
    public void ResetTrack(TrackLoadData track)
    {

        for (int j = 0; j < track.buildingBlocks.Count; j++)
        {
            if (track.buildingBlocks[j] == null)
            {
                continue;
            }

            List<ResettableComponent> components = track.buildingBlocks[j].ResettableComponents;

            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] != null)
                {
                    components[i].ResetComponent();
                }
            }
        }
    }

    /// <summary>
    /// Resets every track synchronously and returns null.
    /// </summary>
    public Coroutine ResetTracks()
    {

        for (int i = 0; i < tracks.Count; i++)
        {
            var track = tracks[i];

            ResetTrack(track);
        }

        return null;
    }

    /// <summary>
    /// Loads the prefab synchronously, places it in local space under parent and adds it to the
    /// first track's counts; logs and returns null when the prefab is missing.
    /// </summary>
    public Piece SpawnBuildingBlockEditor(PieceData bb, Transform parent = null)
    {
        Piece loadedPiece = Resources.Load<Piece>("Track Data/Pieces/" + bb.Source);

        if (!loadedPiece)
        {
            Debug.LogError("TrackPiece \"" + bb.Source + "\" not found.");

            return null;
        }

        Piece instance = Instantiate(loadedPiece, parent);
        instance.transform.localScale = bb.Scale;
        instance.transform.localPosition = bb.Position;
        instance.transform.localRotation = bb.Rotation;
        instance.Data = bb;
        instance.name = string.Format("BB:{0}", bb.Source);
        instance.trackContainer = trackContainers[0];

        TrackPiece tpInstance = instance as TrackPiece;
        if (tpInstance)
            SetTrackPieceInstanceSegmentSet(ref tpInstance);

        tracks[0].AddPiece(instance);
        instance.Rebuild();

        return instance;
    }

    /// <summary>
    /// Converts the world position into the first container's local space and subtracts the piece's
    /// pivot so the pivot lands on pos; the new piece is then selected or the selection cleared.
    /// </summary>
    public void SpawnPieceAt(Piece piece, Vector3 pos, bool select = true)
    {
        Transform parent = trackContainers[0].transform;
        Vector3 localPos = parent.worldToLocalMatrix.MultiplyPoint3x4(pos);
        PieceData pieceData = new PieceData(piece.name, localPos - piece.LocalPivotPosition, Quaternion.identity, Vector3.one);

        var newPiece = SpawnBuildingBlockEditor(pieceData, trackContainers[0].transform);

        if (select)
        {
            Piece.Selected = newPiece;
        }
        else
        {
            Piece.Selected = null;
        }
    }


    /// <summary>
    /// Returns the cached position for a checkpoint identifier, falling back to the first start
    /// piece's StartLine or saved position, then to the origin. In the editor the cache is rebuilt
    /// first; in endless mode a null identifier means the start entry.
    /// </summary>
    public Vector3 GetStartingPosition(string currentCheckpointIdentifier)
    {
        if(SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                CacheCheckPoints(tracks[i], trackContainers[i]);
            }
        }

        if(GameController.IsEndlessMode() && currentCheckpointIdentifier == null)
        {
            currentCheckpointIdentifier = string.Empty;
        }

        if (currentCheckpointIdentifier != null)
        {
            if (cachedCheckpointPositions.ContainsKey(currentCheckpointIdentifier))
            {
                return cachedCheckpointPositions[currentCheckpointIdentifier];
            }
        }


        for (int i = 0; i < tracks.Count; i++)
        {

            var track = tracks[i];

            for (int j = 0; j < track.buildingBlocks.Count; j++)
            {
                Piece bb = track.buildingBlocks[j];

                if (bb == null)
                {
                    continue;
                }


                if (bb.Data.IsStart)
                {
                    var startLine = bb.GetComponentInChildren<StartLine>();

                    if (startLine != null)
                    {
                        return startLine.transform.position;
                    }
                    else
                    {
                        return bb.Data.Position;
                    }
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Same lookup for rotation without rebuilding the cache; in endless mode a missing entry gives
    /// identity before any start piece scan.
    /// </summary>
    public Quaternion GetStartingRotation(string currentCheckpointIdentifier)
    {
        if (currentCheckpointIdentifier != null)
        {
            if (cachedCheckpointRotations.ContainsKey(currentCheckpointIdentifier))
            {
                return cachedCheckpointRotations[currentCheckpointIdentifier];
            }
        }

        if(GameController.IsEndlessMode())
        {
            return Quaternion.identity;
        }


        for (int i = 0; i < tracks.Count; i++)
        {
            var track = tracks[i];

            for (int j = 0; j < track.buildingBlocks.Count; j++)
            {
                Piece bb = track.buildingBlocks[j];

                if (bb == null)
                {
                    continue;
                }

                if (bb.Data.IsStart)
                {
                    var startLine = bb.GetComponentInChildren<StartLine>();

                    if (startLine != null)
                    {
                        return startLine.transform.rotation;
                    }
                    else
                    {
                        return bb.Data.Rotation;
                    }
                }
            }
        }

        return Quaternion.identity;
    }

}
