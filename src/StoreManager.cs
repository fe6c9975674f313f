/*
 * Wraps Unity IAP for products that ConfigStore keys by a bbm name, each with separate Google Play
 * and Apple ids. InitializeStore registers each product under the id for the running platform.
 * Unity IAP then calls OnInitialized, which keeps the controller and caches metadata by bbm key.
 * BuyProductID and RestorePurchases work only after that callback. Purchases come back through
 * ProcessPurchase, which checks the receipt, maps the store id back to its config entry and passes
 * that entry's bbmenc to NetworkManager.main.reqShopBuyItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class StoreManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake to the instance that woke last, so other code can reach the store through
    /// StoreManager.main.
    /// </summary>
    public static StoreManager main;
    /// <summary>
    /// Set only in OnInitialized, together with storeProvider; IsInitialized treats the store as
    /// ready once both are non-null.
    /// </summary>
    IStoreController storeController;
    IExtensionProvider storeProvider;
    /// <summary>
    /// Filled in OnInitialized and keyed by bbm name, not by the platform store id.
    /// </summary>
    public static Dictionary<string, ProductMetadata> storeMetaData = new Dictionary<string, ProductMetadata>();
    /// <summary>
    /// Holds the config passed to InitializeStore; every later lookup in this class reads this
    /// list.
    /// </summary>
    private static ConfigStore storeConfig = new ConfigStore();

    void Awake()
    {
        StoreManager.main = this;
    }

    void Start()
    {
    }

    public void InitializeStore(ConfigStore newStoreConfig)
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        StoreManager.storeConfig = newStoreConfig;
        string curKey = string.Empty;
        for (int i = 0; i < StoreManager.storeConfig.products.Count; i++)
        {
            curKey = string.Empty;
            // The id comes from the running platform: Android uses android, iPhone and macOS
            // players use iOS, and the editor uses bbm. Any other platform leaves the key empty,
            // so the product is not registered.
            if (Application.platform == RuntimePlatform.Android)
            {
                curKey = StoreManager.storeConfig.products[i].android;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || (Application.platform == RuntimePlatform.OSXPlayer))
            {
                curKey = StoreManager.storeConfig.products[i].iOS;
            }
            else if (Application.isEditor)
            {
                curKey = StoreManager.storeConfig.products[i].bbm;
            }
            if (curKey != string.Empty)
            {
                // Each branch registers the same way with only the type changed, and other types
                // are skipped. The IDs map android to Google Play and iOS to the Apple store, so
                // on a device the store-specific id equals curKey.
                switch (StoreManager.storeConfig.products[i].type)
                {
                    case UnityEngine.Purchasing.ProductType.Consumable:
                        builder.AddProduct(curKey, ProductType.Consumable, new IDs()
                        {
                            {StoreManager.storeConfig.products[i].android, GooglePlay.Name},
                            {StoreManager.storeConfig.products[i].iOS, AppleAppStore.Name}
                        });
                        break;
                    case UnityEngine.Purchasing.ProductType.NonConsumable:
                        builder.AddProduct(curKey, ProductType.NonConsumable, new IDs()
                        {
                            {StoreManager.storeConfig.products[i].android, GooglePlay.Name},
                            {StoreManager.storeConfig.products[i].iOS, AppleAppStore.Name}
                        });
                        break;
                    case UnityEngine.Purchasing.ProductType.Subscription:
                        builder.AddProduct(curKey, ProductType.Subscription, new IDs()
                        {
                            {StoreManager.storeConfig.products[i].android, GooglePlay.Name},
                            {StoreManager.storeConfig.products[i].iOS, AppleAppStore.Name}
                        });
                        break;
                }
            }
        }

        // Starts asynchronous initialization; the result arrives later through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    bool IsInitialized()
    {
        return storeController != null && storeProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider provider)
    {
        storeController = controller;
        storeProvider = provider;
        // Repeats the platform lookup, so metadata is read by store id but cached by bbm key, the
        // key that BuyProductID callers use.
        for (int i = 0; i < storeConfig.products.Count; i++)
        {
            string curKey = string.Empty;
            if (Application.platform == RuntimePlatform.Android)
            {
                curKey = storeConfig.products[i].android;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || (Application.platform == RuntimePlatform.OSXPlayer))
            {
                curKey = storeConfig.products[i].iOS;
            }
            else if (Application.isEditor)
            {
                curKey = storeConfig.products[i].bbm;
            }
            Product product = storeController.products.WithID(curKey);
            if (product != null && product.availableToPurchase)
            {
                // Only products that are found and purchasable are cached; Dictionary.Add throws
                // if the same bbm key is already present, as when two config entries share a bbm.
                StoreManager.storeMetaData.Add(storeConfig.products[i].bbm, product.metadata);
            }
        }
    }

    /// <summary>
    /// Only logs the reason; the controller stays null, so later buy and restore calls log Not
    /// initialized and do nothing.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    /// <summary>
    /// Takes a bbm key, not a store id; the outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productKey)
    {
        if (IsInitialized())
        {
            bool hasProductKey = false;
            // The first entry whose bbm matches wins. If no entry matches, or its platform id is
            // empty, the method returns without logging.
            for (int i = 0; i < StoreManager.storeConfig.products.Count; i++)
            {
                if (productKey == StoreManager.storeConfig.products[i].bbm)
                {
                    string p_key = string.Empty;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        p_key = StoreManager.storeConfig.products[i].android;
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer || (Application.platform == RuntimePlatform.OSXPlayer))
                    {
                        p_key = StoreManager.storeConfig.products[i].iOS;
                    }
                    else if (Application.isEditor)
                    {
                        p_key = StoreManager.storeConfig.products[i].bbm;
                    }

                    if (p_key != string.Empty)
                    {
                        productKey = p_key;
                        hasProductKey = true;
                    }
                    break;
                }
            }

            if (!hasProductKey)
            {
                return;
            }

            // At this point productKey holds the platform id registered in InitializeStore, such
            // as the android value on an Android device.
            Product product = storeController.products.WithID(productKey);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                storeController.InitiatePurchase(product);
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

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Restoring runs only on Apple platforms. Restored transactions are delivered through
        // ProcessPurchase; the callback result only reports whether the restore request succeeded.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = storeProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true;

        // CrossPlatformValidator checks the receipt signature locally against the tangle data and
        // the app bundle identifier. When the check fails it throws IAPSecurityException, and the
        // product is not applied.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase)
        {
            // Matches the purchased store id against each entry's id for the running platform; in
            // the editor that id is the bbm value.
            string curKey = args.purchasedProduct.definition.id;
            bool hasProductKey = false;
            ConfigStore.ProductKey productKey = new ConfigStore.ProductKey();
            for (int i = 0; i < StoreManager.storeConfig.products.Count; i++)
            {
                string pKey = string.Empty;
                if (Application.platform == RuntimePlatform.Android)
                {
                    pKey = StoreManager.storeConfig.products[i].android;
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer || (Application.platform == RuntimePlatform.OSXPlayer))
                {
                    pKey = StoreManager.storeConfig.products[i].iOS;
                }
                else if (Application.isEditor)
                {
                    pKey = StoreManager.storeConfig.products[i].bbm;
                }

                if (pKey == curKey)
                {
                    productKey = StoreManager.storeConfig.products[i];
                    hasProductKey = true;
                    break;
                }
            }

            if (hasProductKey)
            {
                this.applyProduct(productKey);
            }
            else
            {
                Debug.Log(string.Format("Store Purchase FAIL\nProduct ID: '{0}'", args.purchasedProduct.definition.id));
            }
        }
        // Complete is returned on every path, including rejected receipts and unmatched ids, so
        // Unity IAP treats the transaction as finished and does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    private void applyProduct(ConfigStore.ProductKey product)
    {
        // Sends the entry's bbmenc value, not its bbm or store id, with the fixed "iap" tag and
        // the constant arguments 1 and 0.
        NetworkManager.main.reqShopBuyItem("iap", 1, product.bbmenc, 0);
    }
}
