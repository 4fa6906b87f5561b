/*
 * Character variant of the selectable unlock record; its constructor sets only the inherited
 * identifier and group.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerCharacterUnlock: PlayerSelectableUnlock
{
	public PlayerCharacterUnlock() { }

	public PlayerCharacterUnlock(string identifier, int group)
	{
		this.identifier = identifier;
		this.group = group;
	}
}
