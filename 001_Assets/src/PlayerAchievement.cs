/*
 * Serializable record pairing an achievement id with its progress, stored in obscured types;
 * progress starts at 0 unless given.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerAchievement 
{	
    public ObscuredInt identifier;
    public ObscuredDouble progress;

    public PlayerAchievement() { }

    public PlayerAchievement(int identifier, double progress = 0) 
    {
        this.identifier = (ObscuredInt)identifier;
        this.progress = (ObscuredDouble)progress;
    }
}
