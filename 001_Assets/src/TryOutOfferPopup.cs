/*
 * Shows a half-price offer for the character or ride the player last tried out, and lets the
 * player buy it with diamonds. Show stores the two callbacks, activates the object, reads and
 * clears the stored try-out identifier, sets the prices and image, and plays the in-effects a
 * frame later. A purchase click first checks the diamond balance, reporting a shortfall through
 * the not-enough callback. It then buys the item at the cached discounted price. On success, it
 * equips the item, swaps the loaded resource for the player, saves, hides the popup and invokes
 * the success callback. Hide only plays the out-effects, while DisableGameObject clears the flag
 * and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StringExt;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public sealed class TryOutOfferPopup : MonoBehaviour
{
    [SerializeField] private List<TSEffectsGroup> inEffects;
    [SerializeField] private List<TSEffectsGroup> outEffects;

    [SerializeField] private ButtonContainer buttonContainerGoldDiamondBuySkin;

    [SerializeField] private Image imageTryOutOffer;

    private System.Action onPurchaseSuccessCallback;
    private System.Action<int> notEnoughDiamondsCallback;

    /// <summary>
    /// Copied from PlayerData before the stored value is cleared, so the purchase can still use it
    /// after the offer has been consumed.
    /// </summary>
    private string latestTryingOutIdentifier;

    private bool wasTryingCharacter;
    private bool wasTryingRide;

    /// <summary>
    /// Discounted price set in UpdateValues. It is used both for the balance check and for the
    /// purchase.
    /// </summary>
    private int cachedDiamondCost;

    private PlayerData PlayerData => GameController.PlayerData;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    public bool IsShowing { get; private set; }

    public void Show(System.Action onPurchaseSuccessCallback, System.Action<int> notEnoughDiamondsCallback)
    {
        this.onPurchaseSuccessCallback = onPurchaseSuccessCallback;
        this.notEnoughDiamondsCallback = notEnoughDiamondsCallback;
        gameObject.SetActive(true);
        UpdateValues();
        StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
        // Waits one frame after activation before the in-effects play. The flag keeps a second
        // Show from replaying them.
        if (this.IsShowing == false)
        {
            yield return null;
            this.IsShowing = true;
            for (var i = 0; i < this.inEffects.Count; i++)
            {
                this.inEffects[i].Play();
            }
        }
    }

    public void Hide()
    {
        // Leaves the object active. Deactivating it is done separately through DisableGameObject.
        if (this.IsShowing)
        {
            this.IsShowing = false;
            for (var i = 0; i < this.outEffects.Count; i++)
            {
                this.outEffects[i].Play();
            }
        }
    }

    public void DisableGameObject()
    {
        this.IsShowing = false;
        this.gameObject.SetActive(false);
    }

    private void UpdateValues()
    {
        latestTryingOutIdentifier = this.PlayerData.TryOuts.LatestTryingOutIdentifier;

        // With no try-out recorded, the prices, image and type flags are not updated.
        if (string.IsNullOrEmpty(latestTryingOutIdentifier))
        {
            return;
        }

        // The prefix decides the item type: "CH_" is treated as a character and "RI_" as a ride.
        // Anything else keeps a normal cost of 0.
        wasTryingCharacter = latestTryingOutIdentifier.StartsWithFast("CH_");
        wasTryingRide = latestTryingOutIdentifier.StartsWithFast("RI_");

        var discountPercentage = 0.5F;

        var normalDiamondCost = 0;
        if (wasTryingCharacter)
        {
            var character = DataSheet.Characters.GetCharacterById(latestTryingOutIdentifier);
            normalDiamondCost = character.diamondCost;
        }
        else if (wasTryingRide)
        {
            var ride = DataSheet.Rides.GetRideById(latestTryingOutIdentifier);
            normalDiamondCost = ride.diamondCost;
        }

        // Subtracts half the cost and rounds to the nearest integer, with halves going to the even
        // neighbour. For example, 100 gives 50 and 75 gives 38.
        var discountDiamondCost = Mathf.RoundToInt(normalDiamondCost - (normalDiamondCost * discountPercentage));

        this.buttonContainerGoldDiamondBuySkin.UpdateCosts(normalDiamondCost, discountDiamondCost);
        cachedDiamondCost = discountDiamondCost;

        // Assign the image
        Sprite tryOutSprite = null;
        if (wasTryingCharacter)
        {
            var cResPath = $"GUI/Characters/Large/{latestTryingOutIdentifier}";

            tryOutSprite = Resources.Load<Sprite>(cResPath);
        }
        else if (wasTryingRide)
        {
            var rResPath = $"GUI/Rides/Large/{latestTryingOutIdentifier}";

            tryOutSprite = Resources.Load<Sprite>(rResPath);
        }

        if (imageTryOutOffer != null)
        {
            if (tryOutSprite != null)
            {
                imageTryOutOffer.sprite = tryOutSprite;
            }
            else
            {
                imageTryOutOffer.sprite = null; // Empty image
            }
        }

        // Clears the stored try-out and saves, so the same offer is not built again from
        // PlayerData the next time.
        PlayerData.TryOuts.LatestTryingOutIdentifier = null;
        GameController.Instance.SavePlayerData(false);
    }

    private void OnPurchaseSuccess()
    {
        if (string.IsNullOrEmpty(latestTryingOutIdentifier))
        {
            return;
        }

        // These locals hide the fields of the same name and are recomputed from the identifier, so
        // the load callback uses values that match this purchase.
        var wasTryingCharacter = latestTryingOutIdentifier.StartsWithFast("CH_");
        var wasTryingRide = latestTryingOutIdentifier.StartsWithFast("RI_");

        string oldIdentifier = null;

        if (wasTryingCharacter)
        {
            var character = DataSheet.Characters.GetCharacterById(latestTryingOutIdentifier);

            // The current main skin must be read before SelectSkin replaces it, because it names
            // the resource to unload.
            oldIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            PlayerData.CharacterSkinSelections.SaveSkinSelection(character.group, character.identifier);
            PlayerData.CharacterSkinSelections.SelectSkin(character.group, character.identifier);
        }
        else if (wasTryingRide)
        {
            var ride = DataSheet.Rides.GetRideById(latestTryingOutIdentifier);

            oldIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
            PlayerData.RideSkinSelections.SaveSkinSelection(ride.group, ride.identifier);
            PlayerData.RideSkinSelections.SelectSkin(ride.group, ride.identifier);
        }
        else
        {
            return;
        }

        var newIdentifier = latestTryingOutIdentifier;

        Singleton<ResourceLoader>.Instance.UnloadAndLoad("Player/Characters/" + oldIdentifier,
            "Player/Characters/" + newIdentifier,
            loadData =>
            {
                var playerReference = Player.PlayerReference;
                // Remove object should in this case already have been handled!
                if (playerReference == null) return;

                if (wasTryingCharacter)
                {
                    playerReference.InitializeCharacter(loadData as CharacterScriptable);
                }
                else if (wasTryingRide)
                {
                    playerReference.Init(null, loadData as GameObject);
                }
            });

        GameController.Instance.SavePlayerData(false);

        Hide();

        if (onPurchaseSuccessCallback != null)
        {
            onPurchaseSuccessCallback();
        }
    }

    private bool CheckEnoughForPurchaseWithDiamond()
    {
        // Checks the balance against the discounted price. On a shortfall, it passes that price to
        // the not-enough callback and blocks the purchase.
        if (!this.PlayerData.Currencies.HasEnoughDiamondsForValue(this.cachedDiamondCost))
        {
            // Not enough diamonds, notify with not enough callback!
            if (this.notEnoughDiamondsCallback != null)
            {
                this.notEnoughDiamondsCallback(this.cachedDiamondCost);
            }
            return false;
        }
        return true;
    }

    #region UI-methods

    public void OnPurchaseWithDiamondsClick()
    {
        bool result = CheckEnoughForPurchaseWithDiamond();
        if (result == false)
        {
            return;
        }

        bool success = false;

        // The purchase call depends on the type flags set in UpdateValues. Nothing is bought when
        // neither flag is set.
        if (wasTryingCharacter)
        {
            success = PlayerData.CharacterUnlocks.PurchaseCharacterCustomAmount(latestTryingOutIdentifier,
                cachedDiamondCost, 
                false,
                "Try-out Purchase",
                "Try Out Offer");
        }
        else if (wasTryingRide)
        {
            success = PlayerData.RideUnlocks.PurchaseRideCustomAmount(latestTryingOutIdentifier,
                cachedDiamondCost,
                false,
                "Try-out Purchase",
                "Try Out Offer");
        }

        if (success)
        {
            OnPurchaseSuccess();
        }
    }

    #endregion UI-methods

    [Serializable]
    private class ButtonContainer
    {
        public GameObject objectContainer;

        public Text textButtonDiamonds;
        public Text textButtonDiamondsCrossedOut;

        /// <summary>
        /// The discounted price goes on the main label and the normal price on the crossed-out
        /// label. Either label may be unassigned and is then skipped.
        /// </summary>
        public void UpdateCosts(int normalDiamondCost, int discountDiamondCost)
        {
            if (this.textButtonDiamonds != null)
            {
                this.textButtonDiamonds.text = discountDiamondCost.ToString();
            }

            if (this.textButtonDiamondsCrossedOut != null)
            {
                this.textButtonDiamondsCrossedOut.text = normalDiamondCost.ToString();
            }
        }
    }
}
