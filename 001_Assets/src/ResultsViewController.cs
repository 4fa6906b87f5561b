/*
 * Runs the end-of-level results screen. OnEnable reads the run's score collection and game mode.
 * SetInitialVisualValues then works out the stars through CheckStarAward and fills every label and
 * bar with the values from before the rewards. ResultsFlowRoutine plays the ResultsTransitionFlow
 * stages in order and counts gold and XP up to the player's current totals. All timing uses
 * unscaled time because the routine sets Time.timeScale to 0. The flow and the button handlers
 * share starsEarned, isAdAvailable and didCheckLevelUp, and the retry and main-menu paths do
 * nothing until the flow has run its level-up check.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

using CodeStage.AntiCheat.ObscuredTypes;
using SpilGames.Unity.Base.SDK;
using Assets.Scripts;
using FENRIREX;

/// <summary>
/// Button handlers compare NavigationController.TopViewController with this instance, so they react
/// only while this screen is on top of the navigation stack and not mid-transition.
/// </summary>
public class ResultsViewController : TSViewController
{
	#region Panel & Effects References

	[SerializeField]
	private GameObject endlessRankingIcon;

	[SerializeField]
	private Text textFinished;

	[SerializeField]
	private Text textGameOver;

	/// <summary>
	/// Holds every tween stage and its wait time. SetInitialVisualValues resets it, and
	/// ResultsFlowRoutine plays it stage by stage.
	/// </summary>
	[Header( "Results Flow" )]

	[SerializeField]
	private ResultsTransitionFlow resultsFlow;

	[Header( "Score Stuff" )]

	[SerializeField]
	private Image imageGoldIcon;

	/// <summary>
	/// The second XP bar. It is first set ahead to the star-XP target, then animated on to the
	/// final experience. When that span crosses a level border it is shown full (1 or 0.999), so it
	/// previews the level-up.
	/// </summary>
	[SerializeField]
	private Image progressBarFillerSegment;

	/// <summary>
	/// The main XP bar. It starts at the previous experience, animates to the star-XP total, and
	/// finally to the stored experience, passing level borders one at a time.
	/// </summary>
	[SerializeField]
	private Image progressBarFillerMain;

	[SerializeField]
	private ParticleSystem goldParticleEffect;

	[SerializeField]
	private Text textGoldAmount;

	[SerializeField]
	private Text textLevelNumber;

	[SerializeField]
	private Text progressBarFillerMainXPText;

	/// <summary>
	/// FlowToNextLevel samples this curve over normalized time and scales the from-to fill
	/// difference by the result. A curve that rises above 1 overshoots the target and ends that
	/// pass early.
	/// </summary>
	[SerializeField]
	private AnimationCurve levelUpCurve;

	[SerializeField]
	private Text textFinishTimeValue;

	[SerializeField]
	private Text textFinishTimeScoreValue;

	[SerializeField]
	private Text textHighScore;

	[SerializeField]
	private GameObject scoreDiamondContainer;

	[SerializeField]
	private GameObject scoreMilestoneContainer;

	[SerializeField]
	private GameObject scoreFailsContainer;

	[SerializeField]
	private Text textDiamondRewardValue;

	[SerializeField]
	private Text textMilestoneRewardValue;

	[SerializeField]
	private Text textFailsRewardValue;

	[SerializeField]
	private Text textGoldRewardValue;

	[SerializeField]
	private Text textStuntsRewardValue;

	[SerializeField]
	private Text textExperienceRewardValue;

	/// <summary>
	/// Must hold exactly three labels, one per star in order; any other length leaves them
	/// untouched.
	/// </summary>
	[SerializeField]
	private Text[] textStarExperienceRewardValues;

	[Header( "Menu" )]

	[SerializeField]
	private GameObject menuNormal;

	/// <summary>
	/// Hidden in UserCreated mode, where OnRetryButtonClick restarts without spending a ticket.
	/// </summary>
	[SerializeField]
	private GameObject menuNormalRetryTicketIcon;

	[SerializeField]
	private GameObject menuUserCreated;

	[SerializeField]
	private GameObject menuRateUserCreated;

	[SerializeField]
	private GameObject menuTutorial;

	/// <summary>
	/// Shown only while canShowRetryButton is true. Every ad-availability answer refreshes it,
	/// because that property reads isAdAvailable.
	/// </summary>
	[SerializeField]
	private Button buttonRetry;

	[Header( "Sprite References" )]

	[SerializeField]
	private Sprite iconGoldMediumNormal;

	[SerializeField]
	private Sprite iconGoldMediumDoubled;

	[Header( "Stars" )]

	[SerializeField]
	private List<ResultsStarRequirement> starRequirements;

	[Header( "Chest" )]

	[SerializeField]
	private GameObject objectChestContainer;

	[SerializeField]
	private GameObject objectChestRewardText;

	[SerializeField]
	private GameObject objectChestFullText;

	[SerializeField]
	private Image imageChest;

	[SerializeField]
	private Sprite spriteChestBronze;

	[SerializeField]
	private Sprite spriteChestSilver;

	[SerializeField]
	private Sprite spriteChestGold;

	[Header( "Multiplayer mode" )]

	[SerializeField]
	private Text textWinTitle;

	[SerializeField]
	private Text textLoseTitle;

	[SerializeField]
	private Text textIsRecordingTitle;

	[Header( "Misc" )]

	[SerializeField]
	private GameObject doubleCoinButton;

	[Header( "UCL Rating" )]

	[SerializeField]
	private List<TSEffectsGroup> uclRateInEffects = new List<TSEffectsGroup>();

	[SerializeField]
	private List<TSEffectsGroup> uclRateOutEffects = new List<TSEffectsGroup>();

	[SerializeField]
	private List<TSEffectsGroup> uclMenuInEffects = new List<TSEffectsGroup>();

	[Serializable]
	public class RateFlowObject
	{
		public TSEffectsGroup toCenterEffect;
		public TSEffectsGroup scaleEffect;
		public TSEffectsGroup fadeOutEffect;
	}

	/// <summary>
	/// Each duration is the realtime wait ResultsFlowRoutine makes after starting the matching
	/// stage list. The numbered headers give the order in which the stages play.
	/// </summary>
	[Serializable]
	public class ResultsTransitionFlow
	{
		public float durationInFinishAndTime;
		public float durationOutFinishAndTime;
		public float durationInBlackOverlay;
		public float durationInEmptyStarsAndScore;
		public float durationInStarsEarned;
		public float durationOutXpStarsEarned;
		public TSEffectsGroup InIAP;
		public float durationInProgressBar;
		public float durationScaleTopContainer;
		public float durationScaleMiddleContainer;
		public float durationScaleBottomContainer;
		public float durationMenuButtons;
		[Header( "1" )]
		public List<TSEffectsGroup> InFinishAndTime = new List<TSEffectsGroup>();
		[Header( "2" )]
		public List<TSEffectsGroup> OutFinishAndTime = new List<TSEffectsGroup>();
		[Header( "3" )]
		public List<TSEffectsGroup> InBlackOverlay = new List<TSEffectsGroup>();
		[Header( "4" )]
		public List<TSEffectsGroup> InEmptyStarsAndScore = new List<TSEffectsGroup>();
		[Header( "5" )]
		public List<TSEffectsGroup> InStarsEarned = new List<TSEffectsGroup>();
		[Header( "5.1" )]
		public List<TSEffectsGroup> OutXPStarsEarned = new List<TSEffectsGroup>();
		[Header( "6" )]
		public List<TSEffectsGroup> InProgressBar = new List<TSEffectsGroup>();
		[Header( "7" )]
		public List<TSEffectsGroup> ScaleTopContainer = new List<TSEffectsGroup>();
		[Header( "8" )]
		public List<TSEffectsGroup> ScaleMiddleContainer = new List<TSEffectsGroup>();
		[Header( "9" )]
		public List<TSEffectsGroup> ScaleBottomContainer = new List<TSEffectsGroup>();
		[Header( "10" )]
		public List<TSEffectsGroup> InMenuButtons = new List<TSEffectsGroup>();
		/// <summary>
		/// Rewinds the tweens of every stage so a screen shown again starts from its initial look.
		/// InIAP is also deactivated, so it reappears only when ResultsFlowRoutine turns it back
		/// on.
		/// </summary>
		public void ResetFlow()
		{
			for( int i = 0; i < InFinishAndTime.Count; i++ )
			{
				InFinishAndTime[ i ].ResetTweensManual();
			}

			for( int i = 0; i < OutFinishAndTime.Count; i++ )
			{
				OutFinishAndTime[ i ].ResetTweensManual();
			}

			for( int i = 0; i < InBlackOverlay.Count; i++ )
			{
				InBlackOverlay[ i ].ResetTweensManual();
			}

			for( int i = 0; i < InEmptyStarsAndScore.Count; i++ )
			{
				InEmptyStarsAndScore[ i ].ResetTweensManual();
			}

			for( int i = 0; i < InStarsEarned.Count; i++ )
			{
				InStarsEarned[ i ].ResetTweensManual();
			}

			for( int i = 0; i < OutXPStarsEarned.Count; i++ )
			{
				OutXPStarsEarned[ i ].ResetTweensManual();
			}

			for( int i = 0; i < InProgressBar.Count; i++ )
			{
				InProgressBar[ i ].ResetTweensManual();
			}

			if( InIAP != null )
			{
				InIAP.ResetTweensManual();

				InIAP.gameObject.SetActive( false );
			}

			for( int i = 0; i < ScaleTopContainer.Count; i++ )
			{
				ScaleTopContainer[ i ].ResetTweensManual();
			}

			for( int i = 0; i < ScaleMiddleContainer.Count; i++ )
			{
				ScaleMiddleContainer[ i ].ResetTweensManual();
			}

			for( int i = 0; i < ScaleBottomContainer.Count; i++ )
			{
				ScaleBottomContainer[ i ].ResetTweensManual();
			}

			for( int i = 0; i < InMenuButtons.Count; i++ )
			{
				InMenuButtons[ i ].ResetTweensManual();
			}
		}
	}

	/// <summary>
	/// One row of the star-requirement display, with a separate object and label for the normal,
	/// endless and user-created layouts.
	/// </summary>
	[Serializable]
	public class ResultsStarRequirement
	{
		public GameObject objectNormal;
		public GameObject objectEndless;
		public GameObject objectUserCreated;
		public Text textNormalRequirementValue;
		public Text textEndlessRequirementValue;
		public Text textUserCreatedRequirementValue;
		/// <summary>
		/// Activates only the object matching Normal, Multiplayer or UserCreated, so DailyChallenge
		/// and Bonus activate none of the three. DailyChallenge still shares the Multiplayer label
		/// and prints the raw number. UserCreated appends the localized fails word to the count.
		/// Normal, Bonus and any other mode treat the value as seconds and format it with
		/// SecondsToStringMMSSZZ.
		/// </summary>
		public void SetRequirementValue( GameMode type, ObscuredLong value )
		{
			if( objectNormal != null )
			{ objectNormal.SetActive( type == GameMode.Normal ); }

			if( objectEndless != null )
			{ objectEndless.SetActive( type == GameMode.Multiplayer ); }

			if( objectUserCreated != null )
			{ objectUserCreated.SetActive( type == GameMode.UserCreated ); }

			switch( type )
			{
				case GameMode.Multiplayer:
				case GameMode.DailyChallenge:
					{
						textEndlessRequirementValue.text = value.ToString();
						break;
					}

				case GameMode.UserCreated:
					{
						string txtFails = Singleton<TSLocalization>.Instance.GetTranslation( "game_results_fails_txt", false );
						textUserCreatedRequirementValue.text = string.Format( "{0} {1}", value.ToString(), txtFails );

						break;
					}

				case GameMode.Normal:
				case GameMode.Bonus:
				default:
					{
						textNormalRequirementValue.text = TimeToStringUtil.SecondsToStringMMSSZZ( value );
						break;
					}
			}
		}
	}

	/// <summary>
	/// One multiplayer player panel. SetMultiplayerPlayerPanels fills the first entry with the own
	/// player and later entries with the opponent.
	/// </summary>
	[Serializable]
	public class ResultsPlayerObject
	{
		public Text textPlayerName;
		public Text textDistance;
		public Image imagePlayerAvatar;
		public Image imageRide;
		public Image imageCharacter;
		public Text textWinScore;
		public Text textLoseScore;
	}

	#endregion

	// General Stuff //
	protected PlayerData PlayerData { get { return GameController.PlayerData; } }
	protected ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	Assets.Scripts.MultiplayerController MultiplayerController { get { return Assets.Scripts.MultiplayerController.Instance; } }
	SocialNetworkWrapper SocialNetwork { get { return SocialNetworkWrapper.Instance; } }
	GameController GameController { get { return GameController.Instance; } }

	// Experience and Score Results //
	private GameMode currentLevelType;
	private ScoreManager.ScoreCollection scoreCollection;
	/// <summary>
	/// Ranges from 0 to 3. CheckStarAward sets it and OnDisable clears it. It decides which star
	/// tweens play, how much star gold is counted, and how much star XP the bars add.
	/// </summary>
	private int starsEarned;

	// Achievements and Reward Results // 
	[HideInInspector]
	public bool DidAwardChest;
	/// <summary>
	/// Unknown hides the whole chest container; Bronze, Silver and Gold pick the chest sprite.
	/// </summary>
	[HideInInspector]
	public ChestType AwardedChestType;
	/// <summary>
	/// Becomes true only at the end of ResultsFlowRoutine. Retry and main-menu navigation return
	/// early until then, so the player cannot leave before the level-up check.
	/// </summary>
	private bool didCheckLevelUp;

	// UCL Rating //
	private bool canRateLevel;
	/// <summary>
	/// Stops OnUserRated from running its transition twice. It is cleared on retry, menu and next.
	/// </summary>
	private bool didRateLevel;

	// Ads Related //
	private bool userHasReceivedDoubleCoinsReward;
	/// <summary>
	/// Holds the last answer from SpilAds.RequestAvailable. It is read by canShowRetryButton,
	/// OnDoubleCoinButtonClick and the ticket fallback.
	/// </summary>
	protected bool isAdAvailable;

	// Other //
	private DataReward[] starRewards;
	/// <summary>
	/// OnEnable runs the results setup only while this is true and then clears it, so another
	/// enable does nothing until other code sets it true again.
	/// </summary>
	[HideInInspector]
	public bool PlayResultsAnimation = true;
	/// <summary>
	/// Example: Multiplayer with 2 retries and an ad available gives true, while 3 retries or no ad
	/// gives false. Every other mode gives false, because the first clause already requires
	/// Multiplayer.
	/// </summary>
	private bool canShowRetryButton { get { return currentLevelType == GameMode.Multiplayer && SingleSceneSingleton<LevelManager>.Instance.Retries < 3 && isAdAvailable && currentLevelType != GameMode.DailyChallenge; } }

	[Header( "External Elements" )]

	[SerializeField]
	private TSNavigationController rankingsDisplayNavigationController;
	[SerializeField]
	private ChestResultViewController chestResultsViewController;
	[SerializeField]
	protected IAPPackView iapPackPopupPanel;
	[SerializeField]
	protected IAPStoreView iapStoreitemPopupPanel;

	[SerializeField]
	private List<ResultsPlayerObject> playerObjects = new List<ResultsPlayerObject>();

	#region Ads Code

	/// <summary>
	/// On regaining focus, ad availability is queried again unless the double-coin reward has
	/// already been granted.
	/// </summary>
	private void OnApplicationFocus( bool isFocused )
	{
		if( isFocused == true )
		{
			if( userHasReceivedDoubleCoinsReward == false )
			{
				StartCoroutine( ReFocusAdAvailable() );
			}
		}
	}

	/// <summary>
	/// After a short realtime delay it queries again. The callback compares the answer with
	/// isAdAvailable before storing it, so the watch-ad button toggles only on a change. The retry
	/// button is refreshed last because canShowRetryButton reads the new value.
	/// </summary>
	private IEnumerator ReFocusAdAvailable()
	{
		yield return CoroutineUtil.WaitForSecondsRealtime( 0.1f );

		SpilAds.RequestAvailable( enumAdType.RewardVideo, ( bool success ) => {
			if( isAdAvailable != success )
			{
				SetWatchAdButtonsActive( success );
			}

			isAdAvailable = success;

			if( buttonRetry != null )
			{
				buttonRetry.gameObject.SetActive( canShowRetryButton );
			}
		} );
	}

	#endregion

	private void OnEnable()
	{
		if( PlayResultsAnimation == false )
		{
			return;
		}

		PlayResultsAnimation = false;

		GameController.ResetTimeScale();

		if( SingleSceneSingleton<LevelManager>.Instance != null )
		{
			scoreCollection = SingleSceneSingleton<LevelManager>.Instance.GetScoreCollection();
			currentLevelType = GameController.GameMode;
		}
		else
		{
			// Without a LevelManager an empty score collection keeps the later gold and label
			// arithmetic working; currentLevelType keeps its previous value.
			scoreCollection = new ScoreManager.ScoreCollection();
		}

		// Must run before the coroutine starts: the coroutine reads starsEarned and expects the
		// flow's tweens already reset.
		SetInitialVisualValues();

		// Start goldreward bar animation //
		StartCoroutine( ResultsFlowRoutine() );

		// The coroutine yields on its first line, so it has not yet queried ads when this flag is
		// cleared.
		userHasReceivedDoubleCoinsReward = false;
	}

	/// <summary>
	/// Sets every label, bar, menu and chest to its starting state. It computes starsEarned first,
	/// because the gold, XP and reward values all depend on it.
	/// </summary>
	private void SetInitialVisualValues()
	{
		// Set Player Values for Multiplayer Unlock //
		if( currentLevelType == GameMode.Multiplayer )
		{
			MatchLobbyInfoObj currentMatch = MultiplayerController.CurrentMatch;
			if( currentMatch == null )
			{
				Debug.LogError( "No valid current match playing!" );
			}
			else
			{
				SetMultiplayerPlayerPanels( currentMatch );

				// Disable some visual elements appropriately
				if( MultiplayerController.IsRecordingAMatch )
				{
					textIsRecordingTitle.gameObject.SetActive( true );
					textLoseTitle.gameObject.SetActive( false );
					textWinTitle.gameObject.SetActive( false );
				}
				else if( currentMatch.HasWon( currentMatch.GetOwnPlayer() ) )
				{
					textIsRecordingTitle.gameObject.SetActive( false );
					textLoseTitle.gameObject.SetActive( false );
					textWinTitle.gameObject.SetActive( true );
				}
				else
				{
					textIsRecordingTitle.gameObject.SetActive( false );
					textLoseTitle.gameObject.SetActive( true );
					textWinTitle.gameObject.SetActive( false );
				}
			}
		}

		// Has to come before the gold and XP lines below, which read starsEarned.
		CheckStarAward();

		if( textGoldAmount != null )
		{ textGoldAmount.text = (PlayerData.Currencies.currencyData.goldAmount - scoreCollection.gameScore - GetEarnedStarsGoldReward()) + ""; }

		if( imageGoldIcon != null )
		{
			if( iconGoldMediumDoubled != null && iconGoldMediumNormal != null )
			{ imageGoldIcon.sprite = SingleSceneSingleton<LevelManager>.Instance.CoinDoublerIsActive == false ? iconGoldMediumNormal : iconGoldMediumDoubled; }

			// Resizes the image to the chosen sprite, since the normal and doubled icons may
			// differ in size.
			imageGoldIcon.SetNativeSize();
		}

		int fromExperience = PlayerData.Experience.previousExperience;
		// XP that the earned stars add on top of the experience from before this run.
		int greenAmountToAdd = (int)DataSheet.General.GetTotalXPRewardForStars( starsEarned, currentLevelType );
		int toExperience = PlayerData.Experience.previousExperience + greenAmountToAdd;
		var fromProgress = DataSheet.UserLevels.GetNextLevelProgressByXP( fromExperience );
		var toProgress = DataSheet.UserLevels.GetNextLevelProgressByXP( toExperience );

		// A smaller target progress means the star XP crosses a level border. Example: from 0.8 to
		// 0.1 would shrink the bar, so the segment is drawn full instead.
		if( toProgress < fromProgress )
		{ toProgress = 1f; }

		if( progressBarFillerSegment != null )
		{ progressBarFillerSegment.fillAmount = FillAmountUtil.OffsetFillAmount( toProgress, 0.868f ); }

		if( progressBarFillerMain != null )
		{ progressBarFillerMain.fillAmount = FillAmountUtil.OffsetFillAmount( fromProgress, 0.868f ); }

		if( progressBarFillerMainXPText != null )
		{ progressBarFillerMainXPText.text = fromExperience + " XP"; }

		if( textLevelNumber != null )
		{ textLevelNumber.text = PlayerData.Experience.PreviousXPPlayerLevel + ""; }

		string finishTime = string.Empty;

		if( SingleSceneSingleton<LevelManager>.Instance != null )
		{
			if( currentLevelType != GameMode.Multiplayer && currentLevelType != GameMode.DailyChallenge )
			{ finishTime = TimeToStringUtil.SecondsToStringMMSSZZ( SingleSceneSingleton<LevelManager>.Instance.GameTime ); }
			else
			{ finishTime = (int)SingleSceneSingleton<LevelManager>.Instance.FurthestDistance + " m"; }
		}

		if( textFinishTimeValue != null )
		{ textFinishTimeValue.text = finishTime; }

		if( textFinishTimeScoreValue != null )
		{ textFinishTimeScoreValue.text = finishTime; }

		// Only Normal and UserCreated get requirement values here, so in the endless modes the
		// requirement rows are left as they were.
		long[] starRequirementValues = null;
		if( currentLevelType == GameMode.Normal )
		{
			starRequirementValues = DataSheet.Levels.GetStarScoreRequirements( PlayerData.selectedLevelIndex );
		}

		if( currentLevelType == GameMode.UserCreated )
		{
			starRequirementValues = DataSheet.Settings.GetUCLStarRequirements();
		}

		if( starRequirementValues != null && starRequirements != null && starRequirements.Count >= 3 )
		{
			starRequirements[ 0 ].SetRequirementValue( currentLevelType, starRequirementValues[ 0 ] );
			starRequirements[ 1 ].SetRequirementValue( currentLevelType, starRequirementValues[ 1 ] );
			starRequirements[ 2 ].SetRequirementValue( currentLevelType, starRequirementValues[ 2 ] );
		}

		if( scoreDiamondContainer != null )
		{ scoreDiamondContainer.SetActive( currentLevelType == GameMode.Normal ); }

		if( scoreMilestoneContainer != null )
		{ scoreMilestoneContainer.SetActive( currentLevelType == GameMode.Multiplayer || currentLevelType == GameMode.DailyChallenge ); }

		if( scoreFailsContainer != null )
		{ scoreFailsContainer.SetActive( currentLevelType == GameMode.UserCreated ); }


		// Shows "1/1" when the selected level's diamond is stored as collected, otherwise "0/1".
		if( GameController.GameMode == GameMode.Normal )
		{
			ObscuredBool dia = false;
			if( PlayerData != null )
			{
				dia = PlayerData.LevelScores.GetDiamondCollectedById( PlayerData.selectedLevelIndex );
			}

			textDiamondRewardValue.text = !dia ? "0/1" : "1/1";
		}
		else if( GameController.IsEndlessMode() == true )
		{
			// Endless modes show the number of checkpoints reached.
			ObscuredInt milestone = scoreCollection.checkpointsReached;

			if( textMilestoneRewardValue != null )
			{ textMilestoneRewardValue.text = milestone + ""; }
		}
		else if( GameController.GameMode == GameMode.UserCreated )
		{
			// User-created levels show the number of retries done as fails.
			ObscuredInt fails = scoreCollection.retriesDone;
			textFailsRewardValue.text = fails + "";
		}

		if( textGoldRewardValue != null )
		{ textGoldRewardValue.text = (scoreCollection.gameScore + GetEarnedStarsGoldReward()) + ""; }

		if( textStuntsRewardValue != null )
		{ textStuntsRewardValue.text = scoreCollection.stuntCount + ""; }

		if( textStarExperienceRewardValues != null && textStarExperienceRewardValues.Length == 3 )
		{
			ObscuredInt firstXP = DataSheet.General.GetSingleXPRewardForStar( 1, currentLevelType );
			textStarExperienceRewardValues[ 0 ].text = firstXP + " XP";

			ObscuredInt secondXP = DataSheet.General.GetSingleXPRewardForStar( 2, currentLevelType );
			textStarExperienceRewardValues[ 1 ].text = secondXP + " XP";

			ObscuredInt thirdXP = DataSheet.General.GetSingleXPRewardForStar( 3, currentLevelType );
			textStarExperienceRewardValues[ 2 ].text = thirdXP + " XP";
		}

		if( textExperienceRewardValue != null )
		{ textExperienceRewardValue.text = string.Empty; }

		bool canShowUserCreatedLevelMenu = ( currentLevelType == GameMode.UserCreated );
		// Tutorial states from the first up to 5 count as active: they show the tutorial menu and
		// hide the normal one.
		bool tutorialIsActive = TutorialManager.TutorialState != TutorialState.NONE && TutorialManager.TutorialState <= 5;

		canRateLevel = ( canShowUserCreatedLevelMenu && !string.IsNullOrEmpty( PlayerData.LoginToken ) );

		if( buttonRetry != null )
		{ buttonRetry.gameObject.SetActive( canShowRetryButton ); }

		if( menuNormal != null )
		{ menuNormal.SetActive( !canShowUserCreatedLevelMenu && !tutorialIsActive ); }

		if( menuNormalRetryTicketIcon != null )
		{ menuNormalRetryTicketIcon.SetActive( currentLevelType != GameMode.UserCreated ); }

		if( menuTutorial != null )
		{ menuTutorial.SetActive( tutorialIsActive ); }

		if( menuUserCreated != null )
		{
			// menuRateUserCreated is switched only when menuUserCreated is assigned, so both
			// objects must be set in the Inspector together.
			menuUserCreated.SetActive( canShowUserCreatedLevelMenu && !canRateLevel );
			menuRateUserCreated.SetActive( canShowUserCreatedLevelMenu && canRateLevel );
		}

		// Rewinds all tweens before ResultsFlowRoutine plays them.
		resultsFlow.ResetFlow();

		if( objectChestContainer != null )
		{ objectChestContainer.SetActive( AwardedChestType != ChestType.Unknown ); }

		if( objectChestRewardText != null )
		{ objectChestRewardText.SetActive( DidAwardChest ); }

		if( objectChestFullText != null )
		{ objectChestFullText.SetActive( DidAwardChest == false ); }

		if( imageChest != null )
		{
			// Unknown, and any other type, leaves the current chest sprite as it is.
			switch( AwardedChestType )
			{
				case ChestType.Bronze:
					{
						imageChest.sprite = spriteChestBronze;
						break;
					}

				case ChestType.Silver:
					{
						imageChest.sprite = spriteChestSilver;
						break;
					}

				case ChestType.Gold:
					{
						imageChest.sprite = spriteChestGold;
						break;
					}


			}
		}
	}

	/// <summary>
	/// Fills each panel in playerObjects with name, distance, avatar, character and ride icons, and
	/// win count.
	/// </summary>
	private void SetMultiplayerPlayerPanels( MatchLobbyInfoObj currentMatch )
	{
		MatchPlayerObject playerObject = null;
		for( int i = 0; i < playerObjects.Count; i++ )
		{
			// The first pass takes the own player and later passes take the opponent. With two
			// panels, panel 0 is you and panel 1 is the other player.
			playerObject = playerObject != null ? currentMatch.GetOtherPlayer( null ) : currentMatch.GetOwnPlayer();
			ResultsPlayerObject configPlayerObject = playerObjects[i];

			// Icons are disabled first, so a missing player, data entry or sprite leaves them
			// hidden rather than showing a stale image.
			configPlayerObject.imageCharacter.enabled = false;
			configPlayerObject.imageRide.enabled = false;

			if( playerObject == null )
			{
				continue;
			}

			// While an existing match is being recorded the opponent's distance is "-" and their
			// icons are not updated. Otherwise the distance is rounded, so 152.6 shows "153m".
			string playerDistance = (playerObject.IsOtherPlayer() && MultiplayerController.MultiplayerState == MultiplayerStateType.RecordingExistingMatch) ? "-" : string.Format( "{0}m", Mathf.RoundToInt( playerObject.Distance ) );

			bool doUpdateIcons = !( playerObject.IsOtherPlayer() && MultiplayerController.MultiplayerState == MultiplayerStateType.RecordingExistingMatch );

			configPlayerObject.textPlayerName.text = playerObject.PlayerName;
			configPlayerObject.textDistance.text = playerDistance;

			// An avatar is built only for players with a Facebook id whose profile texture is
			// loaded; the sprite covers the whole texture.
			if( !string.IsNullOrEmpty( playerObject.FacebookId ) )
			{
				Texture2D playerAvatar = playerObject.ProfilePicture;
				if( playerAvatar != null )
				{
					Rect rect = new Rect( 0f, 0f, playerAvatar.width, playerAvatar.height );
					configPlayerObject.imagePlayerAvatar.sprite = Sprite.Create( playerObject.ProfilePicture, rect, Vector2.zero );
				}
			}


			if( doUpdateIcons )
			{
				DataCharacter character = DataSheet.Characters.GetCharacterById( playerObject.CharId );
				if( character != null )
				{
					string characterIconPath = character.GetSmallImagePath();
					Sprite iconCharacter = string.IsNullOrEmpty( characterIconPath ) ? null : Resources.Load<Sprite>( characterIconPath );

					if( iconCharacter != null )
					{
						configPlayerObject.imageCharacter.sprite = iconCharacter;
						configPlayerObject.imageCharacter.enabled = true;
					}
				}

				DataRide ride = DataSheet.Rides.GetRideById( playerObject.RideId );
				if( ride != null )
				{
					string rideIconPath = ride.GetSmallImagePath();
					Sprite iconRide = string.IsNullOrEmpty( rideIconPath ) ? null : Resources.Load<Sprite>( rideIconPath );

					if( iconRide != null )
					{
						configPlayerObject.imageRide.sprite = iconRide;
						configPlayerObject.imageRide.enabled = true;
					}
				}
			}

			// The player with more wins shows the win-styled label and the other the lose-styled
			// one; both display that player's own win count.
			if( currentMatch.HasMoreWins( playerObject ) )
			{
				configPlayerObject.textWinScore.gameObject.SetActive( true );
				configPlayerObject.textLoseScore.gameObject.SetActive( false );
				configPlayerObject.textWinScore.text = playerObject.Wins.ToString();
			}
			else
			{
				configPlayerObject.textLoseScore.gameObject.SetActive( true );
				configPlayerObject.textWinScore.gameObject.SetActive( false );
				configPlayerObject.textLoseScore.text = playerObject.Wins.ToString();

			}
		}
	}

	private void OnDisable()
	{
		// Clears the stars so the next CheckStarAward starts counting from zero.
		starsEarned = 0;
	}

	/// <summary>
	/// Plays the results stages in the order of ResultsTransitionFlow, waiting the matching
	/// realtime duration after each one. Mid-way it starts the XP and gold count-ups. It ends by
	/// running the level-up check, freezing time, and possibly showing an offer or a tutorial step.
	/// </summary>
	private IEnumerator ResultsFlowRoutine()
	{
		// Waits one frame, so OnEnable finishes before any tween or ad request starts.
		yield return null;

		SpilAds.RequestAvailable( enumAdType.RewardVideo, ( bool success ) => {
			if( isAdAvailable != success )
			{
				SetWatchAdButtonsActive( success );
			}

			isAdAvailable = success;

			if( buttonRetry != null )
			{
				buttonRetry.gameObject.SetActive( canShowRetryButton );
			}
		} );

		// The IAP panel appears only when the tutorial state is -1 and the player has bought
		// nothing. It is activated a frame before Play so its layout exists when the tween starts.
		if( TutorialManager.TutorialState == -1 && !PlayerData.purchasedAnyIAP && resultsFlow.InIAP != null )
		{
			resultsFlow.InIAP.gameObject.SetActive( true );
			yield return CoroutineUtil.WaitForEndOfFrame;
			resultsFlow.InIAP.Play();
		}

		if( resultsFlow.InFinishAndTime != null )
		{
			for( int i = 0; i < resultsFlow.InFinishAndTime.Count; i++ )
			{
				resultsFlow.InFinishAndTime[ i ].Play();
			}
		}

		// Realtime waits keep the flow running after endless mode sets Time.timeScale to 0 just
		// below.
		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationInFinishAndTime );

		if( SingleSceneSingleton<LevelManager>.Instance != null )
		{
			if( GameController.IsEndlessMode() == true )
			{
				Time.timeScale = 0f;
			}
		}

		if( resultsFlow.OutFinishAndTime != null )
		{
			for( int i = 0; i < resultsFlow.OutFinishAndTime.Count; i++ )
			{
				resultsFlow.OutFinishAndTime[ i ].Play();
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationOutFinishAndTime );

		if( resultsFlow.InBlackOverlay != null )
		{
			for( int i = 0; i < resultsFlow.InBlackOverlay.Count; i++ )
			{
				resultsFlow.InBlackOverlay[ i ].Play();
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationInBlackOverlay );

		if( SingletonMonoBehaviour<AudioController>.DoesInstanceExist() == true )
		{
			AudioController.StopMusic();
			AudioController.PlayMusic( "music_LevelComplete" );
		}

		if( resultsFlow.InEmptyStarsAndScore != null )
		{
			for( int i = 0; i < resultsFlow.InEmptyStarsAndScore.Count; i++ )
			{
				resultsFlow.InEmptyStarsAndScore[ i ].Play();
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationInEmptyStarsAndScore );

		// Needs exactly six entries, paired per star as (0,3), (1,4) and (2,5). Example: 2 stars
		// play entries 0, 3, 1 and 4.
		if( resultsFlow.InStarsEarned != null && resultsFlow.InStarsEarned.Count == 6 )
		{
			if( starsEarned > 0 )
			{
				resultsFlow.InStarsEarned[ 0 ].Play();
				resultsFlow.InStarsEarned[ 3 ].Play();
			}
			if( starsEarned > 1 )
			{
				resultsFlow.InStarsEarned[ 1 ].Play();
				resultsFlow.InStarsEarned[ 4 ].Play();
			}
			if( starsEarned > 2 )
			{
				resultsFlow.InStarsEarned[ 2 ].Play();
				resultsFlow.InStarsEarned[ 5 ].Play();
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationInStarsEarned );

		// The wait sits inside this block, so if the list does not hold exactly three entries this
		// stage adds no delay.
		if( resultsFlow.OutXPStarsEarned != null && resultsFlow.OutXPStarsEarned.Count == 3 )
		{
			if( starsEarned > 0 )
			{
				resultsFlow.OutXPStarsEarned[ 0 ].Play();
			}
			if( starsEarned > 1 )
			{
				resultsFlow.OutXPStarsEarned[ 1 ].Play();
			}
			if( starsEarned > 2 )
			{
				resultsFlow.OutXPStarsEarned[ 2 ].Play();
			}

			yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationOutXpStarsEarned );
		}

		if( resultsFlow.InProgressBar != null )
		{
			for( int i = 0; i < resultsFlow.InProgressBar.Count; i++ )
			{
				resultsFlow.InProgressBar[ i ].Play();
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationInProgressBar );

		// Same star-XP total that SetInitialVisualValues used to preset the bars.
		int xpAmountToAdd = (int)DataSheet.General.GetTotalXPRewardForStars( starsEarned, currentLevelType );
		int toExperience = PlayerData.Experience.previousExperience + xpAmountToAdd;

		// Set XP Related Bars //
		SetXPBarAnimation( progressBarFillerMain, PlayerData.Experience.previousExperience, toExperience, 0.5f );
		StartScoreAnimation( progressBarFillerMainXPText, 0.5f, PlayerData.Experience.previousExperience, toExperience, true );

		if( resultsFlow.ScaleTopContainer != null )
		{
			for( int i = 0; i < resultsFlow.ScaleTopContainer.Count; i++ )
			{
				resultsFlow.ScaleTopContainer[ i ].Play();
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationScaleTopContainer );

		if( resultsFlow.ScaleMiddleContainer != null )
		{
			for( int i = 0; i < resultsFlow.ScaleMiddleContainer.Count; i++ )
			{
				resultsFlow.ScaleMiddleContainer[ i ].Play();
			}
		}

		// Current balance; the label counts up from this value minus this run's gold. The
		// particles run only while the count is going.
		ObscuredInt finalGold = PlayerData.Currencies.currencyData.goldAmount;

		// Set Currency Values //
		StartScoreAnimation( textGoldAmount, 1f, finalGold - scoreCollection.gameScore - GetEarnedStarsGoldReward(), finalGold, false,
			//Start Method
			() =>
			{
				goldParticleEffect.Play();
			},
			//End Method
			() =>
			{
				goldParticleEffect.Stop();
			} );


		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationScaleMiddleContainer );

		// The segment bar goes from the star-XP total to the stored experience over a short 0.05
		// s.
		SetXPBarAnimation( progressBarFillerSegment, toExperience, (int)PlayerData.Experience.data.experience, 0.05f );

		yield return CoroutineUtil.WaitForSecondsRealtime( 0.2f );

		if( resultsFlow.ScaleBottomContainer != null )
		{
			for( int i = 0; i < resultsFlow.ScaleBottomContainer.Count; i++ )
			{
				resultsFlow.ScaleBottomContainer[ i ].Play();
			}

		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationScaleBottomContainer );

		// Second leg: the main bar catches up to the stored experience, crossing level borders
		// pass by pass.
		SetXPBarAnimation( progressBarFillerMain, toExperience, (int)PlayerData.Experience.data.experience, 0.5f );
		StartScoreAnimation( progressBarFillerMainXPText, 0.5f, toExperience, (int)PlayerData.Experience.data.experience, true );

		yield return CoroutineUtil.WaitForSecondsRealtime( 1f );

		// User-created levels open either the rating UI or, when rating is not allowed, the UCL
		// menu; every other mode shows the standard menu buttons.
		if( currentLevelType == GameMode.UserCreated )
		{
			if( canRateLevel == true )
			{
				if( uclRateInEffects != null )
				{
					for( int i = 0; i < uclRateInEffects.Count; i++ )
					{
						uclRateInEffects[ i ].Play();
					}
				}
			}
			else
			{
				// Skip that and go straight into the outro
				if( uclMenuInEffects != null )
				{
					for( int i = 0; i < uclMenuInEffects.Count; i++ )
					{
						uclMenuInEffects[ i ].Play();
					}
				}
			}
		}
		else
		{
			if( resultsFlow.InMenuButtons != null )
			{
				for( int i = 0; i < resultsFlow.InMenuButtons.Count; i++ )
				{
					resultsFlow.InMenuButtons[ i ].Play();
				}
			}
		}

		yield return CoroutineUtil.WaitForSecondsRealtime( resultsFlow.durationMenuButtons );

		// Runs the level-up check only after all bars have played. The flag then allows retry and
		// main-menu navigation.
		PlayerData.Experience.CheckLevelUpManually( true );

		didCheckLevelUp = true;

		Time.timeScale = 0f;

		if( TutorialManager.TutorialState == TutorialState.NONE )
		{
			// The offer check runs for levels the data sheet marks and for every endless run.
			bool shouldShowPackPopup = DataSheet.Settings.ShouldShowTimedPackPopupForLevelIndex( PlayerData.selectedLevelIndex ) || GameController.IsEndlessMode();

			if( shouldShowPackPopup == true )
			{
				// Waits frame by frame until the reward screen closes, so the offer never overlaps
				// it.
				while( SingleSceneSingleton<RewardManager>.Instance.RewardScreenIsShowing == true )
				{
					yield return null;
				}

				ShowLimitedOfferPopup();
			}
		}

		// Tutorial states up to 5 move on to step 6 on this screen.
		if( TutorialManager.TutorialState != TutorialState.NONE && TutorialManager.TutorialState <= 5 )
		{
			Singleton<TutorialManager>.Instance.ShowStep( "step_6", 6 );
		}
	}

	public void SetHighScoreAchieved( bool reachedNewHighscore )
	{
		textHighScore.gameObject.SetActive( reachedNewHighscore );
	}

	/// <summary>
	/// true shows the game-over title, false shows the finished title.
	/// </summary>
	public void SetResultsReasonText( bool death )
	{
		if( textGameOver != null )
		{ textGameOver.gameObject.SetActive( death ); }

		if( textFinished != null )
		{ textFinished.gameObject.SetActive( !death ); }
	}

	#region Popup IAP Related

	/// <summary>
	/// Picks at most one limited-offer pack: one that is not yet bought and whose cooldown check
	/// returns true. Offer 2 wins over offer 1. Nothing appears while either popup panel is
	/// unassigned or a tutorial is running.
	/// </summary>
	protected virtual void ShowLimitedOfferPopup()
	{
		if( iapPackPopupPanel == null || iapStoreitemPopupPanel == null )
		{ return; }

		if( TutorialManager.TutorialState != TutorialState.NONE )
		{
			return;
		}

		int limitedOfferPackId1 = DataSheet.IAPPacks.GetPackIdByLimitedOfferKey( "limited_offer_pack_1" );
		int limitedOfferPackId2 = DataSheet.IAPPacks.GetPackIdByLimitedOfferKey( "limited_offer_pack_2" );
		bool isOnCooldownOffer01 = !PlayerData.Packs.DidBuyPack( limitedOfferPackId1 ) && PlayerData.CooldownTimes.IsOnCooldown( "limited_offer_pack_1" );
		// The && binds tighter than ||, so offer 2 also needs an odd selectedLevelIndex, or an
		// endless run with an odd PromotypeToShowIndex. Example: level index 4 in Normal mode
		// rules out offer 2, so offer 1 is tried.
		bool isOnCooldownOffer02 = !PlayerData.Packs.DidBuyPack( limitedOfferPackId2 ) && PlayerData.CooldownTimes.IsOnCooldown( "limited_offer_pack_2" ) && (PlayerData.selectedLevelIndex % 2 != 0 || GameController.IsEndlessMode() && PlayerData.PromotypeToShowIndex % 2 != 0);

		// With multiple limited offers, we only want to show the one latest limited offer when it's finished
		if( isOnCooldownOffer02 )
		{
			iapPackPopupPanel.ShowPurchaseButton( limitedOfferPackId2 );
		}
		else if( isOnCooldownOffer01 )
		{
			iapPackPopupPanel.ShowPurchaseButton( limitedOfferPackId1 );
		}
	}

	/// <summary>
	/// Hides whichever of the two popups is showing; Back uses it to close them.
	/// </summary>
	private void HideLimitedOfferPopup()
	{
		if( iapPackPopupPanel == null || iapStoreitemPopupPanel == null )
		{ return; }

		if( iapPackPopupPanel.IsShowing == true )
		{
			iapPackPopupPanel.Hide();
		}

		if( iapStoreitemPopupPanel.IsShowing == true )
		{
			iapStoreitemPopupPanel.Hide();
		}
	}

	/// <summary>
	/// During a tutorial the double-coin button is left as it is. Otherwise it shows only when an
	/// ad is available and the reward has not yet been granted.
	/// </summary>
	private void SetWatchAdButtonsActive( bool isAvailable )
	{
		if( TutorialManager.TutorialState == TutorialState.NONE && doubleCoinButton != null )
		{
			bool show = isAvailable == true && userHasReceivedDoubleCoinsReward == false;
			doubleCoinButton.SetActive( show );
		}
	}

	/// <summary>
	/// Adds the gold of the first starsEarned star rewards, then applies the coin-doubler
	/// multiplier when a LevelManager exists. Example: 2 stars worth 10 and 20 gold give 30, and a
	/// multiplier of 2 makes 60.
	/// </summary>
	private int GetEarnedStarsGoldReward()
	{
		int goldReward = 0;
		for( int i = 0; i < starsEarned; i++ )
		{
			goldReward += (int)StarRewards[ i ].goldAmount;
		}

		if( SingleSceneSingleton<LevelManager>.Instance != null )
		{
			// The multiplier is cast to int before multiplying, so any fractional part is dropped.
			goldReward *= (int)SingleSceneSingleton<LevelManager>.Instance.scoreManager.CoinDoublerMultiplier;
		}

		return goldReward;
	}


	#endregion

	#region Visual Score Animation

	/// <summary>
	/// Fire-and-forget: the caller does not wait, so ResultsFlowRoutine's own waits pace the bar
	/// legs.
	/// </summary>
	private void SetXPBarAnimation( Image progressBarFiller, int fromExperience, int toExperience, float duration )
	{
		StartCoroutine( SetScoreRoutine( progressBarFiller, fromExperience, toExperience, duration ) );
	}

	/// <summary>
	/// Animates one bar from fromExperience to toExperience, making one pass per level touched and
	/// updating textLevelNumber on each pass.
	/// </summary>
	private IEnumerator SetScoreRoutine( Image imageLevelProgress, int fromExperience, int toExperience, float duration )
	{
		// Calculate from- and to- progress
		var startingProgress = DataSheet.UserLevels.GetNextLevelProgressByXP( fromExperience );
		var toProgress = DataSheet.UserLevels.GetNextLevelProgressByXP( toExperience );

		// Calculate from- and to- level (for when the user crosses one or more level borders
		int fromLevel = (int)DataSheet.UserLevels.GetUserLevelByXP( fromExperience ).level;
		int toLevel = (int)DataSheet.UserLevels.GetUserLevelByXP( toExperience ).level;
		// Example: going from level 5 to level 7 gives 3 passes. The first runs from the start
		// progress to 1, the second from 0 to 1, and the last from 0 to the target.
		int levelsToGo = 1 + (toLevel - fromLevel);
		int currentLevel = fromLevel;

		/*
		if levelsToGp == 1, toProgress is result of the function above
		else if levelsToGo > 1, toProgress should be from FIRST NOT PASSED LEVEL BORDER (aka: for each call of SetXPBarAnimation, toProgress should result in at most 1.0f)
		example:
		from: 2974 to: 3700 (with the normal getUserLevelbyxp items) theyare lvl 5 and 6, 2974 => 0.31 and 3700 => 0.05
		for the first call of SetXPBarAnimation levelsToGo must be == 2, thus toProgress should be 1 instead of 0.05.
		On the second call it is levelsToGo == 1, and then toProgress to 0.05.
		*/
		if( imageLevelProgress == progressBarFillerSegment && levelsToGo > 1 )//<-- it is the 'first bar'
		{
			toProgress = 0.999f;//<-- treat is as if it ends with 999 (almost all the way)
		}

		float fullAnimationDuration = duration;
		// The duration is split evenly between passes. The 0.5 s pause after each pass comes on
		// top, so crossing levels makes the whole animation longer.
		float perLevelAnimationDuration = fullAnimationDuration / levelsToGo;
		float curToProgress = (levelsToGo == 1) ? ( toProgress ) : ( 1f );
		float curFromProgress = startingProgress;

		while( levelsToGo > 0 )
		{
			textLevelNumber.text = currentLevel.ToString();

			imageLevelProgress.fillAmount = FillAmountUtil.OffsetFillAmount( curFromProgress, 0.868f );

			yield return StartCoroutine( FlowToNextLevel( imageLevelProgress, perLevelAnimationDuration, curFromProgress, curToProgress ) );

			levelsToGo--;

			if( imageLevelProgress == progressBarFillerMain && levelsToGo > 0 )//<-- it is the 'main bar' and not done yet, set the first bar to 100%
			{
				// When one pass is left, the segment shows the final target; otherwise it shows
				// full.
				float localToProgress = (levelsToGo == 1) ? ( toProgress ) : ( 1f );
				progressBarFillerSegment.fillAmount = FillAmountUtil.OffsetFillAmount( localToProgress, 0.868f );
			}

			yield return CoroutineUtil.WaitForSecondsRealtime( 0.5f );

			currentLevel++;
			// Every pass after the first starts from an empty bar at the next level.
			curFromProgress = 0f;
			curToProgress = ( levelsToGo == 1 ) ? ( toProgress ) : ( 1f );
		}
	}

	/// <summary>
	/// Fills the bar along levelUpCurve using unscaled time, so it keeps moving while
	/// Time.timeScale is 0.
	/// </summary>
	private IEnumerator FlowToNextLevel( Image imageLevelProgress, float duration, float startingProgress, float toProgress )
	{
		float curTime = 0f;

		while( curTime < duration )
		{
			curTime += Time.unscaledDeltaTime;

			// On the last frame elapsed time can pass the duration, so the curve may be sampled
			// slightly beyond 1.
			float animProgress = curTime / duration;

			float eval = levelUpCurve.Evaluate( animProgress );

			float diff = toProgress - startingProgress;

			float newProgress = startingProgress + ( diff * eval );

			imageLevelProgress.fillAmount = FillAmountUtil.OffsetFillAmount( newProgress, 0.868f );

			// An overshooting curve ends the pass early; the target is then written exactly below.
			// A duration of 0 skips the loop and writes only the target.
			if( newProgress > toProgress )
			{
				break;
			}

			yield return null;
		}

		// enforce target //
		imageLevelProgress.fillAmount = FillAmountUtil.OffsetFillAmount( toProgress, 0.868f );
	}

	/// <summary>
	/// Fire-and-forget counter on a Text label; the optional callbacks run when counting starts and
	/// after the final value is written.
	/// </summary>
	private void StartScoreAnimation( Text text, float animDuration, long startingScore, long targetScore, bool addXPText = false, Action startMethod = null, Action endMethod = null )
	{
		StartCoroutine( SetScoreRoutine( text, animDuration, startingScore, targetScore, addXPText, startMethod, endMethod ) );
	}

	/// <summary>
	/// Counts from startingScore to endScore over animDuration seconds of unscaled time, adding a
	/// share of the range each frame in proportion to that frame's delta time.
	/// </summary>
	private IEnumerator SetScoreRoutine( Text textField, float animDuration, long startingScore, long endScore, bool addXPText = false, Action startMethod = null, Action endMethod = null )
	{
		float currentVal = startingScore;
		float scoreToAdd = endScore - startingScore;

		if( startMethod != null )
		{ startMethod(); }

		float startTime = Time.unscaledTime;
		while( startTime + animDuration > Time.unscaledTime )
		{
			// Example: 100 to 160 over 0.5 s at 60 fps adds about 2 per frame.
			float part = Time.unscaledDeltaTime / animDuration;
			currentVal += part * scoreToAdd;

			// The cap applies only when counting upward.
			if( currentVal > endScore )
			{ currentVal = endScore; }

			if( addXPText )
			{
				textField.text = Mathf.RoundToInt( currentVal ) + " XP";
			}
			else
			{
				textField.text = Mathf.RoundToInt( currentVal ) + "";
			}

			yield return null;
		}

		// Forces the exact end value, because frame timing can stop the loop short of it.
		currentVal = endScore;

		if( addXPText )
		{
			textField.text = Mathf.RoundToInt( currentVal ) + " XP";
		}
		else
		{
			textField.text = Mathf.RoundToInt( currentVal ) + "";
		}

		if( endMethod != null )
		{ endMethod(); }
	}

	/// <summary>
	/// Compares stored values for score/rewards and checks if they reached stars.
	/// </summary>
	private bool CheckStarAwarded( float value, ObscuredLong requirement )
	{
		// Normal and UserCreated treat lower as better (time, fails). Example: a 40 s time against
		// a 45 s requirement earns the star. Other modes treat higher as better, so 520 m against
		// 300 m earns it.
		if( currentLevelType == GameMode.Normal || currentLevelType == GameMode.UserCreated )
		{
			return value <= requirement;
		}
		else
		{
			// just compare their value with the stored value //
			return value >= requirement;
		}
	}

	private void CheckStarAward()
	{
		// The measured value depends on the mode: game time for Normal, furthest distance for
		// endless modes, and retries for user-created levels.
		ObscuredFloat scoreReached = 0f;

		if( currentLevelType == GameMode.Normal )
		{
			scoreReached = SingleSceneSingleton<LevelManager>.Instance.GameTime;
		}
		else if( GameController.IsEndlessMode() == true )
		{
			scoreReached = SingleSceneSingleton<LevelManager>.Instance.FurthestDistance;
		}
		else if( currentLevelType == GameMode.UserCreated )
		{
			scoreReached = scoreCollection.retriesDone;
		}

		long[] starRequirementValues = null;

		if( currentLevelType == GameMode.Normal )
		{
			starRequirementValues = DataSheet.Levels.GetStarScoreRequirements( PlayerData.selectedLevelIndex );
		}
		if( GameController.IsEndlessMode() == true )
		{
			starRequirementValues = DataSheet.Settings.GetEndlessStarRequirements();
		}

		if( currentLevelType == GameMode.UserCreated )
		{
			starRequirementValues = DataSheet.Settings.GetUCLStarRequirements();
		}

		// Each met requirement overwrites the count, so the highest star met wins. Example:
		// requirements of 60, 45 and 30 s with a 40 s time give 1, then 2, and the 30 s check
		// fails, leaving 2.
		if( starsEarned != 1 )
		{
			if( CheckStarAwarded( scoreReached, starRequirementValues[ 0 ] ) == true )
			{
				starsEarned = 1;
			}
		}
		if( starsEarned != 2 )
		{
			if( CheckStarAwarded( scoreReached, starRequirementValues[ 1 ] ) == true )
			{
				starsEarned = 2;
			}
		}
		if( starsEarned != 3 )
		{
			if( CheckStarAwarded( scoreReached, starRequirementValues[ 2 ] ) == true )
			{
				starsEarned = 3;
			}
		}
	}

	#endregion

	#region Button Functions

	/// <summary>
	/// Ignored without an ad. Otherwise it starts the reward video and hides the button at once, so
	/// it cannot be pressed twice.
	/// </summary>
	public void OnDoubleCoinButtonClick()
	{
		if( isAdAvailable == false )
		{
			return;
		}

		SpilAds.Show( enumAdType.RewardVideo, OnVideoWatchedForDoubleCoins );
		FabricEvents.LogShowVideoAdEvent( "Coin Doubler ( Results screen )" );

		SetWatchAdButtonsActive( false );
	}

	/// <summary>
	/// The ad is treated as used whatever the outcome. On success the run's gold is granted again.
	/// </summary>
	private void OnVideoWatchedForDoubleCoins( bool success )
	{
		isAdAvailable = false;
		SetWatchAdButtonsActive( false );

		if( success == true )
		{
			RewardManager reward = SingleSceneSingleton<RewardManager>.Instance;
			// Example: a game score of 120 and 60 star gold grant 180 more gold.
			DataReward totalReward = new DataReward() { goldAmount = (int)(long)scoreCollection.gameScore + GetEarnedStarsGoldReward() };
			RewardSource source = RewardSource.coinDoubler;
			reward.Reward( source, totalReward, "Game Results" );

			userHasReceivedDoubleCoinsReward = true;
		}
		else
		{
			// When the video fails, availability is queried again, so the button may come back.
			SpilAds.RequestAvailable( enumAdType.RewardVideo, ( bool success2 ) => {
				if( isAdAvailable != success2 )
				{
					SetWatchAdButtonsActive( success2 );
				}

				isAdAvailable = success2;

				if( buttonRetry != null )
				{
					buttonRetry.gameObject.SetActive( canShowRetryButton );
				}
			} );
		}
	}

	/// <summary>
	/// After a completed ad the checkpoint is cleared, the game is reset and the stack pops back to
	/// gameplay. A failed video only re-queries availability.
	/// </summary>
	private void OnVideoWatchedForRetry( bool hasWatched )
	{
		if( hasWatched == true )
		{
			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint( null, new Vector3(), new Quaternion() );
			SingleSceneSingleton<LevelManager>.Instance.ResetGame( true, true, true );
			NavigationController.PopToRootViewController( true );
		}
		else
		{
			SpilAds.RequestAvailable( enumAdType.RewardVideo, ( bool success ) => {
				if( isAdAvailable != success )
				{
					SetWatchAdButtonsActive( success );
				}

				isAdAvailable = success;

				if( buttonRetry != null )
				{
					buttonRetry.gameObject.SetActive( canShowRetryButton );
				}
			} );
		}
	}



	/// <summary>
	/// Authenticates again only when the user is signed out but authentication was tried before.
	/// The leaderboard opens whether or not authentication succeeds.
	/// </summary>
	public void OnSocialRankingsButtonClick()
	{
		if( Social.localUser.authenticated == false && SocialAuth.Instance.DidAttemptAuthenticationBefore == true )
		{
			SocialAuth.Instance.Authenticate( true, ( bool authSuccess ) => {
				Social.ShowLeaderboardUI();
			} );
		}
		else
		{
			Social.ShowLeaderboardUI();
		}
	}

	/// <summary>
	/// In Multiplayer the rankings screen opens only after an authentication attempt, whatever its
	/// result; other modes open it directly.
	/// </summary>
	public void OnRankingsButtonClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		if( currentLevelType == GameMode.Multiplayer )
		{
			if( Social.localUser.authenticated == false )
			{
				SocialAuth.Instance.Authenticate( true, ( bool authSuccess ) => {
					NavigationController.PushNavigationController( rankingsDisplayNavigationController, false, true );
				} );
			}
			else
			{
				NavigationController.PushNavigationController( rankingsDisplayNavigationController, false, true );
			}
		}
		else
		{
			NavigationController.PushNavigationController( rankingsDisplayNavigationController, false, true );
		}
	}

	public void OnWatchReplayButtonClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		Debug.LogError( "Watch replay isn't implemented!" );
	}

	/// <summary>
	/// User-created levels restart for free and Multiplayer restarts through an ad. Every other
	/// mode costs one ticket.
	/// </summary>
	public void OnRetryButtonClick()
	{
		if( didCheckLevelUp == false )
		{
			return;
		}

		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		if( currentLevelType == GameMode.UserCreated )
		{
			didRateLevel = false;
			SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint( null, new Vector3(), new Quaternion() );
			SingleSceneSingleton<LevelManager>.Instance.ResetGame( true, true, false );
			NavigationController.PopToRootViewController( true );
		}
		else if( currentLevelType == GameMode.Multiplayer )
		{
			// Ad video for multiplayer retries
			SpilAds.Show( enumAdType.RewardVideo, OnVideoWatchedForRetry );
			FabricEvents.LogShowVideoAdEvent( "Multiplayer Retry Button" );
		}
		else
		{
			int ticketsNeeded = 1;
			bool hasEnoughTickets = PlayerData.Currencies.HasEnoughTicketsForValue( ticketsNeeded );
			// AddTickets runs only when the balance is enough, and its result is also required, so
			// a refused deduction means no restart.
			bool paidForRetry = hasEnoughTickets && PlayerData.Currencies.AddTickets( -ticketsNeeded, "Retry Game", "Game Results", true, true );

			if( paidForRetry )
			{
				SpilWalletUtil.SendWalletEvent( "Retry Game" );

				SingleSceneSingleton<LevelManager>.Instance.SetCheckPoint( null, new Vector3(), new Quaternion() );
				SingleSceneSingleton<LevelManager>.Instance.ResetGame( true, true, false );
				NavigationController.PopToRootViewController( true );
			}
			else
			{
				// Not enough tickets hands off to TicketUtil, which can offer a video for tickets
				// or a trip to the store.
				TicketUtil.HandleNotEnoughTickets( isAdAvailable, OnVideoWatchedForTickets, OnPopupToStore, null );
			}
		}
	}

	/// <summary>
	/// A completed video grants one ticket and calls OnRetryButtonClick again. That call keeps all
	/// its guards and spends the ticket just added.
	/// </summary>
	private void OnVideoWatchedForTickets( bool success )
	{
		if( success )
		{
			// user watched the video to completion, give them the reward!
			int ticketRetriesReward = 1;
			PlayerData.Currencies.AddTickets( ticketRetriesReward, SpilWalletUtil.Reason_RewardAds, "Game Results", true, true );
			SpilWalletUtil.SendWalletEvent( SpilWalletUtil.Reason_RewardAds );

			// Effectively, re-call the on retry button click since we have enough tickets to pay for the retry
			OnRetryButtonClick();
		}
		else
		{
			isAdAvailable = false;
			SetWatchAdButtonsActive( false );

			SpilAds.RequestAvailable( enumAdType.RewardVideo, ( bool success2 ) => {
				if( isAdAvailable != success2 )
				{
					SetWatchAdButtonsActive( success2 );
				}

				isAdAvailable = success2;

				if( buttonRetry != null )
				{
					buttonRetry.gameObject.SetActive( canShowRetryButton );
				}
			} );
		}
	}

	/// <summary>
	/// Opens the main menu scene with a token that points it at the store.
	/// </summary>
	private void OnPopupToStore()
	{
		PlayerData.navigateToToken = NavigateToType.Store;
		GameController.LoadMainMenuScene( false, true, false );
	}

	[Exposed( "Button Menu" )]
	public void OnMenuButtonClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		// Clears the rating guard before leaving the screen.
		didRateLevel = false;
		NavigateToMainMenu();
	}

	[Exposed( "Button Next" )]
	public virtual void OnNextButtonClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		didRateLevel = false;

		// Level index 1 never goes to the chest screen. In Multiplayer, match data is uploaded and
		// the chest screen is also skipped while the state is PlayingMatch.
		bool hasRewardedChest = chestResultsViewController != null && PlayerData.selectedLevelIndex != 1;
		
		if( currentLevelType == GameMode.Multiplayer )
		{
			MultiplayerController.UploadData();

			// don't show chest popup screen if we're just in 'recording' mode (so MultiplayerGameplayController knows we're recording a new match)
			hasRewardedChest = hasRewardedChest && MultiplayerController.MultiplayerState != MultiplayerStateType.PlayingMatch;
		}

		if( hasRewardedChest )
		{
			NavigationController.PushViewController( chestResultsViewController, true );
			return;
		}

		NavigateToMainMenu();
	}

	public void Shake()
	{ }

	/// <summary>
	/// Sets the navigation tokens the main menu reads for its destination, then loads that scene.
	/// Multiplayer in the PlayingMatch state instead starts recording the match and returns. Does
	/// nothing until the level-up check has run.
	/// </summary>
	private void NavigateToMainMenu()
	{
		if( didCheckLevelUp == false )
		{
			return;
		}

		// Tutorial states up to 6 end the results step, set the state to 6 and send the player to
		// the world map.
		if( TutorialManager.TutorialState != TutorialState.NONE && TutorialManager.TutorialState <= 6 )
		{
			Singleton<TutorialManager>.Instance.HideStep( "step_6" );
			TutorialManager.TutorialState = 6;

			PlayerData.navigateToToken = NavigateToType.Worldmap;
			PlayerData.navigateToTokenTwo = NavigateToType.None;
		}
		else if( GameController.GameMode == GameMode.Normal )
		{
			PlayerData.navigateToToken = NavigateToType.Worldmap;
		}
		else if( GameController.GameMode == GameMode.UserCreated )
		{
			// User-created levels return to wherever the level was opened from.
			PlayerData.navigateToToken = PlayerData.userCreatedSource;
		}
		else if( GameController.GameMode == GameMode.Multiplayer )
		{
			// Return to lobby & prepare to start recording a match, but don't start it immediately
			PlayerData.navigateToToken = NavigateToType.Multiplayer_Lobby;
			if( Assets.Scripts.MultiplayerController.Instance.MultiplayerState == MultiplayerStateType.PlayingMatch )
			{
				Assets.Scripts.MultiplayerController.Instance.PrepareToRecordExistingMatch();
				GameController.StartCampaignGameFromGame( null, false );
				return;
			}
		}
		else if( GameController.GameMode == GameMode.DailyChallenge )
		{
			PlayerData.navigateToToken = NavigateToType.DailyChallenge;
		}
		else
		{
			PlayerData.navigateToToken = NavigateToType.None;
			PlayerData.navigateToTokenTwo = NavigateToType.None;
		}

		GameController.LoadMainMenuScene( false, true, true );
	}

	/// <summary>
	/// Back closes any open offer popup first. Otherwise it takes the Next path when a chest screen
	/// is assigned, and the Menu path when not.
	/// </summary>
	public override void Back()
	{
		if( iapPackPopupPanel != null && iapStoreitemPopupPanel != null )
		{
			if( iapPackPopupPanel.IsShowing == true || iapStoreitemPopupPanel.IsShowing == true )
			{
				HideLimitedOfferPopup();
				return;
			}
		}
		
		if( chestResultsViewController != null )
		{
			OnNextButtonClick();
		}
		else
		{
			OnMenuButtonClick();
		}
	}

	#region UCL Rating Stuff

	/// <summary>
	/// Opens the rating popup, wired to the up and down handlers, only when no other popup is
	/// showing.
	/// </summary>
	public void OnRateLevelClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		if( PopupUtil.IsShowingAnyPopup == false )
		{
			PopupUtil.Show( "PopupRateLevel", true, OnRateUpButtonClick, OnRateDownButtonClick );
		}
	}

	public void OnRateUpButtonClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		GameController.RateCurrentLevel( true );
		StartCoroutine( OnUserRated() );
	}

	public void OnRateDownButtonClick()
	{
		if( NavigationController.IsInTransition == true || NavigationController.TopViewController != this )
		{
			return;
		}

		GameController.RateCurrentLevel( false );
		StartCoroutine( OnUserRated() );
	}

	/// <summary>
	/// The rating guard makes this transition run once per visit. The UCL menu is activated a frame
	/// before its tweens play. The rating menu is deactivated after 0.5 s of realtime, once its
	/// out-tweens have had time to play.
	/// </summary>
	private IEnumerator OnUserRated()
	{
		if( didRateLevel == false && uclRateOutEffects != null && uclMenuInEffects != null )
		{
			didRateLevel = true;

			menuUserCreated.SetActive( true );

			yield return null;

			for( int i = 0; i < uclRateOutEffects.Count; i++ )
			{
				uclRateOutEffects[ i ].Play();
			}

			for( int i = 0; i < uclMenuInEffects.Count; i++ )
			{
				uclMenuInEffects[ i ].Play();
			}

			yield return CoroutineUtil.WaitForSecondsRealtime( 0.5f );

			menuRateUserCreated.SetActive( false );
		}
	}

	#endregion


	/// <summary>
	/// Looks up the reward rows for stars 1 to 3 by formatting the star number into the mode's id
	/// pattern. The result is cached on first access, so it follows the game mode at that moment.
	/// </summary>
	private DataReward[] StarRewards
	{
		get
		{
			// Get reward data based on the game type
			if( starRewards == null )
			{
				string levelTypeStringFormat = DataSheet.General.GetLevelTypeStringFormat( GameController.GameMode );

				// Calculate and store all star rewards //
				DataReward xpFirstStar = DataSheet.General.GetById( string.Format( levelTypeStringFormat, "1" ) ).rewardData;
				DataReward xpSecondStar = DataSheet.General.GetById( string.Format( levelTypeStringFormat, "2" ) ).rewardData;
				DataReward xpThirdStar = DataSheet.General.GetById( string.Format( levelTypeStringFormat, "3" ) ).rewardData;

				starRewards = new DataReward[] { xpFirstStar, xpSecondStar, xpThirdStar };
			}

			return starRewards;
		}

	}

	#endregion
}
