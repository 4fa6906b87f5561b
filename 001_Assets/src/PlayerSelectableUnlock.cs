/*
 * Base serializable unlock record with a string identifier, a group number and three per-stat
 * upgrade counters, all obscured.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerSelectableUnlock
{
	public ObscuredString identifier;
	public ObscuredInt group;
	public ObscuredInt statOneUpgradeCounter;
	public ObscuredInt statTwoUpgradeCounter;
	public ObscuredInt statThreeUpgradeCounter;

	public PlayerSelectableUnlock() { }
}
