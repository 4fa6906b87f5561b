/*
 * Copies one level row from the raw sheet: its id and world, the number of levels to play, the
 * ticket cost, the score needed for each star, the web, bonus and endless flags, the ride and
 * character stat values, and the recommended ride and characters. The parameterless constructor
 * leaves every field at its default.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataLevel
{
  public ObscuredInt id;
  public ObscuredInt worldId;

  public string levelName;

  public ObscuredInt levelsToPlay;
  public ObscuredInt ticketCost;

  /// <summary>
  /// Score thresholds for one, two and three stars, kept in obscured form like the ids and flags;
  /// the stat and recommendation fields below are plain.
  /// </summary>
  public ObscuredInt star1ScoreRequired;
  public ObscuredInt star2ScoreRequired;
  public ObscuredInt star3ScoreRequired;

  public ObscuredBool playableInWeb;
  public ObscuredBool isBonusLevel;
  public ObscuredBool isEndlessLevel;

  public int rideAcceleration;
  public int rideSpeed;
  public int rideStrength;

  public int characterBalance;
  public int characterBoost;
  public int characterSpecial;

  public string recommendedRide;
  public string recommendedCharacter;
  public string recommendedMale;
  public string recommendedFemale;
  
    public DataLevel()
    {
    }

    public DataLevel(RawDataSheet.RawDataLevel data)
    {
        id = data.id;
        worldId = data.worldId;

        levelName = data.levelName;

        levelsToPlay = data.levelsToPlay;
        ticketCost = data.ticketCost;

        star1ScoreRequired = data.star1ScoreRequired;
        star2ScoreRequired = data.star2ScoreRequired;
        star3ScoreRequired = data.star3ScoreRequired;

        playableInWeb = data.playableInWeb;
        isBonusLevel = data.isBonusLevel;
        isEndlessLevel = data.isEndlessLevel;

        rideAcceleration = data.rideAcceleration;
        rideStrength = data.rideStrength;
        rideSpeed = data.rideSpeed;

        characterBalance = data.characterBalance;
        characterBoost = data.characterBoost;
        characterSpecial = data.characterSpecial;

        recommendedRide = data.recommendedRide;
        recommendedCharacter = data.recommendedCharacter;
        recommendedMale = data.recommendedMale;
        recommendedFemale = data.recommendedFemale;
    }
}
