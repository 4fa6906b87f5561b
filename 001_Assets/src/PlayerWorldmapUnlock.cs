/*
 * Serializable per-level record holding a level id, an unlocked flag and a gate-shown flag. The
 * gate flag defaults to true even with the parameterless constructor, while isUnlocked defaults to
 * false.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class PlayerWorldmapUnlock
{
	public ObscuredInt levelIdentifier;
	public ObscuredBool isUnlocked;
	public ObscuredBool isLevelGateShown = true;

    public PlayerWorldmapUnlock() { }

    public PlayerWorldmapUnlock(int levelId, bool isUnlocked, bool isLevelGateShown)
    {
        this.levelIdentifier = levelId;
        this.isUnlocked = isUnlocked;
        this.isLevelGateShown = isLevelGateShown;
    }
}
