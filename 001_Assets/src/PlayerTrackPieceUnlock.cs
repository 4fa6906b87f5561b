/*
 * Serializable record of a string identifier and an unlocked flag; the constructor marks it
 * unlocked unless told otherwise.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerTrackPieceUnlock
{
	public ObscuredString identifier;
    public ObscuredBool isUnlocked;

    public PlayerTrackPieceUnlock() { }

    public PlayerTrackPieceUnlock(string identifier, bool unlocked = true)
    {
        this.identifier = identifier;
        this.isUnlocked = unlocked;
    }
}
