/*
 * Serializable record pairing a string identifier with an obscured long timestamp.
 */
using System;

using UnityEngine;

[Serializable]
public class PlayerCooldownTime
{
	public string identifier;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredLong timestamp;
}
