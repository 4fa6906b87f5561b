/*
 * Samples the position and rotation of the parent PhysicalPlayer, or of this object if there is
 * none, on physics steps while recording is on. At most one sample is taken per 0.05 game seconds.
 * StopRecording adds a last sample at the stop time. Timestamps only ever rise, and samples build
 * up until ClearRecording empties them. GetRecordingBytes packs the samples with the selected
 * character and ride skins.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the physical player's run (position and rotation against the game time) so it can be
/// played back as a ghost; GetRecordingBytes gives it in the format RecordingContainerBinary reads.
/// </summary>
public class testrecord : MonoBehaviour {
    /// <summary>
    /// Game seconds between two samples.
    /// </summary>
    private const float SampleInterval = 0.05f;

    private readonly List<RecordObject> recording = new List<RecordObject>();
    private bool isRecording;
    private Transform target;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    private void Awake () {
        PhysicalPlayer physicalPlayer = GetComponentInParent<PhysicalPlayer>();
        target = physicalPlayer != null ? physicalPlayer.transform : transform;
    }

    private void FixedUpdate () {
        if (!isRecording || !SingleSceneSingleton<LevelManager>.Exists)
            return;

        float time = SingleSceneSingleton<LevelManager>.Instance.GameTime;
        // Example: with the last sample at 1.00, steps are skipped until GameTime reaches 1.05.
        if (recording.Count > 0 && time < recording[recording.Count - 1].timestamp + SampleInterval)
            return;

        AddSample(time);
    }

    private void AddSample (float time) {
        // Keeps timestamps strictly rising: a stop sample at the same time as the last sample is
        // dropped, and so is any time that goes backwards.
        if (recording.Count > 0 && time <= recording[recording.Count - 1].timestamp)
            return;

        RecordObject record = new RecordObject();
        record.position = target.position;
        record.rotation = target.rotation;
        record.timestamp = time;
        recording.Add(record);
    }

    public void ClearRecording () {
        recording.Clear();
    }

    public void StartRecording () {
        isRecording = true;
    }

    public void StopRecording () {
        if (isRecording && SingleSceneSingleton<LevelManager>.Exists)
            AddSample(SingleSceneSingleton<LevelManager>.Instance.GameTime);
        isRecording = false;
    }

    public byte[] GetRecordingBytes () {
        RecordingContainerBinary container = new RecordingContainerBinary();
        // Without player data, both ids keep whatever default the container has.
        if (PlayerData != null) {
            container.characterId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            container.rideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }
        for (int i = 0; i < recording.Count; i++) {
            container.recording.Add(new RecordObjectBinary(recording[i]));
        }
        return container.ToBytes();
    }
}
