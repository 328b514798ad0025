/*
 * Wraps Unity IAP for consumable products. InitializePurchasing registers one product for each
 * shop entry that has a Google Play ID, then waits for OnInitialized to store the controller and
 * extension provider. Buying and price lookup need that step to have succeeded. BuyProductID saves
 * the caller's success and fail callbacks and starts the purchase. The store answers later through
 * ProcessPurchase or OnPurchaseFailed, which call whichever callbacks were saved last.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;


public class PurchaseManager : MonoSingleton<PurchaseManager>, IStoreListener {
	/// <summary>
	/// Static and assigned only in OnInitialized; IsInitialized treats the store as ready only when
	/// both references are set.
	/// </summary>
	private static IStoreController 	storeController;
	private static IExtensionProvider 	extensionProvider;

	/// <summary>
	/// Single slot: a second BuyProductID before the first purchase finishes overwrites these, so
	/// both results reach the later caller's callbacks.
	/// </summary>
	private PURCHASE_SUCCESS_CALLBACK	successCallback;
	private PURCHASE_FAIL_CALLBACK		failCallback;

	private static Action<bool> mm;

	private void Start()
	{
	}

	private bool IsInitialized(){
		return storeController != null && extensionProvider != null;
	}

	public string GetPrice(string productId) {
		// Reads the store's localized price string, so the store controller must already be set by
		// OnInitialized.
		return storeController.products.WithID (productId).metadata.localizedPriceString;
	}

	public void InitializePurchasing()
	{
		// After a successful initialization, further calls return without rebuilding the
		// configuration.
		if (IsInitialized())
		{
			return;
		}

		var module = StandardPurchasingModule.Instance ();

		var builder = ConfigurationBuilder.Instance(module);

		//공식 출시시 사용 id
		for(int i=0; i<DataManager.Instance.GetShopData().Count; i++)
		{
			// Shop entries are fetched by 1-based id, from 1 up to the shop data count. Entries
			// with an empty googleID are skipped, and the rest are added as Consumable with that
			// ID mapped to Google Play.
			SHOP_DATA shopdata = DataManager.Instance.GetShopData(i+1);
			if(shopdata.googleID != string.Empty)
				builder.AddProduct(shopdata.googleID, ProductType.Consumable, new IDs {
					{ shopdata.googleID, GooglePlay.Name }
				});
		}

		// Asynchronous; the outcome arrives in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	//구매 시도
	public void BuyProductID(string productId, PURCHASE_SUCCESS_CALLBACK success, PURCHASE_FAIL_CALLBACK fail)
	{
		// The callbacks are stored before any check. When the store is not initialized, the
		// product is unavailable or an exception is caught, the attempt is only logged and neither
		// callback is invoked.
		successCallback = success;
		failCallback = fail;

		try
		{
			// If Purchasing has been initialized ...
			if (IsInitialized())
			{
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = storeController.products.WithID(productId);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase)
				{
					Debug.Log (string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either 
					// through ProcessPurchase or OnPurchaseFailed asynchronously.
					storeController.InitiatePurchase (product);
				}
				// Otherwise ...
				else
				{
					// ... report the product look-up failure situation  
					Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			// Otherwise ...
			else
			{
				// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
				// retrying initiailization.
				Debug.Log ("BuyProductID FAIL. Not initialized.");
			}
		}
		// Complete the unexpected exception handling ...
		catch (Exception e)
		{
			// ... by reporting any unexpected exception for later diagnosis.
			Debug.Log ("BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	// 애플 권장
    public void RestorePurchase()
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
            var apple = extensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //
    // --- IStoreListener
    //

	// 통신이 성공적으로 수행되었을 때.
    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized : PASS");

        // Overall Purchasing system, configured with products for this application.
        storeController = sc;
        // Store specific subsystem, for accessing device-specific store features.
        extensionProvider = ep;
    }


	// 통신이 실패했을 때
	public void OnInitializeFailed(InitializationFailureReason reason)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
	}

	// 통신이 성공하여 멤버쉽이 증명되었을 경우.
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// A consumable product has been purchased by this user.
		Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

		// The success callback gets the purchased product. Returning Complete then tells Unity IAP
		// that the consumable needs no further pending handling.
		if (successCallback != null) {
			successCallback (args.purchasedProduct);
		}

		return PurchaseProcessingResult.Complete;
	}
	// 통신은 성공적. But 멤버쉽 증명이 되지 않았을 경우.
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// The store-specific id is logged here, while ProcessPurchase logs the product's general
		// id.
		Debug.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		if (failCallback != null)
		{
			// Receives the product and the store's failure reason, and is skipped when no fail
			// callback was stored.
			failCallback (product, failureReason);
		}
	}
}
