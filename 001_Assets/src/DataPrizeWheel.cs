/*
 * Describes a prize wheel and its weighted options, plus a small record of which option was
 * awarded. A wheel built from a raw sheet row always gets eight options, taken in order from the
 * o1 to o8 column groups. A wheel built with the empty constructor starts with an empty list,
 * which is why FirstOption checks the count.
 */
using System;

using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataPrizeWheel {
	public ObscuredInt id;
	public ObscuredString spinIdentifier;
	public List<PrizeWheelOptionData> options = new List<PrizeWheelOptionData>();

	public DataPrizeWheel() { }

	public DataPrizeWheel(RawDataSheet.RawPrizeWheelData raw) {
		id = raw.id;
		spinIdentifier = raw.spinIdentifier;
		// Replaces the list created by the field initializer, so the options hold exactly the
		// eight entries added below.
		options = new List<PrizeWheelOptionData>();
		options.Add(new PrizeWheelOptionData(raw.o1Type, raw.o1Amount, raw.o1Weight));
		options.Add(new PrizeWheelOptionData(raw.o2Type, raw.o2Amount, raw.o2Weight));
		options.Add(new PrizeWheelOptionData(raw.o3Type, raw.o3Amount, raw.o3Weight));
		options.Add(new PrizeWheelOptionData(raw.o4Type, raw.o4Amount, raw.o4Weight));
		options.Add(new PrizeWheelOptionData(raw.o5Type, raw.o5Amount, raw.o5Weight));
		options.Add(new PrizeWheelOptionData(raw.o6Type, raw.o6Amount, raw.o6Weight));
		options.Add(new PrizeWheelOptionData(raw.o7Type, raw.o7Amount, raw.o7Weight));
		options.Add(new PrizeWheelOptionData(raw.o8Type, raw.o8Amount, raw.o8Weight));
	}

	public PrizeWheelOptionData FirstOption {
		// Returns null rather than throwing when the list is empty, which only happens for wheels
		// made with the parameterless constructor.
		get { return options.Count == 0 ? null : options[0]; }
	}
}

[Serializable]
public class PrizeWheelOptionData {
	public ObscuredString type;
	public ObscuredInt amount;
	public ObscuredInt weight;

	public PrizeWheelOptionData() { }

	public PrizeWheelOptionData(string type, int amount, int weight) {
		this.type = type;
		this.amount = amount;
		this.weight = weight;
	}
}

/// <summary>
/// Pairs a wheel identifier with an integer index of the awarded prize.
/// </summary>
public struct PrizeOption {
	public ObscuredString PrizeWheelIdentifier;
	public ObscuredInt RewardedIndex;

	public PrizeOption(string param, int prizeIndex) {
		PrizeWheelIdentifier = param;
		RewardedIndex = prizeIndex;
	}
}
