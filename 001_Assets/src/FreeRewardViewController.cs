/*
 * Shows one free reward as an icon with an optional number, and starts a race on the player's
 * furthest unlocked level. SetReward picks an icon key from the reward's type and value, fetches a
 * large sprite for it and sizes the image to match. The number is shown only when the type itself
 * served as the icon key.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;
using UnityEngine.SceneManagement;


public sealed class FreeRewardViewController : TSViewController 
{
	[SerializeField] private Text textRewardValue;
	[SerializeField] private Image imageReward;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }


	public void SetReward(SingleReward reward)
	{
		int outInt = 0;

		// The icon key starts as the reward value. For prize wheel, ticket refill or any integer
		// value, the type is used instead, so a value of "250" makes the type the key and leaves
		// outInt at 250.
		string iconValue = reward.rewardValue;
		if (reward.rewardType == "prizewheel" || 
			reward.rewardType == "ticket_refill" || 
			int.TryParse(reward.rewardValue, out outInt))
		{
			iconValue = reward.rewardType;
		}

		if (reward.rewardType == "pack")
		{
			// Pack keys drop the first five characters of the key.
			iconValue = iconValue.Substring(5);
		}

        var sprite = RewardManager.GetSprite(RewardManager.SpriteSize.Large, reward.rewardType, iconValue);

		imageReward.sprite = sprite;

		if (sprite != null)
		{
			imageReward.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
        else
        {
            Debug.Log("Unable to get sprite! rewardType = " + reward.rewardType + ", rewardValue = " + reward.rewardValue + ", iconValue = " + iconValue);
        }

		// hide value text for pack
		if (reward.rewardType != iconValue || reward.rewardType == "prizewheel")
		{
			textRewardValue.text = string.Empty;
		}
		else
		{
			textRewardValue.text = outInt.ToString();
		}
	}
		
	public void Race()
	{
		// Picks the last unlocked level and its world before loading, and tells the loader whether
		// the load starts from the main menu or launch scene.
		AudioController.Play ("sfx_gui_levelstart", AudioListenerUtil.Get().transform);
        PlayerData.selectedLevelIndex = PlayerData.LevelScores.GetLastUnlockedLevelBasedOnPlayerLevelAndScores();
        PlayerData.selectedWorldIndex = DataSheet.Levels.GetWorldIndexForLevelIndex(PlayerData.selectedLevelIndex);
        
		bool loadingFromMain = false;
		var currentScene = SceneManager.GetActiveScene();
		if (currentScene.name == "MainMenu" || currentScene.name== "LaunchScene")
		{	
			loadingFromMain = true;
		}

		Singleton<GameController>.Instance.LoadGameScene(loadingFromMain, true);
	}
}
