/*
 * Wraps Unity IAP: registers every id in Products.list as a consumable, starts purchases on
 * request, and reports results through three static events. Controller and extensions are static,
 * so initialization outlives this component and init skips repeated setup.
 * UnityPurchasing.Initialize answers through OnInitialized or OnInitializeFailed, and purchases
 * end in ProcessPurchase or OnPurchaseFailed.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

	public static Purchaser instance;


	public delegate void onInitializedEvent();
	public static event onInitializedEvent onInitialized;

	public delegate void onReceiptArrivedEvent(string receipt);
	public static event onReceiptArrivedEvent onReceiptArrived;

	public delegate void onReceiptFailedArrivedEvent(string reason);
	public static event onReceiptFailedArrivedEvent onReceiptFailedArrived;


	void Awake()
	{
		instance = this;

		// No-op subscribers keep the Invoke calls below from throwing when no other listener is
		// attached; OnDestroy removes them.
		onInitialized += new onInitializedEvent (onInitializedSilence);
		onReceiptArrived += new onReceiptArrivedEvent (onReceiptArrivedSilence);
		onReceiptFailedArrived += new onReceiptFailedArrivedEvent (onReceiptFailedSilence);
	}

	void onInitializedSilence()
	{
		
	}

	void onReceiptArrivedSilence(string receipt)
	{
		
	}

	void onReceiptFailedSilence(string reason)
	{

	}

    public void init()
    {
		if (m_StoreController == null)
        {
            InitializePurchasing(); 
        }
    }

    public void InitializePurchasing() 
    {
        // Already initialized, so listeners are told at once instead of setup running again.
        if (IsInitialized())
        {
			onInitialized.Invoke ();
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0;i < Products.list.Count;i++) {
			builder.AddProduct (Products.list[i], ProductType.Consumable);
		}

        UnityPurchasing.Initialize (this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyProductID(string productId)
    {
		// The analytics hit is sent before any check, so it fires even when the purchase cannot
		// start.
		SA.Analytics.Google.Manager.Client.SendEventHit ("coin", "tryToBuy", productId, -1, false);

        if (IsInitialized())
        {
			Product product = m_StoreController.products.WithID (productId);

			// A product the store lacks or cannot sell is only logged; no failure event is raised.
			if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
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

   
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

		onInitialized.Invoke ();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logged; onInitialized is not raised on this path.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
		// The receipt event fires once per matching entry in Products.list, and unknown ids raise
		// nothing, yet every purchase is reported Complete to the store.
		for (int i = 0;i < Products.list.Count;i++) {
			if (args.purchasedProduct.definition.id == Products.list[i]) {
				onReceiptArrived.Invoke (args.purchasedProduct.receipt);
			}
		}

        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
		onReceiptFailedArrived.Invoke (failureReason.ToString ());
    }

	void OnDestroy()
	{
		onInitialized -= onInitializedSilence;
		onReceiptArrived -= onReceiptArrivedSilence;
		onReceiptFailedArrived -= onReceiptFailedSilence;
	}
}
