/*
 * Sells a single store product whose grant adds 5000 coins, saves a PlayerPrefs flag and turns ads
 * off for good. Start reads the saved flag and asks the store for the product list only while
 * still loading. The product answer stores the first product, marks it available and starts a
 * restore. Purchase, restore and already-owned paths all grant rewards through MakePurchase,
 * guarded so it runs once. The static purchaseState is shared by every instance, and each change
 * is pushed to shopMenu through ShowPurchaseState.
 */
using DoozyUI;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

public class BillingManager : MonoBehaviour
{
    /// <summary>
    /// Loading lasts until a product with a price arrives, processing covers a running store
    /// purchase, made means bought now or saved earlier, and alreadyMade means the store reported
    /// an earlier ownership.
    /// </summary>
    public enum PurchaseState
    {
        loading,
        available,
        processing,
        made,
        alreadyMade
    }

    /// <summary>
    /// Static, so the state outlives a single instance; Start turns a leftover alreadyMade into
    /// made.
    /// </summary>
    public static PurchaseState purchaseState = PurchaseState.loading;

    /// <summary>
    /// First product from the store answer; ShowPurchaseAvailable reads its price and currency, so
    /// it must be set before the state becomes available.
    /// </summary>
    public static BillingProduct billingProduct;

    public ShopMenu shopMenu;
    public ProgressManager progress;

    /// <summary>
    /// Blocks a second product request while one is pending; it is cleared when any answer arrives,
    /// success or not.
    /// </summary>
    private bool isWaitingRequestAnswer;

    public static bool shopOpenedFromMainMenu;

    public static bool IsNoAds()
    {
        return IsPurchaseMade();
    }

    public void OnNoAdsPurchasedOrRestored()
    {
        PublishingService.Instance.DisableAdsPermanently();
    }

    void Start()
    {
        // A saved flag also lifts loading to made, so no product request is sent once the purchase
        // is recorded.
        if (purchaseState == PurchaseState.alreadyMade)
        {
            purchaseState = PurchaseState.made;
        }
        if (IsPurchaseMade())
        {
            purchaseState = PurchaseState.made;
        }
        ShowPurchaseState();

        if (purchaseState == PurchaseState.loading)
        {
            RequestBillingProducts();
        }
    }

    /// <summary>
    /// Retry point that sends a request only while still loading and none is pending, such as after
    /// a failed answer.
    /// </summary>
    public void RepeatRequestIfNeeded()
    {
        if (purchaseState == PurchaseState.loading && !isWaitingRequestAnswer)
        {
            RequestBillingProducts();
        }
    }

    void RequestBillingProducts()
    {
        isWaitingRequestAnswer = true;
        NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
    }

    void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
    {
        // An error, an empty list or a null first entry leaves the state at loading, so a later
        // retry can run.
        if (_error == null && _regProductsList != null && _regProductsList.Length > 0 && _regProductsList[0] != null)
        {
            billingProduct = _regProductsList[0];
            purchaseState = PurchaseState.available;
            ShowPurchaseState();

            // Once the price is known, earlier transactions are restored; a restored one moves the
            // state to alreadyMade.
            RestoreCompletedTransactions();
        }

        isWaitingRequestAnswer = false;
    }

    public void BuyPurchase()
    {
        // Calls in any other state do nothing, so taps during loading, processing or after buying
        // are ignored.
        if (purchaseState == PurchaseState.available)
        {
            BuyItem(billingProduct);
        }
    }

    void BuyItem(BillingProduct _product)
    {
        // If the store already reports ownership, rewards are granted without a new transaction.
        if (NPBinding.Billing.IsProductPurchased(_product))
        {
            if (purchaseState != PurchaseState.made && purchaseState != PurchaseState.alreadyMade)
            {
                MakePurchase();
                purchaseState = PurchaseState.alreadyMade;
                ShowPurchaseState();
            }
        }
        else
        {
            NPBinding.Billing.BuyProduct(_product);

            purchaseState = PurchaseState.processing;
            ShowPurchaseState();
        }
    }

    void OnDidFinishTransaction(BillingTransaction _transaction)
    {
        // Only a verified transaction in PURCHASED state counts; anything else, including null,
        // shows an alert and returns to available so the user can retry.
        if (_transaction != null && _transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS
            && _transaction.TransactionState == eBillingTransactionState.PURCHASED)
        {
            // Keeps coins from being granted twice when a transaction arrives after a restore or
            // an earlier grant.
            if (purchaseState != PurchaseState.made && purchaseState != PurchaseState.alreadyMade)
            {
                BillingProduct billingProduct = NPBinding.Billing.GetStoreProduct(_transaction.ProductIdentifier);
                if (billingProduct != null)
                {
                    PublishingService.Instance.ReportPurchase(billingProduct.Price.ToString(), billingProduct.CurrencyCode);
                }

                MakePurchase();
                purchaseState = PurchaseState.made;
                ShowPurchaseState();
            }
        }
        else
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase failed", "Check your Internet connection or try later!", "Ok", delegate (string _buttonPressed) { });
            UIAnimator.PlaySound("ButtonClickCancel");

            purchaseState = PurchaseState.available;
            ShowPurchaseState();
        }
    }

    void SendStatsPurchseDone()
    {
        if (shopOpenedFromMainMenu)
        {
            GameStats.NoAdsCompletedFromModes();
        }
        else
        {
            GameStats.NoAdsCompletedFromChallenges();
        }
    }

    /// <summary>
    /// Callers set purchaseState after this returns.
    /// </summary>
    void MakePurchase()
    {
        SendStatsPurchseDone();

        // Example: 1200 coins become 6200.
        progress.SaveCoinsNumber(progress.coinsNumber + 5000);
        SetPurchaseMade();
        shopMenu.OnPurchaseMade();
        OnNoAdsPurchasedOrRestored();
    }

    public void RestoreCompletedTransactions()
    {
        NPBinding.Billing.RestoreCompletedTransactions();
    }

    void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
    {
        // Only the first restored transaction is checked; an error or an empty list changes
        // nothing.
        if (_transactions != null && _transactions.Length > 0 && _transactions[0] != null
            && _transactions[0].VerificationState == eBillingTransactionVerificationState.SUCCESS
            && _transactions[0].TransactionState == eBillingTransactionState.RESTORED)
        {
            if (purchaseState != PurchaseState.made && purchaseState != PurchaseState.alreadyMade)
            {
                MakePurchase();
                purchaseState = PurchaseState.alreadyMade;
                ShowPurchaseState();
            }
        }
    }

    void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
    }

    void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
    }

    void ShowPurchaseState()
    {
        switch (purchaseState)
        {
            case PurchaseState.loading:
                ShowPurchaseLoading();
                break;
            case PurchaseState.available:
                ShowPurchaseAvailable();
                break;
            case PurchaseState.processing:
                ShowPurchaseProcessing();
                break;
            case PurchaseState.made:
                ShowPurchaseMade();
                break;
            case PurchaseState.alreadyMade:
                ShowPurchaseAlreadyMade();
                break;
        }
    }

    void ShowPurchaseLoading()
    {
        shopMenu.ShowPurchaseLoading();
    }

    void ShowPurchaseAvailable()
    {
        string text = billingProduct.Price + " " + billingProduct.CurrencyCode;
        shopMenu.ShowPurchaseAvailable(text);
    }

    void ShowPurchaseProcessing()
    {
        shopMenu.ShowPurchaseProcessing();
    }

    void ShowPurchaseMade()
    {
        shopMenu.ShowPurchaseMade();
    }

    void ShowPurchaseAlreadyMade()
    {
        shopMenu.ShowPurchaseAlreadyMade();
    }

    public static bool IsPurchaseMade()
    {
        // A missing key means not bought; any positive stored value means bought.
        if (PlayerPrefs.HasKey(GetKey()))
        {
            return PlayerPrefs.GetInt(GetKey()) > 0;
        }

        return false;
    }

    public static void SetPurchaseMade()
    {
        PlayerPrefs.SetInt(GetKey(), 1);
    }

    static string GetKey()
    {
        // debugSuffix is appended, so a different suffix reads and writes a separate flag.
        return "com.norsano.nopixels.noads" + ProgressManager.debugSuffix;
    }
}
