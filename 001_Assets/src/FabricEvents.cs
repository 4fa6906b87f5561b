/*
 * Reports player actions to Fabric Answers as custom events. Each method packs its arguments into
 * a string-keyed attribute dictionary and passes it, with a fixed event name, to
 * Answers.LogCustom. No state is kept between calls, so the methods can be called in any order
 * from anywhere.
 */
using Fabric;
using Fabric.Answers;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FabricEvents
{
    /// <summary>
    /// Sends the "TryOutRide" event with the ride's identifier and display name as two attributes.
    /// LogTryoutCharacter below does the same for characters under "TryOutCharacter".
    /// </summary>
    public static void LogTryoutRide(string rideIdentifier, string rideName)
    {
        var infoDict = new Dictionary<string, object>
        {
            { "identifier", rideIdentifier },
            { "name", rideName }
        };
        Answers.LogCustom("TryOutRide", infoDict);
    }
    public static void LogTryoutCharacter(string characterIdentifier, string characterName)
    {
        var infoDict = new Dictionary<string, object>
        {
            { "identifier", characterIdentifier },
            { "name", characterName }
        };
        Answers.LogCustom("TryOutCharacter", infoDict);
    }

    public static void LogPlayerHasSelectedLockedCharacterOrRide(string selectableName)
    {
        var infoDict = new Dictionary<string, object>
        {
            { "name", selectableName },
        };
        Answers.LogCustom("LockedContentPreview", infoDict);
    }

    /// <summary>
    /// The chest type is sent as its enum member name through ToString, so renaming a ChestType
    /// member changes the value that gets reported.
    /// </summary>
    public static void LogOpenedRewardChest(ChestType chestType)
    {
        var infoDict = new Dictionary<string, object>
        {
            { "type", chestType.ToString() }
        };
        Answers.LogCustom("Opened Reward Chest", infoDict);
    }

    /// <summary>
    /// Maps the game mode to a readable label before sending. A mode with no case here keeps the
    /// initial fallback label, so a new GameMode member needs its own case to be reported
    /// separately.
    /// </summary>
    public static void LogStartedLevelFromMenu(GameMode gameMode)
    {
        var infoDict = new Dictionary<string, object>();
        var gameModeString = "Unkown";
        switch (gameMode)
        {
            case GameMode.Normal:
                gameModeString = "Normal";
                break;
            case GameMode.Multiplayer:
                gameModeString = "Multiplayer";
                break;
            case GameMode.Bonus:
                gameModeString = "Bonus";
                break;
            case GameMode.UserCreated:
                gameModeString = "User Created";
                break;
            case GameMode.DailyChallenge:
                gameModeString = "Daily Challenge";
                break;
        }
        infoDict.Add("type", gameModeString);
        Answers.LogCustom("Started Level Type From Menu", infoDict);
    }

    /// <summary>
    /// Unlike the other events, this one uses a capitalised attribute key, "Location".
    /// </summary>
    public static void LogShowVideoAdEvent(string location)
    {
        var infoDict = new Dictionary<string, object>();
        infoDict.Add("Location", location);
        Answers.LogCustom("Show Video Ad", infoDict);
    }
}
