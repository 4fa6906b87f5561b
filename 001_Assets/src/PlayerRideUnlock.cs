/*
 * Ride variant of the selectable unlock record; the constructor sets only the inherited identifier
 * and group.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerRideUnlock: PlayerSelectableUnlock
{
    public PlayerRideUnlock() { }

    public PlayerRideUnlock(string identifier, int group)
    {
        this.identifier = identifier;
        this.group = group;
    }
}
