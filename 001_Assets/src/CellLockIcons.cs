/*
 * Decides which lock badge a character or ride cell shows. It reads unlock requirements from the
 * shared data sheet and ownership from the player's data, both reached through GameController.
 * SetValues is the only entry point: it works out three flags, then turns on at most one of the
 * level and video containers, and writes the required level into the text when the level badge is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellLockIcons : MonoBehaviour
{
    [SerializeField] Text textUnlockLevel = null;
    [SerializeField] GameObject objectLevelContainer = null;
    [SerializeField] GameObject objectVideoContainer = null;

    public enum IdentifierType
    {
        Character,
        Ride
    }

    private PlayerData PlayerData => GameController.PlayerData;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    /// <summary>
    /// Pack-exclusive cells skip the lookup, so every flag keeps its default and both containers
    /// end hidden. An identifier missing from the data sheet gives the same result.
    /// </summary>
    public void SetValues(IdentifierType type, string identifier, bool isPackExclusiveCell)
    {
        int requiredLevel = 0;
        bool isLevelLocked = false;
        bool isVideoUnlockable = false;
        bool isUnlocked = false;

        if (!isPackExclusiveCell)
        {
            switch (type)
            {
                case IdentifierType.Character:
                    DataCharacter dataCharacter = DataSheet.Characters.GetCharacterById(identifier);
                    if (dataCharacter != null)
                    {
                        requiredLevel = (int)dataCharacter.goldUnlockLevel;
                        isVideoUnlockable = dataCharacter.unlockableByVideo;
                        isUnlocked = PlayerData.CharacterUnlocks.GetCharacterById(identifier) != null;
                    }
                    break;
                case IdentifierType.Ride:
                    DataRide dataRide = DataSheet.Rides.GetRideById(identifier);
                    if (dataRide != null)
                    {
                        requiredLevel = (int)dataRide.goldUnlockLevel;
                        isVideoUnlockable = dataRide.unlockableByVideo;
                        isUnlocked = PlayerData.RideUnlocks.GetRideById(identifier) != null;
                    }
                    break;
            }
        }

        // The branches below apply in order: owned wins over video, and video wins over level.
        // Example: requiredLevel 5 with player level 3 shows the level badge reading 5. At player
        // level 5 the comparison fails and both badges hide.
        isLevelLocked = requiredLevel > 0;

        if (isUnlocked)
        {
            objectLevelContainer.SetActive(false);
            objectVideoContainer.SetActive(false);
        }
        else if (isVideoUnlockable)
        {
            objectLevelContainer.SetActive(false);
            objectVideoContainer.SetActive(true);
        }
        else if (isLevelLocked && requiredLevel > PlayerData.Experience.PlayerLevel)
        {
            objectLevelContainer.SetActive(true);
            objectVideoContainer.SetActive(false);

            textUnlockLevel.text = requiredLevel.ToString();
        }
        else
        {
            objectLevelContainer.SetActive(false);
            objectVideoContainer.SetActive(false);
        }
    }
}
