/*
 * Tracks counts of consumable power-ups by type string, creating a zero entry the first time a
 * type is looked up. AddPowerupCount changes a count, queues a wallet tracking event through the
 * Spil helper, and normally saves the player data at once. Each change is also added to
 * diffpowerupSinceUpdate, the change accumulated since the last sync. Merge combines two models by
 * taking secondary's count for each type and applying primary's accumulated difference.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerPowerupModel
{
	private PlayerPowerupData latestRetrievedData;

	private ParsedDataSheet DataSheet => GameController.DataSheet;

	public List<PlayerPowerupData> data = new List<PlayerPowerupData>();

	/// <summary>
	/// Never returns null: an unknown type is added with amount zero and cached, so even a query
	/// adds an entry to the list.
	/// </summary>
	public PlayerPowerupData GetById(string identifier)
	{
		if (latestRetrievedData != null && latestRetrievedData.powerupType == identifier)
		{
			return latestRetrievedData;
		}
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].powerupType == identifier)
			{
				latestRetrievedData = data[i];
				return latestRetrievedData;
			}
		}
		PlayerPowerupData playerPowerupData = new PlayerPowerupData(identifier, 0, false);
		data.Add(playerPowerupData);
		latestRetrievedData = playerPowerupData;
		return latestRetrievedData;
	}

	/// <summary>
	/// Returns false and changes nothing when HasEnoughPowerupForValue rejects -delta; otherwise
	/// the new amount is clamped at zero. Example: amount 3 with delta -2 gives 1 and adds -2 to
	/// the difference; delta +5 gives 8.
	/// </summary>
	public ObscuredBool AddPowerupCount(string identifier, int delta, string reason, string location, bool trackDifference = true, bool saveAutomatically = true)
	{
		PlayerPowerupData byId = GetById(identifier);
		int oldAmount = byId.powerupAmount;
		if (!byId.HasEnoughPowerupForValue(-delta))
		{
			return false;
		}
		int newAmount = Mathf.Clamp(oldAmount + delta, 0, int.MaxValue);
		if (trackDifference)
		{
			// The tracked difference is the clamped change, not the raw delta.
			int clampedChange = newAmount - oldAmount;
			byId.diffpowerupSinceUpdate += clampedChange;
		}
		byId.powerupAmount = newAmount;
		SpilWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, newAmount, delta, SpilWalletUtil.TrackingItemType.Consumable);
		if (saveAutomatically)
		{
			OnPowerupAmountChanged(byId, false, false);
		}
		else
		{
			// Even without a save, the timestamp is refreshed.
			byId.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;
		}
		return true;
	}

	/// <summary>
	/// Stamps the entry and asks the game controller to save; waitForSave only chooses between a
	/// null callback and an empty one.
	/// </summary>
	private void OnPowerupAmountChanged(PlayerPowerupData currentData, bool saveOnline, bool waitForSave)
	{
		currentData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;
		if (!waitForSave)
		{
			Singleton<GameController>.Instance.SavePlayerData(saveOnline, null);
		}
		else
		{
			Singleton<GameController>.Instance.SavePlayerData(saveOnline, delegate(bool success)
			{
			});
		}
	}

	/// <summary>
	/// A null side returns the other side unchanged. Otherwise, both lists are first padded with
	/// zero entries so every type exists on both sides. Each merged count is secondary's amount
	/// plus primary's difference, floored at zero, and takes isConsumable from secondary. Example:
	/// secondary 10 and a primary difference of -3 give 7.
	/// </summary>
	public static PlayerPowerupModel Merge(PlayerPowerupModel primary, PlayerPowerupModel secondary)
	{
		if (primary == null && secondary == null)
		{
			return new PlayerPowerupModel();
		}
		if (primary == null)
		{
			return secondary;
		}
		if (secondary == null)
		{
			return primary;
		}
		PlayerPowerupModel playerPowerupModel = new PlayerPowerupModel();
		for (int i = 0; i < secondary.data.Count; i++)
		{
			string id = secondary.data[i].powerupType;
			if (!string.IsNullOrEmpty(id) && !primary.data.Exists((PlayerPowerupData p) => p.powerupType == id))
			{
				primary.data.Add(new PlayerPowerupData(id, 0, false));
			}
		}
		for (int j = 0; j < primary.data.Count; j++)
		{
			string id = primary.data[j].powerupType;
			if (!string.IsNullOrEmpty(id) && !secondary.data.Exists((PlayerPowerupData p) => p.powerupType == id))
			{
				secondary.data.Add(new PlayerPowerupData(id, 0, false));
			}
		}
		string mergeLog = "Merging powerups. \n";
		for (int k = 0; k < secondary.data.Count; k++)
		{
			if (string.IsNullOrEmpty(secondary.data[k].powerupType))
			{
				continue;
			}
			PlayerPowerupData playerPowerupData = secondary.data[k];
			for (int l = 0; l < primary.data.Count; l++)
			{
				if (!string.IsNullOrEmpty(primary.data[l].powerupType) && playerPowerupData.powerupType == primary.data[l].powerupType)
				{
					mergeLog += playerPowerupData.powerupType + " = " + secondary.data[k].powerupAmount + " + " + primary.data[l].powerupAmount + "\n";
					int mergedAmount = Mathf.Max(0, playerPowerupData.powerupAmount + primary.data[l].diffpowerupSinceUpdate);
					playerPowerupModel.data.Add(new PlayerPowerupData(playerPowerupData.powerupType, mergedAmount, (bool)playerPowerupData.isConsumable));
					// Each merged type queues a tracking event with primary's difference as the
					// delta.
					SpilWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", playerPowerupData.powerupType, mergedAmount, primary.data[l].diffpowerupSinceUpdate, SpilWalletUtil.TrackingItemType.Consumable);
				}
			}
		}
		Debug.Log(mergeLog);
		return playerPowerupModel;
	}
}
