using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using CHModel;

namespace CHController
{
  /// <summary>
  /// Plain singleton, not a MonoBehaviour, that receives the Unity IAP callbacks. The store
  /// references are static.
  /// </summary>
  public class CHPurchaseController : IStoreListener
  {
    private static IStoreController storeController = null;
    private static IExtensionProvider extensionProvider;

    private const string kProductNoAds = "iap.noads";
    private const string kAppStoreProductNoAds = "in.selsavel.dots.iap.noads";
    private const string kPlayStoreProductNoAds = "no_ad";

    public Button ButtonNoAds;

    private static CHPurchaseController instance = null;
    public static CHPurchaseController Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new CHPurchaseController();
        }
        return instance;
      }
    }

    private CHPurchaseController()
    {
      storeController = null;
      extensionProvider = null;
    }
    
    public bool IsConfigured
    {
      get 
      {
        // OnInitialized sets both together. Until then, buying and restoring only log and return.
        return storeController != null && extensionProvider != null;
      }
    }

    public void BuyProductNoAds()
    {
      BuyProduct(kProductNoAds);
    }

    public void RestoreAllPurchases()
    {
      // If Purchasing has not yet been set up ...
      if (!IsConfigured)
      {
        // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
        Debug.Log("Nothign to restore as In-App purchasing is not configured.");
        return;
      }

      // If we are running on an Apple device ... 
      if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
      {
        // ... begin restoring purchases
        Debug.Log("RestorePurchases started ...");

        // Fetch the Apple store-specific subsystem.
        var apple = extensionProvider.GetExtension<IAppleExtensions>();
        // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
        // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
        apple.RestoreTransactions((result) => {
          // The first phase of restoration. If no more responses are received on ProcessPurchase then 
          // no purchases are available to be restored.
          Debug.Log("Started restoring the products that are purchased(if any). " + result);
        });
      }
      // Otherwise ...
      else
      {
        // We are not running on an Apple device. No work is necessary to restore purchases.
        Debug.Log("This platform does not support/require restoring purchases.");
      }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      Debug.Log("In-App purchase configured.");

      storeController = controller;
      extensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      Debug.Log("Failed to configure In-App purchase. " + error);
    }
    
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
      string productId = args.purchasedProduct.definition.id;
      Debug.Log("Validating purchase of the product " + productId);
      // The check uses the cross-store id, not the per-store ids. Any other product is completed
      // with no effect.
      if (String.Equals(productId, kProductNoAds, StringComparison.Ordinal))
      {
        CHPlayerPreferences.AdsDisabled = true;
        if (ButtonNoAds)
        {
          ButtonNoAds.interactable = false;
        }
        CHAdController.Instance.HideBanner();
      }
      Debug.Log("Successfully purchased product " + productId);
      // Complete is returned for every product, telling the store the purchase needs no further
      // processing.
      return PurchaseProcessingResult.Complete;
    }
    
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {				
      Debug.Log("Failed to purchase product " + product.definition.storeSpecificId + "Reason: " + failureReason.ToString());
    }

    public void Configure()
    {
      // Once configured, the repeated calls from each menu Awake do nothing.
      if (IsConfigured)
      {
        return;
      }

      var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
      // One logical id maps to a separate id for each store. NonConsumable lets the purchase be
      // restored.
      builder.AddProduct(kProductNoAds, ProductType.NonConsumable, new IDs() {
        {kAppStoreProductNoAds, AppleAppStore.Name },
        {kPlayStoreProductNoAds, GooglePlay.Name },
      });
      UnityPurchasing.Initialize(this, builder);
    }

    private void BuyProduct(string identifier)
    {
      if (!IsConfigured)
      {
        Debug.Log("In-App purchasing is not configured");
        return;
      }

      Product product = storeController.products.WithID(identifier);
      // Unknown or unavailable products are ignored without a log.
      if (product != null && product.availableToPurchase)
      {
        storeController.InitiatePurchase(product);
        Debug.Log(string.Format("Initiating purchase of product : '{0}'", product.definition.id));
      }
    }
  }
}
