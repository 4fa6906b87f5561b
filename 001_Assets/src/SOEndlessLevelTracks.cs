/*
 * Builds a random list of track names with no repeats, spread across the configured pools; a
 * context-menu test logs a sample of ten.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "Uphill Rush/Endless Level", fileName = "Endless_Level_")]
public class SOEndlessLevelTracks : ScriptableObject
{
    public EndlessLevelTrackPool[] pools;

    [Serializable]
    public class EndlessLevelTrackPool
    {
        public String[] tracks;
        public String visualName = "Pool1";
    }

    public String[] GetPoolsTracksInRandomOrder(Int32 tracksToReturn)
    {
        List<String> trackList = new List<String>(tracksToReturn);

        Int32 poolCount = pools.Length;

        // Each pool gets the floor share and the last pool also takes the remainder: 10 tracks
        // over 3 pools gives 3, 3 and 4.
        Int32 tracksPerPool = tracksToReturn / poolCount;
        Int32 remainingTracks = tracksToReturn % poolCount;

        Int32 poolTracksCount = 0;
        EndlessLevelTrackPool pool = null;
        Int32 pickedTrackIndex = 0;
        Int32 tracksPerCurrentPool = 0;
        for (Int32 poolIndex = 0; poolIndex < poolCount; poolIndex++)
        {
            pool = pools[poolIndex];
            poolTracksCount = 0;
            tracksPerCurrentPool = tracksPerPool;
            if (poolIndex == poolCount - 1)
            {
                // We add the remaining tracks to the last pool.
                tracksPerCurrentPool += remainingTracks;
            }

            // Caps the pool's quota at the number of its names not already picked, including picks
            // from earlier pools, so the retry loop below has enough distinct names to reach it.
            HashSet<String> unusedTracks = new HashSet<String>(pool.tracks);
            unusedTracks.ExceptWith(trackList);
            tracksPerCurrentPool = Math.Min(tracksPerCurrentPool, unusedTracks.Count);

            while (poolTracksCount < tracksPerCurrentPool)
            {
                // Rejection sampling: random indexes are redrawn until an unpicked name comes up.
                // A pool short of names returns fewer than its share, so the result may hold fewer
                // than tracksToReturn.
                pickedTrackIndex = Random.Range(0, pool.tracks.Length);

                if (trackList.Contains(pool.tracks[pickedTrackIndex]))
                {
                    // track is already in random list, retry again:
                    continue;
                }

                trackList.Add(pool.tracks[pickedTrackIndex]);
                poolTracksCount++;
            }
        }

        // The order follows pool order; only the choice within each pool is random.
        return trackList.ToArray();
    }

    [ContextMenu("Test random pools tracks code")]
    void TestGetPoolsTracksInRandomOrder()
    {
        String[] randomPoolTracksInRandomOrder = GetPoolsTracksInRandomOrder(10);
        
        for (Int32 i = 0; i < randomPoolTracksInRandomOrder.Length; i++)
        {
            Debug.Log($"{i} track: {randomPoolTracksInRandomOrder[i]}");
        }
    }
}
