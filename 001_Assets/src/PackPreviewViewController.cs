/*
 * Shows a purchase preview for one in-app pack. Show stores the pack and the callbacks, fills the
 * contents and pricing, and hides the disableOnShow objects. It then starts coroutines that play
 * the show effects a frame later and afterwards hide the player stats and level selection views.
 * While the pack's limited-offer cooldown is running, pricing and purchase both switch to the
 * offer product, and Update refreshes the countdown text every 0.2 seconds of unscaled time.
 * OnPurchasePack guards against overlapping purchases through the shared UnityIAP.IsPurchasing
 * flag, and Hide reverses Show before the panel deactivates itself after one second.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PackPreviewViewController : MonoBehaviour
{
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

	/// <summary>
	/// True from Show until Hide; it turns false at the start of Hide, while the hide effects are
	/// still playing.
	/// </summary>
	public bool IsShowing { get; private set; }

	[Header("Text objects")]
	[SerializeField]
	private Text textAlsoRemovesAds;

	[SerializeField]
	private Text textPackName;

	[Space]
	[SerializeField]
	private Text textCharacters;

	[SerializeField]
	private Text textCharactersPlus;

	[SerializeField]
	private Text textCharactersValue;

	[Space]
	[SerializeField]
	private Text textRides;

	[SerializeField]
	private Text textRidesPlus;

	[SerializeField]
	private Text textRidesValue;

	[Space]
	[SerializeField]
	private Text textDiamondsValue;

	[SerializeField]
	private Image imageDiamond;

	[SerializeField]
	private Text limitedOfferTimeText;

	[Header("Buttons")]
	[SerializeField]
	private IAPPackView.PurchaseButton buttonPurchaseNormal;

	[SerializeField]
	private IAPPackView.PurchaseButton buttonPurchaseSale;

	[Header("External Elements")]
	[SerializeField]
	private PlayerStatsViewController playerStatsViewController;

	[SerializeField]
	private LevelSelectionViewController levelSelectionViewController;

	[SerializeField]
	private TSEffectsGroup StatsPanelShowEffect;

	[SerializeField]
	private TSEffectsGroup StatsPanelHideEffect;

	[Header("Misc")]
	[SerializeField]
	private GameObject objectPurchasingOverlay;

	[SerializeField]
	private GameObject statsPanelObject;

	/// <summary>
	/// Pack from the last Show call; the coroutines, Update and the purchase handler all read it,
	/// and it stays null until the first Show.
	/// </summary>
	private DataIAPPack pack;

	/// <summary>
	/// Callbacks supplied by Show; either may be null, and each is checked before it is invoked.
	/// </summary>
	private Action onNoThanksClicked;

	private Action onPurchasedPack;

	/// <summary>
	/// Records whether level selection was active when the show effects hid it, so PlayHideEffects
	/// can restore that exact state.
	/// </summary>
	private bool levelSelectionWasActive;

	/// <summary>
	/// Set in Show when the pack has a limited-offer key and cleared once the countdown drops below
	/// one second; it gates the timer refresh in Update.
	/// </summary>
	private bool shouldShowLimitedOffer;

	[Header("Effects")]
	[SerializeField]
	private List<TSEffectsGroup> effectsOnShow = new List<TSEffectsGroup>();

	[SerializeField]
	private List<TSEffectsGroup> effectsOnHide = new List<TSEffectsGroup>();

	[SerializeField]
	private List<TSEffectsGroup> saleEffectsOnShow = new List<TSEffectsGroup>();

	[SerializeField]
	private List<TSEffectsGroup> saleEffectsOnHide = new List<TSEffectsGroup>();

	/// <summary>
	/// Objects that Show deactivates and Hide reactivates; null entries are skipped both ways.
	/// </summary>
	[SerializeField]
	private List<GameObject> disableOnShow = new List<GameObject>();

	/// <summary>
	/// Seconds left until the next countdown refresh, decreased with unscaled time so a zero
	/// timeScale does not freeze it.
	/// </summary>
	private float updateTicketRefreshCooldown;

	/// <summary>
	/// The counts only decide which content rows appear; the pack supplies the title, product ids
	/// and offer key. The object is activated first because StartCoroutine at the end needs an
	/// active object.
	/// </summary>
	public void Show(DataIAPPack pack, int numberOfCharacters, int numberOfRides, int numberOfDiamonds, Action onPurchasedPack, Action onNoThanksClicked)
	{
		this.pack = pack;
		this.onNoThanksClicked = onNoThanksClicked;
		this.onPurchasedPack = onPurchasedPack;
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		// Only these two product ids show the stats panel; every other pack turns it off.
		bool showsStatsPanel = pack.iap == (ObscuredString)"com.uphillrush.armypack" || pack.iap == (ObscuredString)"com.uphillrush.lifeguardpack";
		IsShowing = true;
		// UpdateValues reads pack.titleKey, so the pack field must be assigned before this call.
		UpdateValues(numberOfCharacters, numberOfRides, numberOfDiamonds);
		UpdatePricing(pack);
		shouldShowLimitedOffer = !string.IsNullOrEmpty(pack.limitedOfferKey);
		for (int i = 0; i < disableOnShow.Count; i++)
		{
			if (!(disableOnShow[i] == null))
			{
				disableOnShow[i].SetActive(false);
			}
		}
		if (showsStatsPanel)
		{
			StartCoroutine(ShowStatsPanelEffect());
		}
		else
		{
			statsPanelObject.SetActive(false);
		}
		StartCoroutine(PlayShowEffects());
	}

	/// <summary>
	/// Picks the product to sell and the old price to show. Normally these are iap and iapOldPrice.
	/// While the limited-offer cooldown runs, the offer product is sold and the regular iap price
	/// becomes the old price, so the button shows the offer price next to the regular one.
	/// </summary>
	private void UpdatePricing(DataIAPPack pack)
	{
		string text = pack.iap;
		string text2 = pack.iapOldPrice;
		if (!string.IsNullOrEmpty(pack.limitedOfferKey) && !string.IsNullOrEmpty(pack.limitedOfferIap) && PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey))
		{
			text = pack.limitedOfferIap;
			text2 = pack.iap;
		}
		Product productByIAPId = UnityIAP.GetProductByIAPId(text);
		Product productByIAPId2 = UnityIAP.GetProductByIAPId(text2);
		string text3 = string.Empty;
		string text4 = string.Empty;
		// When the store returns no product for the id, the localized buy label replaces the
		// price.
		text3 = ((productByIAPId == null) ? Singleton<TSLocalization>.Instance.GetTranslation("common_buy_btn") : productByIAPId.metadata.localizedPriceString);
		text4 = ((productByIAPId2 == null) ? null : productByIAPId2.metadata.localizedPriceString);
		// A non-empty old price selects the sale button, otherwise the normal button; both get the
		// same texts, so whichever one is visible is current.
		bool flag = !string.IsNullOrEmpty(text4);
		buttonPurchaseNormal.gameObject.SetActive(!flag);
		buttonPurchaseSale.gameObject.SetActive(flag);
		buttonPurchaseNormal.SetTexts(text3, text4);
		buttonPurchaseSale.SetTexts(text3, text4);
	}

	/// <summary>
	/// Activates the stats panel and waits one frame before playing its show effect on the
	/// now-active object.
	/// </summary>
	private IEnumerator ShowStatsPanelEffect()
	{
		statsPanelObject.gameObject.SetActive(true);
		yield return null;
		StatsPanelShowEffect.Play(true);
	}

	/// <summary>
	/// Waits a frame after Show, then plays the show effects. Sale effects play only while
	/// PackIsOnCooldown holds, and an inactive sale effect object is enabled and given a frame
	/// before it plays. Finally the coroutine hides the stats and level selection views.
	/// </summary>
	private IEnumerator PlayShowEffects()
	{
		yield return null;
		for (int i = 0; i < effectsOnShow.Count; i++)
		{
			TSEffectsGroup effectGroup = effectsOnShow[i];
			if (!(effectGroup == null))
			{
				effectGroup.Play(true);
			}
		}
		if (DataSheet.IAPPacks.PackIsOnCooldown(pack))
		{
			for (int j = 0; j < saleEffectsOnShow.Count; j++)
			{
				TSEffectsGroup effectGroup = saleEffectsOnShow[j];
				if (!(effectGroup == null))
				{
					if (!effectGroup.gameObject.activeSelf)
					{
						effectGroup.gameObject.SetActive(true);
						yield return null;
					}
					effectGroup.Play(true);
				}
			}
		}
		// Cleared so the stats view's OnEnable coroutine does not play its transition in while
		// this panel covers it; PlayHideEffects sets it back to true.
		PlayerStatsViewController.CanPlayTransition = false;
		playerStatsViewController.StartTransitionOut(true);
		playerStatsViewController.gameObject.SetActive(false);
		// Must be read before the deactivation below; otherwise it would always be false.
		levelSelectionWasActive = levelSelectionViewController.isActiveAndEnabled;
		levelSelectionViewController.gameObject.SetActive(false);
	}

	private void PlaySaleHideEffects()
	{
		for (int i = 0; i < saleEffectsOnHide.Count; i++)
		{
			TSEffectsGroup effectGroup = saleEffectsOnHide[i];
			if (!(effectGroup == null))
			{
				effectGroup.Play(true);
			}
		}
	}

	/// <summary>
	/// Mirror of PlayShowEffects. It sets CanPlayTransition back to true so the re-enabled stats
	/// view plays its transition in, restores level selection to its recorded state, and
	/// deactivates the panel after one real-time second so the hide effects can run.
	/// </summary>
	private IEnumerator PlayHideEffects()
	{
		yield return null;
		for (int i = 0; i < effectsOnHide.Count; i++)
		{
			TSEffectsGroup effectGroup = effectsOnHide[i];
			if (!(effectGroup == null))
			{
				effectGroup.Play(true);
			}
		}
		if (DataSheet.IAPPacks.PackIsOnCooldown(pack))
		{
			PlaySaleHideEffects();
		}
		PlayerStatsViewController.CanPlayTransition = true;
		playerStatsViewController.gameObject.SetActive(true);
		playerStatsViewController.ShowBackButton();
		levelSelectionViewController.gameObject.SetActive(levelSelectionWasActive);
		yield return CoroutineUtil.WaitForSecondsRealtime(1f);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// The hide coroutine starts only when the panel is active, since coroutines cannot start on an
	/// inactive object; in that case the stats and level views are not restored here.
	/// </summary>
	public void Hide()
	{
		IsShowing = false;
		for (int i = 0; i < disableOnShow.Count; i++)
		{
			if (!(disableOnShow[i] == null))
			{
				disableOnShow[i].SetActive(true);
			}
		}
		if (base.gameObject.activeSelf)
		{
			StartCoroutine(PlayHideEffects());
		}
		if (statsPanelObject.activeSelf)
		{
			StatsPanelHideEffect.Play(true);
		}
	}

	/// <summary>
	/// Refreshes the countdown about five times per second instead of every frame, and stops once
	/// shouldShowLimitedOffer is cleared.
	/// </summary>
	private void Update()
	{
		if (!(limitedOfferTimeText == null) && pack != null && shouldShowLimitedOffer)
		{
			if (updateTicketRefreshCooldown > 0f)
			{
				updateTicketRefreshCooldown -= Time.unscaledDeltaTime;
				return;
			}
			UpdateLimitedTimeOfferText();
			updateTicketRefreshCooldown = 0.2f;
		}
	}

	/// <summary>
	/// Reads the seconds left on the offer cooldown. Below one second it plays the sale hide
	/// effects and clears the flag, so Update stops calling here. The text is written only while
	/// PackIsOnCooldown still holds.
	/// </summary>
	private void UpdateLimitedTimeOfferText()
	{
		if (!(limitedOfferTimeText == null) && pack != null)
		{
			int num = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(pack.limitedOfferKey);
			if (num < 1)
			{
				PlaySaleHideEffects();
				shouldShowLimitedOffer = false;
			}
			string empty = string.Empty;
			// The hours format starts at 3600 seconds: 3599 uses the minutes-seconds formatter,
			// while 3600 uses the hours-minutes-seconds one.
			empty = ((num >= 3600) ? TimeToStringUtil.SecondsToStringHHMMSS(num) : TimeToStringUtil.SecondsToStringMMSS(num));
			if (DataSheet.IAPPacks.PackIsOnCooldown(pack))
			{
				limitedOfferTimeText.text = empty;
			}
		}
	}

	/// <summary>
	/// Each row shows only for a positive count, and each plus sign needs both neighbours; for
	/// example, 2 characters, 0 rides and 50 diamonds show characters and diamonds with no plus
	/// sign. Every reference is checked because any may be unassigned. The removes-ads line shows
	/// until the player has bought any IAP.
	/// </summary>
	private void UpdateValues(int numberOfCharacters, int numberOfRides, int numberOfDiamonds)
	{
		bool showsAlsoRemovesAds = !PlayerData.purchasedAnyIAP;
		bool hasDiamonds = numberOfDiamonds > 0;
		bool hasRides = numberOfRides > 0;
		bool hasCharacters = numberOfCharacters > 0;
		if ((bool)textAlsoRemovesAds)
		{
			textAlsoRemovesAds.gameObject.SetActive(showsAlsoRemovesAds);
		}
		if ((bool)textPackName)
		{
			textPackName.text = Singleton<TSLocalization>.Instance.GetTranslation(pack.titleKey);
		}
		if ((bool)textCharacters)
		{
			textCharacters.gameObject.SetActive(hasCharacters);
		}
		if ((bool)textCharactersValue)
		{
			textCharactersValue.gameObject.SetActive(hasCharacters);
			if (hasCharacters)
			{
				textCharactersValue.text = numberOfCharacters.ToString();
			}
		}
		if ((bool)textCharactersPlus)
		{
			textCharactersPlus.gameObject.SetActive(hasCharacters && hasRides);
		}
		if ((bool)textRides)
		{
			textRides.gameObject.SetActive(hasRides);
		}
		if ((bool)textRidesValue)
		{
			textRidesValue.gameObject.SetActive(hasRides);
			if (hasRides)
			{
				textRidesValue.text = numberOfRides.ToString();
			}
		}
		if ((bool)textRidesPlus)
		{
			textRidesPlus.gameObject.SetActive(hasRides && hasDiamonds);
		}
		if ((bool)imageDiamond)
		{
			imageDiamond.gameObject.SetActive(hasDiamonds);
		}
		if ((bool)textDiamondsValue)
		{
			textDiamondsValue.gameObject.SetActive(hasDiamonds);
			if (hasDiamonds)
			{
				textDiamondsValue.text = numberOfDiamonds.ToString();
			}
		}
	}

	public void OnPurchasePack()
	{
		if (UnityIAP.IsPurchasing)
		{
			Debug.LogError("Already purchasing!");
			return;
		}
		// Buys the same product that UpdatePricing priced, using the same limited-offer condition.
		string iAPId = pack.iap;
		if (!string.IsNullOrEmpty(pack.limitedOfferKey) && !string.IsNullOrEmpty(pack.limitedOfferIap) && PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey))
		{
			iAPId = pack.limitedOfferIap;
		}
		// An empty id triggers store re-initialization and a no-internet popup instead, leaving
		// IsPurchasing unset.
		if (string.IsNullOrEmpty(iAPId))
		{
			Singleton<UnityIAP>.Instance.ReInitialize();
			PopupUtil.Show("error_nointernet", true);
			return;
		}
		UnityIAP.IsPurchasing = true;
		// The id is captured now, so the callback rewards this pack even if Show receives another
		// pack before the purchase finishes.
		int packId = pack.id;
		if (UnityIAP.CanMakePayments)
		{
			objectPurchasingOverlay.SetActive(true);
			UnityIAP.Purchase(iAPId, delegate(string msg)
			{
				OnIAPPurchaseCallback(msg, packId);
			});
		}
		else
		{
			// Sends the unavailable case through the normal callback so the overlay and
			// IsPurchasing are reset the same way as after a real purchase.
			OnIAPPurchaseCallback(PurchaseFailureReason.PurchasingUnavailable.ToString(), packId);
		}
	}

	public void OnNoThanksClicked()
	{
		if (onNoThanksClicked != null)
		{
			onNoThanksClicked();
		}
	}

	/// <summary>
	/// A message that parses as an integer counts as success and grants the reward string of the
	/// captured pack id before onPurchasedPack runs. Any other text is logged and passed to the
	/// store's error popup.
	/// </summary>
	private void OnIAPPurchaseCallback(string msg, int packId)
	{
		objectPurchasingOverlay.SetActive(false);
		UnityIAP.IsPurchasing = false;
		int result = 0;
		if (int.TryParse(msg, out result))
		{
			string packRewardString = DataIAPPackModel.GetPackRewardString(packId);
			DataReward reward = new DataReward
			{
				otherPrizes = packRewardString
			};
			SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, reward, "Store", string.Empty);
			if (onPurchasedPack != null)
			{
				onPurchasedPack();
			}
		}
		else
		{
			Debug.LogError("OnPurchaseCallback: " + msg);
			UnityIAP.ShowErrorPopupForMessage(msg);
		}
	}
}
