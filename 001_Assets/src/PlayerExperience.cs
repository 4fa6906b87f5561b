/*
 * Serializable holder for the player's experience as an obscured int.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerExperience
{
	public ObscuredInt experience;
}
