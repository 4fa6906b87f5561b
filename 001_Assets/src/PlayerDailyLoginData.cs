/*
 * Serializable store of a login count and a month, both starting at zero.
 */
using System;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerDailyLoginData
{
	public ObscuredInt dailyLoginCount = 0;
	public ObscuredInt dailyLoginMonth = 0;
}
