/*
 * Top bar showing gold, diamonds, tickets, level progress and a back button. On enable it
 * subscribes to the experience and currency events, waits until the data sheet and player data
 * exist, and asks both models to raise their events once so the labels fill. It then waits for the
 * static CanPlayTransition flag, plays its transition in and clears the flag. The level and
 * currency handlers share playerTickets and maxTickets, so whichever event fires rebuilds the
 * tickets/max label. The store and back buttons act only outside the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsViewController : TSViewController
{
	[Serializable]
	public class DailyChallengeLevelImage
	{
		public DailyChallengeLeague League;

		public GameObject parentObject;
	}

	/// <summary>
	/// Set by other screens; the back button invokes it only when it is not null.
	/// </summary>
	public static Action CurrentBackAction;

	/// <summary>
	/// Static handshake: another view sets it to true so the next OnEnable plays the transition in,
	/// and that coroutine resets it to false.
	/// </summary>
	public static bool CanPlayTransition;

	[SerializeField]
	private TSNavigationController navController;

	[SerializeField]
	private StoreViewController storeViewController;

	[SerializeField]
	private Text textGoldAmount;

	[SerializeField]
	private Text textDiamondAmount;

	[SerializeField]
	private Text textTicketAmount;

	[SerializeField]
	private Text textTicketRefillTimeLeft;

	[SerializeField]
	private Text textLevelNumber;

	[SerializeField]
	private Image progressBarFiller;

	[SerializeField]
	private TSEffectsGroup ticketRefreshInEffect;

	[SerializeField]
	private TSEffectsGroup ticketRefreshOutEffect;

	[SerializeField]
	private List<TSEffectsGroup> buttonBackInEffects;

	[SerializeField]
	private List<TSEffectsGroup> buttonBackOutEffects;

	[SerializeField]
	private CanvasGroup buttonBack;

	[SerializeField]
	private LimitedTimeOfferView timedPackView;

	private int playerTickets;

	private int maxTickets;

	/// <summary>
	/// Seconds until the next ticket timer refresh, so the refill text updates about every 0.2
	/// seconds.
	/// </summary>
	private float updateTicketRefreshCooldown;

	/// <summary>
	/// Remembers which ticket refresh effect played last, so each effect plays once per change
	/// rather than every refresh.
	/// </summary>
	private bool isShowingTicketRefesher;

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	private void OnEnable()
	{
		StartCoroutine(OnEnableCoroutine());
	}

	private IEnumerator OnEnableCoroutine()
	{
		// Subscribes before waiting so events raised while data loads are not missed; OnDisable
		// removes both handlers, keeping subscriptions paired per enable.
		PlayerExperienceModel.onUserLevelDataUpdated += UpdateUserLevelValues;
		PlayerCurrencyModel.onUserCurrencyDataUpdated += UpdateUserCurrencyDataValues;
		while (DataSheet == null || PlayerData == null)
		{
			yield return null;
		}
		PlayerData.Experience.RaiseUpdateUserLevelEventManually();
		PlayerData.Currencies.RaiseUpdateCurrencyEventManually();
		while (!CanPlayTransition)
		{
			yield return null;
		}
		StartTransitionIn(true);
		CanPlayTransition = false;
	}

	private void Update()
	{
		if (DataSheet == null || PlayerData == null)
		{
			return;
		}
		if (updateTicketRefreshCooldown > 0f)
		{
			updateTicketRefreshCooldown -= Time.unscaledDeltaTime;
			return;
		}
		textTicketRefillTimeLeft.text = Singleton<TicketRefresher>.Instance.GetRefreshTimeLeft();
		updateTicketRefreshCooldown = 0.2f;
		if (!(PlayerData == null))
		{
			// When tickets are below the player's maximum, the refill effect plays in; once they
			// reach the maximum, it plays out.
			int playerMaxTickets = GameController.PlayerData.Experience.PlayerMaxTickets;
			if (PlayerData.Currencies.HasEnoughTicketsForValue(playerMaxTickets))
			{
				if (isShowingTicketRefesher)
				{
					ticketRefreshOutEffect.Play();
					isShowingTicketRefesher = false;
				}
			}
			else if (!isShowingTicketRefesher)
			{
				ticketRefreshInEffect.Play();
				isShowingTicketRefesher = true;
			}
		}
	}

	private void UpdateUserLevelValues(int maxTickets, int playerLevel, float nextLevelProgress)
	{
		this.maxTickets = maxTickets;
		textLevelNumber.text = playerLevel.ToString();
		// Offsets the bar so 0 progress fills 0.132 and 1 fills 1; for example, 0.5 progress fills
		// 0.566.
		progressBarFiller.fillAmount = FillAmountUtil.OffsetFillAmount(nextLevelProgress, 0.868f);
		// Uses the last ticket count from the currency event, which is still 0 until that event
		// has fired.
		textTicketAmount.text = string.Format("{0}/{1}", playerTickets, maxTickets);
	}

	private void UpdateUserCurrencyDataValues(int playerGold, int playerDiamonds, int playerTickets)
	{
		this.playerTickets = playerTickets;
		textGoldAmount.text = playerGold.ToString();
		textDiamondAmount.text = playerDiamonds.ToString();
		textTicketAmount.text = string.Format("{0}/{1}", playerTickets, maxTickets);
	}

	private void OnDisable()
	{
		PlayerExperienceModel.onUserLevelDataUpdated -= UpdateUserLevelValues;
		PlayerCurrencyModel.onUserCurrencyDataUpdated -= UpdateUserCurrencyDataValues;
	}

	/// <summary>
	/// Ignored while navigation is in transition. If the store is not on top, it is told which
	/// section to open and then pushed; if it is already on top, it navigates directly. The add
	/// buttons pass 0 for diamonds, 1 for gold and 2 for tickets.
	/// </summary>
	private void GoToStore(int navigateToType)
	{
		if (!navController.IsInTransition)
		{
			if (timedPackView != null)
			{
				timedPackView.Hide();
			}
			if (navController.LocalTopViewController != storeViewController)
			{
				storeViewController.SetAutoNavigateTo(navigateToType);
				navController.PushViewController(storeViewController);
			}
			else
			{
				storeViewController.NavigateTo(navigateToType);
			}
		}
	}

	public void OnGoldAddButtonClick()
	{
		if (TutorialManager.TutorialState == TutorialState.NONE)
		{
			GoToStore(1);
		}
	}

	public void OnDiamondAddButtonClick()
	{
		if (TutorialManager.TutorialState == TutorialState.NONE)
		{
			GoToStore(0);
		}
	}

	public void OnTicketAddButtonClick()
	{
		if (TutorialManager.TutorialState == TutorialState.NONE)
		{
			GoToStore(2);
		}
	}

	public void OnButtonBackClick()
	{
		if (TutorialManager.TutorialState == TutorialState.NONE && CurrentBackAction != null)
		{
			CurrentBackAction();
		}
	}

	/// <summary>
	/// Raycasts are turned off first so the button cannot be clicked while it fades out.
	/// </summary>
	public void HideBackButton()
	{
		buttonBack.blocksRaycasts = false;
		for (int i = 0; i < buttonBackOutEffects.Count; i++)
		{
			if (buttonBackOutEffects[i] != null)
			{
				buttonBackOutEffects[i].Play(false);
			}
		}
	}

	public void ShowBackButton()
	{
		buttonBack.blocksRaycasts = true;
		for (int i = 0; i < buttonBackInEffects.Count; i++)
		{
			if (buttonBackInEffects[i] != null)
			{
				buttonBackInEffects[i].Play();
			}
		}
	}

	/// <summary>
	/// Reports blocksRaycasts, so it reflects the last Show or Hide call and not whether the
	/// effects have finished.
	/// </summary>
	public bool IsShowingBackButton()
	{
		return buttonBack.blocksRaycasts;
	}
}
