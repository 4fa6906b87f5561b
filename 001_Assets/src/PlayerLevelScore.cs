/*
 * Serializable per-level result holding a high score, fastest time, diamond flag and unlock flag,
 * all in obscured types.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerLevelScore
{
    public ObscuredInt levelIdentifier;
    public ObscuredLong highScore;
    public ObscuredFloat fastestTime;
    public ObscuredBool didCollectDiamond;
	public ObscuredBool shouldShowUnlock;

	public PlayerLevelScore() { }
	
    public PlayerLevelScore(int levelIdentifier, long score, float fastestTime, bool didCollectDiamond)
	{
        this.levelIdentifier = levelIdentifier;
        this.highScore = score;
        this.fastestTime = fastestTime;
        this.didCollectDiamond = didCollectDiamond;
		// New results start with the unlock flagged to show, while the parameterless constructor
		// leaves it false.
		this.shouldShowUnlock = true;
	}
}
