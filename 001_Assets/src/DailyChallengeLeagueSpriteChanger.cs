/*
 * Sets an image to the sprite paired with the player's highest unlocked daily challenge league.
 * The image refreshes on Start and on each player level update event, which the component
 * subscribes to in Start and removes in OnDestroy. OnEnable also refreshes it when the last
 * applied league differs from the controller's current league.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeLeagueSpriteChanger : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private List<DailyChallengeSpritePair> dailyChallengeLeagueSprites = new List<DailyChallengeSpritePair>();

    private DailyChallengeLeague lastSetLeague;

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    private void Start()
    {
        PlayerExperienceModel.onUserLevelDataUpdated += OnPlayerLevelUpdate;
        this.UpdateImage();
    }

    private void OnEnable()
    {
        // Compares the recorded league with the controller's league, while UpdateImage takes the
        // highest unlocked league from the data sheet.
        DailyChallengeLeague league = Singleton<DailyChallengeController>.Instance.League;
        if (this.lastSetLeague != league)
        {
            this.UpdateImage();
        }
    }

    private void OnPlayerLevelUpdate(int notused, int notused2, float notused3)
    {
        this.UpdateImage();
    }

    private void OnDestroy()
    {
        PlayerExperienceModel.onUserLevelDataUpdated -= OnPlayerLevelUpdate;
    }

    private void UpdateImage()
    {
        DailyChallengeLeague highestUnlockedLeague = this.DataSheet.DailyChallengeLeagues.GetHighestUnlockedLeague();
        // Uses the first non-null pair for that league. When no pair matches, the sprite is left
        // as it was but the league is still recorded.
        for (int i = 0; i < this.dailyChallengeLeagueSprites.Count; i++)
        {
            DailyChallengeSpritePair dailyChallengeSpritePair = this.dailyChallengeLeagueSprites[i];
            if (dailyChallengeSpritePair == null)
            {
                continue;
            }
            if (dailyChallengeSpritePair.League == highestUnlockedLeague)
            {
                this.image.sprite = dailyChallengeSpritePair.sprite;
                break;
            }
        }
        this.lastSetLeague = highestUnlockedLeague;
    }
}
