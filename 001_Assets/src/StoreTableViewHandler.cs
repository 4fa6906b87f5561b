/*
 * Builds and shows the store list. It waits until the data sheet and player data exist, asks
 * whether a rewarded video is available, then rebuilds productsData from an optional video row,
 * the sheet's store items and the active IAP packs. Store prices from UnityIAP are matched onto
 * the items by product id before the list goes to EnhancedScroller, which asks this class for row
 * count, size and cell views. Reloads happen on start, on later enables, on regaining focus and
 * whenever a cell asks, and each one ends by snapping to a pending or default category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using EnhancedUI.EnhancedScroller;
using SpilGames.Unity.Base.SDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public sealed class StoreTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public const string C_ImageProductPath = "";

    [SerializeField] private StoreViewController storeViewController;

    [SerializeField] private StoreTableViewCell cellPrefab;
    [SerializeField] private StoreTableViewCell packCellPrefab;

    [SerializeField] private EnhancedScroller enhancedScroller;

    [SerializeField] private StoreIcons storeIcons;

    /// <summary>
    /// Every row uses this same height.
    /// </summary>
    [SerializeField] private float cellViewSize = 100f;

    public IAPInstantBuyCurrencyPopupView instantBuyDiamondsPopupView;
    public IAPStoreView storeIAPPopupView;

    /// <summary>
    /// Set once Start has done the first load; until then OnEnable skips loading, since the data
    /// may not exist yet.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Last answer from the ad availability request; it is only consulted while the watch-to-earn
    /// cooldown is not running.
    /// </summary>
    private bool isAdAvailable;

    /// <summary>
    /// Category type to snap to after the next reload; -1 means none is pending, and the reload
    /// then uses 0.
    /// </summary>
    private int autoScrollToType = -1;

    /// <summary>
    /// Backing list for the scroller, indexed by data index; each reload clears and refills it.
    /// </summary>
    private List<StoreProductData> productsData = new List<StoreProductData>();

    /// <summary>
    /// Polls once per frame until both data sources exist, then does the first load.
    /// </summary>
    private IEnumerator Start()
    {
        while (DataSheet == null || PlayerData == null)
        {
            yield return null;
        }
        CheckForAdsAndReloadData();
        isInitialized = true;
    }

    private void OnApplicationFocus(bool isFocused)
    {
        if (isFocused)
        {
            CheckForAdsAndReloadData();
        }
    }

    private void CheckForAdsAndReloadData()
    {
        if (PlayerData.CooldownTimes.IsOnCooldown("ad_watchToEarn_Store")) // Player watched recently, no need to request again
        {
            StartCoroutine(ReloadDataRoutine());
        }
        else
        {
            SpilAds.RequestAvailable(enumAdType.RewardVideo, delegate (bool success)
            {
                isAdAvailable = success;
                StartCoroutine(ReloadDataRoutine());
            });
        }
    }

    public void ReloadData()
    {
        StartCoroutine(ReloadDataRoutine());
    }

    private IEnumerator ReloadDataRoutine()
    {
        productsData.Clear();

        bool didAddVideo = false;
        bool canShowMoneyAd = !PlayerData.CooldownTimes.IsOnCooldown("ad_watchToEarn_Store") && isAdAvailable;
        if (canShowMoneyAd)
        {
            productsData.Add(new StoreProductData(true));
            didAddVideo = true;
        }

        bool didAddNoAdsCell = false;

        // Index within the sheet's store items of the last "diamonds" item, or 0 when there is
        // none; packs are inserted right after it.
        int lastDiamondIndex = 0;
        for (int i = 0; i < DataSheet.StoreItems.data.Count; i++)
        {
            var ss = "" + i;
            productsData.Add(new StoreProductData(DataSheet.StoreItems.data[i], ss));

            if(DataSheet.StoreItems.data[i].category == "diamonds")
            {
                lastDiamondIndex = i;
            }
        }

        // Waits one frame before reading the store's products.
        yield return null;
        List<Product> products = UnityIAP.GetStoreProducts(false);
        if (UnityIAP.IsInitialized && products.Count > 0)
        {
            // For each row, finds the store product with the row's iap id and the one with its
            // limited-offer id, stopping the scan once both are found.
            for (int i = 0; i < productsData.Count; i++)
            {
                var product = productsData[i];
                Product productLimitedOffer = null;
                Product productReal = null;
                for (int k = 0; k < products.Count; k++)
                {
                    var storeProduct = products[k];
                    if (storeProduct == null) continue;

                    if (storeProduct.definition.id == product.limitedOfferIap) // is limited offer
                    {
                        productLimitedOffer = products[k];
                    }

                    if (storeProduct.definition.id == product.iap) // is real pack
                    {
                        productReal = products[k];
                    }

                    if (productReal != null && productLimitedOffer != null) break;
                }

                if (!string.IsNullOrEmpty(product.limitedOfferKey) && !PlayerData.CooldownTimes.IsOnCooldown(product.limitedOfferKey))
                {
                    // Ignore the limited offer store IAP when its offer isn't running
                    productLimitedOffer = null;
                }

                // Rows with no matching store product keep their sheet data.
                if (productReal != null)
                {
                    product.ApplyIAPData(productReal, productLimitedOffer);
                }
            }
        }
        else
        {
            // When the store is not ready or returns no products, rows other than diamonds keep
            // their sheet data.
            for (int i = 0; i < productsData.Count; i++)
            {
                if (productsData[i].category == "diamonds")
                {
                    // Apply default data for diamond packages.
                    productsData[i].ApplyIAPData(null, null);
                }
            }
        }

        List<int> packs = DataSheet.IAPPacks.GetAllActivePacksIds();
        List<StoreProductData> packsAsStoreProducts = new List<StoreProductData>(packs.Count);

        for (int i = 0; i < packs.Count; i++)
        {
            DataIAPPack pack = DataSheet.IAPPacks.GetById(packs[i]);

            if(pack != null)
            {
                StoreProductData storeProductData = new StoreProductData(pack);
                packsAsStoreProducts.Add(storeProductData);
            }
        }

        // Shifts the index past rows placed before the sheet items. For example, with a video row
        // and diamonds at sheet indices 0 and 1, index 1 becomes 2 and packs are inserted at 3,
        // just after the second diamonds row.
        if (didAddVideo) lastDiamondIndex++;
        if (didAddNoAdsCell) lastDiamondIndex++;

        productsData.InsertRange(lastDiamondIndex + 1, packsAsStoreProducts);

        // The delegate is assigned before ReloadData so the scroller reads the new list.
        enhancedScroller.Delegate = this;
        enhancedScroller.ReloadData();
        if (autoScrollToType == -1)
        {
            autoScrollToType = 0;
        }
        SnapToCellType(autoScrollToType, true);
    }

    /// <summary>
    /// "video" and "noads" map to dedicated sprites; any other path is read as an index into the
    /// sprite array. An unparsable path gives index 0 and an index past the end gives null, e.g.
    /// "3" with three sprites returns null.
    /// </summary>
    public Sprite GetIconSprite(ObscuredString productImagePath)
    {
        string path = productImagePath;

        if (path == "video") return storeIcons.VideoSprite;
        if (path == "noads") return storeIcons.NoadsSprite;

        //else its a normal product
        int index = 0;
        int.TryParse(path, out index);

        if (index > storeIcons.Sprites.Length - 1)
        {
            return null;
        }

        return storeIcons.Sprites[index];
    }

    private void OnEnable()
    {
        if (!this.isInitialized)
            return;

        CheckForAdsAndReloadData();
    }

    public void SetAutoNavigateTo(int type)
    {
        autoScrollToType = type;
    }

    /// <summary>
    /// Jumps to the first row whose category matches the type: 1 is gold, 2 tickets, 3 pack, and
    /// anything else uses the default string; with no match it jumps to row 0. It animates over 0.5
    /// s unless instant, and clears the pending type so an auto-navigation applies only once.
    /// </summary>
    public void SnapToCellType(int type, bool instant)
    {
        float scrollDuration = instant ? 0 : 0.5f;

        var category = "diamond";
        switch (type)
        {
            case 1:
                category = "gold";
                break;
            case 2:
                category = "tickets";
                break;
            case 3:
                category = "pack";
                break;
        }

        int indexToSnapTo = 0;
        for (int i = 0; i < productsData.Count; i++)
        {
            if (productsData[i].category == category)
            {
                indexToSnapTo = i;
                break;
            }
        }

        enhancedScroller.JumpToDataIndex(indexToSnapTo, 0, 0, true, EnhancedScroller.TweenType.linear, scrollDuration);

        autoScrollToType = -1;
    }

    /// <summary>
    /// Re-queries the ad and rebuilds the list, so the video row disappears while its cooldown
    /// runs.
    /// </summary>
    public void UpdateAdAvailability()
    {
        CheckForAdsAndReloadData();
    }

    public void ShowPurchasingOverlay()
    {
        storeViewController.ShowPurchasingOverlay();
    }

    public void HidePurchasingOverlay()
    {
        storeViewController.HidePurchasingOverlay();
    }

    #region enhanced scroller methods

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return productsData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellViewSize;
    }

    /// <summary>
    /// Pack rows use the pack prefab; cells come from the scroller's recycling pool and are rebound
    /// with SetData on every request.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        StoreProductData data = productsData[dataIndex];
       
        StoreTableViewCell cellView = null;
        if(data.pack == null)
        {
            cellView = scroller.GetCellView(cellPrefab) as StoreTableViewCell;
        }
        else
        {
            cellView = scroller.GetCellView(packCellPrefab) as StoreTableViewCell;
        }

        cellView.SetData(this, data);

        return cellView;
    }
    #endregion
}
