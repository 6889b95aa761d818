using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class MyPurchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Static, so the store connection outlives this instance. Start skips setting it up again once
	/// it exists.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	public static string kProductIDNonConsumable = "com.belmeto.coloring.adult.noads";

	public bool IsBannerCutted;

	// Use this for initialization
	void Start()
	{
		// If we havent set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing();
		}
	}

	public void InitializePurchasing()
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}
		// Create a builder, first passing in a suite of Unity provided stores.
		var module = StandardPurchasingModule.Instance();
		var builder = ConfigurationBuilder.Instance(module);

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
		// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);


		// Applies the cached purchase flag at once, before the store answers asynchronously in
		// OnInitialized.
		if (PlayerPrefs.HasKey(kProductIDNonConsumable))
		{
			CheckPurchace();
		}
	}


	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	/// <summary>
	/// A stored 1 turns ads off. Any other value, including a missing key, turns them on.
	/// </summary>
	private void CheckPurchace()
    {
		if (PlayerPrefs.GetInt(kProductIDNonConsumable, 0) == 1)
		{
			GameController.Instance.ads.SetAdvertisment(false);
		}
		else
		{
			GameController.Instance.ads.SetAdvertisment(true);
		}
	}

	private void OnDeferred(Product item)
	{
	}

	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyNonConsumable()
	{
		// Buy the non-consumable product using its general identifier. Expect a response either 
		// through ProcessPurchase or OnPurchaseFailed asynchronously.
		BuyProductID(kProductIDNonConsumable);
	}
	void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			// An existing receipt turns ads off and cuts the banner before any new purchase is
			// started.
			if (product.receipt != null && !GameController.Instance.ads.isNoADSPurchased)
			{
				GameController.Instance.ads.SetAdvertisment(false);
				// Guarded so the banner size is cut only once per instance.
				if (!IsBannerCutted)
                {
					FindObjectOfType<ScrollerPositionRememberer>().CutBannerSize();
					IsBannerCutted = true;
                }
			}


			if (product != null && product.availableToPurchase)
			{
				m_StoreController.InitiatePurchase(product);
			} 
		}
	}


	//
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		// Keeps the cached flag in line with the store's receipt both ways. CheckPurchace runs
		// only when the flag actually changes.
		if (isItemBought())
        {
			if (PlayerPrefs.GetInt(kProductIDNonConsumable, 0) != 1)
			{
				PlayerPrefs.SetInt(kProductIDNonConsumable, 1);
				CheckPurchace();
			}
		}
		 else if(PlayerPrefs.GetInt(kProductIDNonConsumable, 0) == 1)
		{
			PlayerPrefs.SetInt(kProductIDNonConsumable, 0);
			CheckPurchace();
		}
		// The deferred listener is registered after every initialization, through the Apple
		// extension.
		extensions.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(OnDeferred);
	}
	private bool isItemBought()
    {
		Product product = m_StoreController.products.WithID(kProductIDNonConsumable);
		if (product != null && product.hasReceipt) {
			return true;
		}
		return false;
    }

	public void OnInitializeFailed(InitializationFailureReason error)
	{// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Or ... a non-consumable product has been purchased by this user.
		if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
		{
			RememberPurchase(kProductIDNonConsumable, true);
			GameController.Instance.ads.SetAdvertisment(false);
			if (!IsBannerCutted)
			{
				FindObjectOfType<ScrollerPositionRememberer>().CutBannerSize();
				IsBannerCutted = true;
			}
		}
		else
		{
		}// Return a flag indicating whether this product has completely been received, or if the application needs 
		 // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		 // saving purchased products to the cloud, and when that save is delayed. 
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
	}


	/// <summary>
	/// Stores 1 or 0 under the product ID. CheckPurchace and OnInitialized read this key.
	/// </summary>
	void RememberPurchase(string productID, bool state)
	{
		PlayerPrefs.SetInt(productID, state ? 1 : 0);
	}
}
