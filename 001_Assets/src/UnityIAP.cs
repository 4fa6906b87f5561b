/*
 * Static entry points over a singleton that owns an IAPProductManager. Each static call falls back
 * to an empty list, null or an error string when the instance or the manager is missing. Start
 * runs InitializeRoutine, which waits for the data sheet and player data. The manager is not
 * created while a tutorial is running or pending, so ReInitialize must be called again later for
 * purchasing to become available. ShowErrorPopupForMessage turns purchase result strings into
 * popup keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public sealed class UnityIAP : Singleton<UnityIAP>
{
	private IAPProductManager products;

	public static bool IsPurchasing { get; set; }

	public static string ActivePurchasingIAP { get; set; }

	public static bool IsInitialized
	{
		get
		{
			// True only when the singleton, its manager and the manager's initialized flag are all
			// present.
			return Singleton<UnityIAP>.Instance != null && Singleton<UnityIAP>.Instance.products != null && Singleton<UnityIAP>.Instance.products.IsInitialised;
		}
	}

	public static bool CanMakePayments
	{
		get
		{
			if (Singleton<UnityIAP>.Instance == null || Singleton<UnityIAP>.Instance.products == null)
			{
				return false;
			}
			return Singleton<UnityIAP>.Instance.products.CanMakePayments;
		}
	}

	private void Start()
	{
		ReInitialize();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public static List<Product> GetStoreProducts(bool includeFake)
	{
		if (Singleton<UnityIAP>.Instance != null)
		{
			return Singleton<UnityIAP>.Instance.GetStoreProductsInternal(includeFake);
		}
		// Each call returns a new list, empty when there is no instance.
		return new List<Product>();
	}

	private List<Product> GetStoreProductsInternal(bool includeFake)
	{
		if (products == null)
		{
			return new List<Product>();
		}
		Product[] allProducts = this.products.GetProducts(includeFake);
		List<Product> list = new List<Product>();
		for (int i = 0; i < allProducts.Length; i++)
		{
			string id = allProducts[i].definition.id;
			// Keeps only the ids that IAPProductManager.IsStoreProduct accepts, in the manager's
			// order.
			if (IAPProductManager.IsStoreProduct(id))
			{
				list.Add(allProducts[i]);
			}
		}
		return list;
	}

	public static Product GetNoAdsProduct()
	{
		if (Singleton<UnityIAP>.Instance != null)
		{
			return Singleton<UnityIAP>.Instance.GetNoAdsProductInternal();
		}
		return null;
	}

	private Product GetNoAdsProductInternal()
	{
		if (products == null)
		{
			return null;
		}
		// Fake products are left out of this lookup; the first product whose id matches
		// NoAdsProduct is returned.
		Product[] allProducts = this.products.GetProducts(false);
		for (int i = 0; i < allProducts.Length; i++)
		{
			string id = allProducts[i].definition.id;
			if (IAPProductManager.NoAdsProduct == id)
			{
				return allProducts[i];
			}
		}
		return null;
	}

	public static Product GetProductByIAPId(string packIdIAP)
	{
		if (Singleton<UnityIAP>.Instance != null)
		{
			return Singleton<UnityIAP>.Instance.GetProductByIAPIdInternal(packIdIAP);
		}
		return null;
	}

	private Product GetProductByIAPIdInternal(string packIdIAP)
	{
		if (products == null)
		{
			return null;
		}
		// Unlike the no-ads lookup, this search includes fake products and returns the first id
		// match.
		Product[] allProducts = this.products.GetProducts(true);
		for (int i = 0; i < allProducts.Length; i++)
		{
			string id = allProducts[i].definition.id;
			if (id == packIdIAP)
			{
				return allProducts[i];
			}
		}
		return null;
	}

	public static void Purchase(string iap, Action<string> callback)
	{
		Debug.Log("UnityIAP::Purchase: " + iap);
		if (Singleton<UnityIAP>.Instance != null)
		{
			Singleton<UnityIAP>.Instance.PurchaseInternal(iap, callback);
		}
		else
		{
			// With no instance, the callback gets "not_initialized", which
			// ShowErrorPopupForMessage maps to the generic error through its default case.
			callback("not_initialized");
		}
	}

	private void PurchaseInternal(string iap, Action<string> callback)
	{
		if (products == null)
		{
			if (callback != null)
			{
				// "PurchasingUnavailable" has its own popup in ShowErrorPopupForMessage.
				callback("PurchasingUnavailable");
			}
		}
		else
		{
			products.Purchase(iap, callback);
		}
	}

	public void ReInitialize()
	{
		StartCoroutine(InitializeRoutine());
	}

	private IEnumerator InitializeRoutine()
	{
		// Polls once per frame until both data sources exist.
		while (GameController.DataSheet == null || GameController.PlayerData == null)
		{
			yield return null;
		}
		// Leaves the manager uncreated during the tutorial, so IsInitialized and CanMakePayments
		// stay false.
		if (TutorialManager.TutorialState != TutorialManager.TutorialStates.None || TutorialManager.ShouldPlayTutorial)
		{
			yield break;
		}
		// An existing manager is reused, but Initialize is called again on every ReInitialize.
		if (products == null)
		{
			products = new IAPProductManager();
		}
		products.Initialize();
	}

	public void RestorePurchases(Action<bool> callback)
	{
		// Reports false at once if the manager does not exist yet or has not finished
		// initializing.
		if (products == null || !products.IsInitialised)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
		else
		{
			products.RestorePurchases(callback);
		}
	}

	public static void ShowErrorPopupForMessage(string msg)
	{
		// Cases are matched by label, not by position, so "UserCancelled" and "already_purchasing"
		// show no popup even though they follow the default case.
		switch (msg)
		{
		case "invalid_purchase":
		case "SignatureInvalid":
		case "PaymentDeclined":
			PopupUtil.Show("error_generic");
			break;
		case "save_failed":
			PopupUtil.Show("iap_error_savefailed");
			break;
		case "ExistingPurchasePending":
			PopupUtil.Show("iap_error_existingpurchasepending");
			break;
		case "ProductUnavailable":
			PopupUtil.Show("iap_error_productunavailable");
			break;
		case "PurchasingUnavailable":
			PopupUtil.Show("iap_error_purchasingunavailable");
			break;
		default:
			PopupUtil.Show("error_generic");
			break;
		case "UserCancelled":
		case "already_purchasing":
			break;
		}
	}
}
