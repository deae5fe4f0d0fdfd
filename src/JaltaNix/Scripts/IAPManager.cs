/*
 * Registers three non-consumable products with Unity IAP on Start, shows their localised prices
 * once the store reports back, and starts purchases from a product ID suffix. When the store
 * delivers a purchase, ProcessPurchase checks the receipt with the cross-platform validator, then
 * stores an unlock flag in PlayerPrefs and swaps the matching UI. EnableOfflinePurchases reapplies
 * those swaps from the saved flags alone. Buying and restoring need OnInitialized to have stored
 * the controller and extension provider first.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;


public class IAPManager : MonoBehaviour, IStoreListener
{
    private GameManager gm;
    private IStoreController controller;
    private IExtensionProvider extensions;

    private const string gameID = "blockslide";


    /// <summary>
    /// Each skin pairs a purchase button, shown until owned, with a normal button; both
    /// ProcessPurchase and EnableOfflinePurchases swap the two.
    /// </summary>
    public Button midnightPurchaseButton;
    public Button midnightNormalButton;
    public TextMeshProUGUI midnightLocalisedPrice;

    public Button AutumnPurchaseButton;
    public Button autumnNormalButton;
    public TextMeshProUGUI autumnLocalisedPrice;

    public Text adsLocalisedPrice;
    public Button adsGroupButton;

    public void Start ()
    {
        InitializePurchasing();
    }

    public void InitializePurchasing ()
    {
        // Stops the products being registered a second time once the store is ready.
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // These IDs must match the store listings and the strings used in OnInitialized and
        // ProcessPurchase.
        builder.AddProduct("blockslide_midnightskin", ProductType.NonConsumable);
        builder.AddProduct("blockslide_autumnskin", ProductType.NonConsumable);
        builder.AddProduct("blockslide_removeads", ProductType.NonConsumable);

        // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed on
        // this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return controller != null && extensions != null;
    }


    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP: Initialized successfully");

        this.controller = controller;
        this.extensions = extensions;

        // Each ID here was registered in InitializePurchasing, and its metadata is read from the
        // lookup without a null check.
        midnightLocalisedPrice.text = controller.products.WithID("blockslide_midnightskin").metadata.localizedPriceString;
        autumnLocalisedPrice.text = controller.products.WithID("blockslide_autumnskin").metadata.localizedPriceString;
        adsLocalisedPrice.text = controller.products.WithID("blockslide_removeads").metadata.localizedPriceString;
    }

    public void OnInitializeFailed (InitializationFailureReason error)
    {
        // Only logs; controller stays null, so BuyProductID and RestorePurchases keep reporting
        // not initialized.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void BuyProductID (string productId)
    {
        // Callers pass only the suffix: "_autumnskin" becomes "blockslide_autumnskin", one of the
        // registered IDs.
        productId = gameID + productId;
        if (IsInitialized())
        {
            Product product = controller.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                controller.InitiatePurchase(product);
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

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Checks receipts locally against the Google Play and Apple tangle data for this app's
        // bundle identifier.
        var cValidator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
            UnityEngine.Purchasing.Security.AppleTangle.Data(), Application.identifier);

        bool validPurchase = true;

        try
        {
            var result = cValidator.Validate(e.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            // Any receipt entry naming a different product than the one delivered rejects the
            // whole purchase.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if(productReceipt.productID != e.purchasedProduct.definition.id)
                {
                    Debug.Log("Invalid receipt data");
                    validPurchase = false;
                }
            }
        }
        catch (IAPSecurityException)
        {
            // Malformed or badly signed receipts end up here; other exception types are not
            // caught.
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase)
        { 
            switch (e.purchasedProduct.definition.id)
            {
                case "blockslide_midnightskin":
                    
                    PlayerPrefs.SetInt("midnight", 1); // if 1 has been purchased.

                    midnightPurchaseButton.gameObject.SetActive(false);
                    midnightNormalButton.gameObject.SetActive(true);
                    break;

                case "blockslide_autumnskin":
                    PlayerPrefs.SetInt("autumn", 1);
                    AutumnPurchaseButton.gameObject.SetActive(false);
                    autumnNormalButton.gameObject.SetActive(true);
                    break;
                case "blockslide_removeads":
                    PlayerPrefs.SetInt("ads", 1);
                    adsGroupButton.gameObject.SetActive(false);

                    // Needs an AdManager on this same GameObject.
                    GetComponent<AdManager>().adsDisabled = true;
                    break;
            }        
        }

        // Returned whether or not the receipt passed, so the store treats the transaction as
        // finished either way.
        return PurchaseProcessingResult.Complete;
    }

    public void EnableOfflinePurchases()
    {
        // Only the key's presence is checked, so any stored value counts as owned.
        if (PlayerPrefs.HasKey("midnight"))
        {
            midnightPurchaseButton.gameObject.SetActive(false);
            midnightNormalButton.gameObject.SetActive(true);
        }

        if (PlayerPrefs.HasKey("autumn"))
        {
            AutumnPurchaseButton.gameObject.SetActive(false);
            autumnNormalButton.gameObject.SetActive(true);
        }

        if(PlayerPrefs.HasKey("ads"))
        {
            adsGroupButton.gameObject.SetActive(false);

            GetComponent<AdManager>().adsDisabled = true;
        }
    }

    public void OnPurchaseFailed (Product p, PurchaseFailureReason r)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", p.definition.storeSpecificId, r));
    }


    public void RestorePurchases ()
    {
        // If we haven't set up the Unity Purchasing reference
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is only supported on Apple platforms here; elsewhere the call just logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.OSXPlayer ||
           Application.platform == RuntimePlatform.tvOS)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(OnTransactionsRestored);
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored " + success);

    }

}
