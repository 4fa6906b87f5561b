/*
 * Copies one daily challenge league row from the raw sheet: its identifier, league name,
 * localization key and the level at which it unlocks, all as plain values.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class DataDailyChallengeLeagues
{

    public string identifier;
    public string league;
    public string localizationIdentifier;
    public int unlockedAtLevel;


    public DataDailyChallengeLeagues(RawDataSheet.RawDailyChallengeLeaguesData raw)
    {
       identifier = raw.identifier;
       league = raw.league;
       localizationIdentifier = raw.localizationIdentifier;
       unlockedAtLevel = raw.unlockedAtLevel;

    }

}
