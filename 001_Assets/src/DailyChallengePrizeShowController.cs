/*
 * Shows the character or ride given as the first-rank daily challenge reward for the player's
 * highest unlocked league. UpdateImages hides both images and looks up the rank 1 reward. When
 * that reward has an other prize, it loads the small sprite of the matching character or ride from
 * Resources and shows only that image. It runs on Start, on each player level update between Start
 * and OnDestroy, and on OnEnable when the stored league differs from the controller's current
 * league.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengePrizeShowController : MonoBehaviour
{
    public Image characterImage;

    public Image rideImage;

    /// <summary>
    /// Recorded only when a reward entry is found, so after the early return it keeps its older
    /// value and the next OnEnable can run UpdateImages again.
    /// </summary>
    private DailyChallengeLeague lastSetLeague;

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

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
        this.UpdateImages();
    }

    private void OnPlayerLevelUpdate(int maxTickets, int playerLevel, float nextLevelProgress)
    {
        this.UpdateImages();
    }

    private void OnDestroy()
    {
        PlayerExperienceModel.onUserLevelDataUpdated -= OnPlayerLevelUpdate;
    }

    private void OnEnable()
    {
        DailyChallengeLeague league = Singleton<DailyChallengeController>.Instance.League;
        if (this.lastSetLeague != league)
        {
            this.UpdateImages();
        }
    }

    private void UpdateImages()
    {
        // Both images start hidden, so a reward with no other prize, or an id that is neither a
        // character nor a ride, leaves both hidden.
        this.rideImage.gameObject.SetActive(false);
        this.characterImage.gameObject.SetActive(false);
        DailyChallengeLeague highestUnlockedLeague = this.DataSheet.DailyChallengeLeagues.GetHighestUnlockedLeague();
        DataDailyChallengeReward byRankAndLeague = this.DataSheet.DailyChallengeRewards.GetByRankAndLeague(1, highestUnlockedLeague);
        if (byRankAndLeague == null)
        {
            return;
        }
        DataReward rewardData = byRankAndLeague.rewardData;
        bool flag = rewardData.HasOtherPrize();
        if (flag)
        {
            string text = (string)rewardData.otherPrizes;
            Sprite sprite = null;
            if (IdentifierUtil.IsCharacterId(text))
            {
                DataCharacter characterById = this.DataSheet.Characters.GetCharacterById(text);
                string smallImagePath = characterById.GetSmallImagePath();
                // An empty image path leaves the sprite null, and the image then stays hidden.
                sprite = ((!string.IsNullOrEmpty(smallImagePath)) ? Resources.Load<Sprite>(smallImagePath) : null);
                this.characterImage.sprite = sprite;
                this.characterImage.gameObject.SetActive(sprite != null);
            }
            else if (IdentifierUtil.IsRideId(text))
            {
                DataRide rideById = this.DataSheet.Rides.GetRideById(text);
                string smallImagePath2 = rideById.GetSmallImagePath();
                sprite = ((!string.IsNullOrEmpty(smallImagePath2)) ? Resources.Load<Sprite>(smallImagePath2) : null);
                this.rideImage.sprite = sprite;
                this.rideImage.gameObject.SetActive(sprite != null);
            }
        }
        this.lastSetLeague = highestUnlockedLeague;
    }
}
