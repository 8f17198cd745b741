using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Singleton store listener. It registers the two sellable products with Unity IAP and turns
/// purchase results into the static OnUnlockLevel and OnRemoveAds events.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static so the store references outlive any duplicate instance that Awake destroys.
    /// IsInitialized requires both to be set.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// General product IDs. ProcessPurchase and OnPurchaseFailed match them by ordinal comparison,
	/// so they must equal the IDs passed to AddProduct.
	/// </summary>
	public static string kProductIDConsumable = "crystalrectrun.UnlockKey";						// Consumable
    public static string kProductIDRemoveAds = "crystalrectrun.RemoveAds";						// Not subscription
	public static string kProductIDSubscription = "subscription";								// Not subscribed
	// Apple
    public static string kProductIDConsumableApple   = "com.alvara.crystalrectrun.UnlockKey";	// Consumable
	public static string kProductIDRemoveAdsApple    = "com.alvara.crystalrectrun.RemoveAds";	// Not subscription

    // Android
    public static string kProductIDConsumableGP      = "com_alvara_crystalrectrun_unlockkey";	// Consumable
    public static string kProductIDRemoveAdsGP       = "com_alvara_crystalrectrun_removeads";	// Not subscription

    /// <summary>
    /// Listeners receive either successful or fail. A success is raised only after the reward has
    /// been saved.
    /// </summary>
    public delegate void UnlockKey(CallBackResult result);
	public static event UnlockKey OnUnlockLevel;
	
	public delegate void RemoveAds(CallBackResult result);
	public static event RemoveAds OnRemoveAds;

    public static Purchaser purchaser;
    void Awake()
    {
        // The first instance survives scene loads. Any later copy destroys itself, so only one
        // object handles store callbacks.
        if (purchaser == null)
        {
            DontDestroyOnLoad(gameObject);
            purchaser = this;
        }
        else if (purchaser != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

		// Subscribed here and removed in OnDestroy, so a destroyed instance stops receiving these
		// payment callbacks.
		AlvaraPayManager.AlvaraPayUnlockKey += CallbackUnlockKey;
		AlvaraPayManager.AlvaraPayRemoveAds += CallbackRemoveAds;
    }
	
	void OnDestroy() 
	{
		AlvaraPayManager.AlvaraPayUnlockKey -= CallbackUnlockKey;
		AlvaraPayManager.AlvaraPayRemoveAds -= CallbackRemoveAds;
	}

    // Initialize
    public void InitializePurchasing() 
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // Returns early once OnInitialized has stored both references.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kProductIDConsumable, ProductType.Consumable, new IDs{ {kProductIDConsumableApple, AppleAppStore.Name}, {kProductIDConsumableGP, GooglePlay.Name} });
        // Remove Ads is NonConsumable, so the store keeps ownership and can restore it. The unlock
        // key is Consumable and can be bought repeatedly.
        builder.AddProduct(kProductIDRemoveAds, ProductType.NonConsumable, new IDs{ {kProductIDRemoveAdsApple, AppleAppStore.Name}, {kProductIDRemoveAdsGP, GooglePlay.Name} });

        // Initialization is asynchronous and reports to OnInitialized or OnInitializeFailed. Until
        // it succeeds, every Buy call only logs a failure.
        UnityPurchasing.Initialize(this, builder);
    }

	// Check purchase status
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

	// Purchase consumable
	public void BuyConsumable() 
	{
		BuyProductID(kProductIDConsumable);
    }
	
	// Purchase No Advertisements
    public void BuyRemoveAds()
    {
        BuyProductID(kProductIDRemoveAds);
    }

	// Purchase Subscription
	public void BuySubscription()
	{
		BuyProductID(kProductIDSubscription);
	}

   	// Buy
	private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not from
                // this call.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // On Apple, restored purchases are delivered again through ProcessPurchase. This
            // callback only reports whether the restore ran.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public ProductMetadata GetRemoveAds()
    {
        return GetProductMetadata(kProductIDRemoveAds);
    }

    /// <summary>
    /// Returns null while the store is not initialized, so callers must check.
    /// </summary>
    public ProductMetadata GetProductMetadata(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            return product.metadata;
        }

        return null;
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

        // Tells the rest of the game whether purchases can be offered.
        DataManagement.dataManagement.IAPAvailable = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

        DataManagement.dataManagement.IAPAvailable = false;
    }

    /// <summary>
    /// Handles both new and restored purchases. Each known ID goes to the same callback the other
    /// payment path uses, so both grant the same reward. The result is always Complete, so the
    /// store treats the purchase as delivered.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			CallbackUnlockKey(CallBackResult.successful);
        }
		// NoAdPackage
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDRemoveAds, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            CallbackRemoveAds(CallBackResult.successful);
        }
		// Subscription
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else 
        {
            Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		// Only the two known products report a failure. Any other product raises no event.
		if (String.Equals(product.definition.id, kProductIDConsumable, StringComparison.Ordinal))
		{			
			CallbackUnlockKey(CallBackResult.fail);
		}
        // NoAdPackage
        else if (String.Equals(product.definition.id, kProductIDRemoveAds, StringComparison.Ordinal))
        {
            CallbackRemoveAds(CallBackResult.fail);
        }
    }

	/// <summary>
	/// On success the flag is saved before listeners are notified, so a listener reading the data
	/// already sees no-ads. On failure, listeners are only told.
	/// </summary>
	public void CallbackRemoveAds(CallBackResult result)
    {
        if (CallBackResult.successful == result)
        {
            DataManagement.dataManagement.removeAds = true;
            DataManagement.dataManagement.SaveLocal();

			if (OnRemoveAds != null) 
			{
				OnRemoveAds(CallBackResult.successful);
			}
        }
		else 
		{
			if (OnRemoveAds != null) 
			{
				OnRemoveAds(CallBackResult.fail);
			}
		}
    }

    public void CallbackUnlockKey(CallBackResult result)
    {
        if (CallBackResult.successful == result)
        {
			// Each successful key unlocks exactly one more level by raising levelCompleted by one.
			// The data is saved before the event fires.
			DataManagement.dataManagement.levelCompleted++;
			DataManagement.dataManagement.SaveData();
			
			if (OnUnlockLevel != null) 
			{
				OnUnlockLevel(CallBackResult.successful);
			}
        }
		else 
		{
			if (OnUnlockLevel != null) 
			{
				OnUnlockLevel(CallBackResult.fail);
			}
		}
    }
}
