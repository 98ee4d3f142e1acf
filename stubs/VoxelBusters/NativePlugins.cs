// Stand-in for the VoxelBusters native plug-in: the store (which answers unpaid), sign-in with the
// leaderboard and achievements, alert dialogs and the share sheet. Each answer comes half a second
// later in real time, never inside the call, and what a player would see is printed. A plain
// replacement written for this project from the way the game calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins.Internal;
using VoxelBusters.NativePlugins.UI;

namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        internal const float answerDelay = 0.5f;

        public static Billing Billing { get; private set; }
        public static GameServices GameServices { get; private set; }
        public static NativeUI UI { get; private set; }
        public static Sharing Sharing { get; private set; }

        internal static void Reset()
        {
            Billing = new Billing();
            GameServices = new GameServices();
            UI = new NativeUI();
            Sharing = new Sharing();
            Billing.ClearEvents();
        }
    }

    /// <summary>
    /// The project's plug-in settings.
    /// </summary>
    public static class NPSettings
    {
        public static BillingSettings Billing { get; } = new BillingSettings();
        public static GameServicesSettings GameServices { get; } = new GameServicesSettings();
    }

    public class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];
    }

    public class GameServicesSettings
    {
        public string[] LeaderboardIDs = new string[0];
        public string[] AchievementIDs = new string[0];
    }

    public class BillingProduct
    {
        public string ProductIdentifier { get; set; }
        public float Price { get; set; }
        public string CurrencyCode { get; set; }
    }

    public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED }

    public enum eBillingTransactionVerificationState { NOT_CHECKED, SUCCESS }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
    }

    /// <summary>
    /// Nothing is ever paid: a purchase answers unpaid and nothing is owned, unless a test's own
    /// call makes a product owned.
    /// </summary>
    public class Billing
    {
        public delegate void RequestForBillingProductsCompletion(BillingProduct[] products, string error);
        public delegate void BuyProductCompletion(BillingTransaction transaction);
        public delegate void RestoreCompletedTransactionsCompletion(BillingTransaction[] transactions, string error);

        public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;
        public static event BuyProductCompletion DidFinishProductPurchaseEvent;
        public static event RestoreCompletedTransactionsCompletion DidFinishRestoringPurchasesEvent;

        BillingProduct[] storeProducts = new BillingProduct[0];
        readonly HashSet<string> owned = new HashSet<string>();

        internal static void ClearEvents()
        {
            DidFinishRequestForBillingProductsEvent = null;
            DidFinishProductPurchaseEvent = null;
            DidFinishRestoringPurchasesEvent = null;
        }

        internal void OwnProductForTest(string productIdentifier)
        {
            owned.Add(productIdentifier);
        }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            // The products are stored and answered as given, so the price and currency shown are
            // the caller's own settings, not details fetched from a store.
            Host.Later(NPBinding.answerDelay, () =>
            {
                storeProducts = products;
                DidFinishRequestForBillingProductsEvent?.Invoke(products, null);
            });
        }

        public BillingProduct GetStoreProduct(string productIdentifier)
        {
            return storeProducts.FirstOrDefault(product => product.ProductIdentifier == productIdentifier);
        }

        public bool IsProductPurchased(BillingProduct product)
        {
            return owned.Contains(product.ProductIdentifier);
        }

        public void BuyProduct(BillingProduct product)
        {
            Host.Print("store: buy " + product.ProductIdentifier + " for " + product.Price + " " + product.CurrencyCode + ": not paid");
            Host.Later(NPBinding.answerDelay, () => DidFinishProductPurchaseEvent?.Invoke(new BillingTransaction
            {
                ProductIdentifier = product.ProductIdentifier,
                TransactionState = eBillingTransactionState.FAILED,
                VerificationState = eBillingTransactionVerificationState.NOT_CHECKED
            }));
        }

        public void RestoreCompletedTransactions()
        {
            var restored = owned.Select(id => new BillingTransaction
            {
                ProductIdentifier = id,
                TransactionState = eBillingTransactionState.RESTORED,
                VerificationState = eBillingTransactionVerificationState.SUCCESS
            }).ToArray();
            Host.Later(NPBinding.answerDelay, () => DidFinishRestoringPurchasesEvent?.Invoke(restored, null));
        }
    }

    public class AchievementDescription
    {
        public string Identifier { get; set; }
    }

    public enum eLeaderboardTimeScope { ALL_TIME }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Sign-in always succeeds here, half a second later, with no account screen and no failure
        /// path.
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            Host.Later(NPBinding.answerDelay, () =>
            {
                IsAuthenticated = true;
                Host.Print("game services: signed in");
                onCompletion(true, null);
            });
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            Host.Later(NPBinding.answerDelay, () =>
            {
                IsAuthenticated = false;
                Host.Print("game services: signed out");
                onCompletion(true, null);
            });
        }
    }

    /// <summary>
    /// Keeps the best score of each leaderboard and the progress of each achievement of the
    /// project's settings; a signed-out user or an unknown ID is refused.
    /// </summary>
    public class GameServices
    {
        public LocalUser LocalUser { get; } = new LocalUser();

        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        /// <summary>
        /// A fixed true here, whatever the device or sign-in state.
        /// </summary>
        public bool IsAvailable() => true;

        void Report<T>(Dictionary<string, T> kept, string[] known, string id, T value, Func<T, T, T> keep, Action<bool, string> onCompletion)
        {
            bool accepted = LocalUser.IsAuthenticated && known.Contains(id);
            if (accepted)
                kept[id] = kept.TryGetValue(id, out T old) ? keep(old, value) : value;
            Host.Later(NPBinding.answerDelay, () => onCompletion(accepted, accepted ? null : "not signed in or unknown ID " + id));
        }

        public void ReportScoreWithGlobalID(string id, long score, Action<bool, string> onCompletion)
        {
            Report(scores, NPSettings.GameServices.LeaderboardIDs, id, score, Math.Max, onCompletion);
        }

        public void ReportProgressWithGlobalID(string id, double progressPercentage, Action<bool, string> onCompletion)
        {
            Report(progress, NPSettings.GameServices.AchievementIDs, id, progressPercentage, Math.Max, onCompletion);
        }

        /// <summary>
        /// No leaderboard screen opens; the kept best score is printed instead, and timeScope is
        /// ignored.
        /// </summary>
        public void ShowLeaderboardUIWithGlobalID(string id, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            Host.Print("leaderboard " + id + ": " + (scores.TryGetValue(id, out long score) ? score.ToString() : "no score"));
            Host.Later(NPBinding.answerDelay, () => onCompletion(null));
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            Host.Print("achievements: " + string.Join(", ", NPSettings.GameServices.AchievementIDs.Select(id =>
                id + " " + (progress.TryGetValue(id, out double done) ? done : 0) + "%")));
            Host.Later(NPBinding.answerDelay, () => onCompletion(null));
        }

        public void LoadAchievementDescriptions(Action<AchievementDescription[], string> onCompletion)
        {
            var descriptions = NPSettings.GameServices.AchievementIDs.Select(id => new AchievementDescription { Identifier = id }).ToArray();
            Host.Later(NPBinding.answerDelay, () => onCompletion(descriptions, null));
        }
    }

    public enum eShareResult { CLOSED }

    public class ShareSheet
    {
        public string Text { get; set; }

        internal Texture2D image;

        public void AttachImage(Texture2D texture)
        {
            image = texture;
        }
    }
}

namespace VoxelBusters.NativePlugins.UI
{
    public class NativeUI
    {
        /// <summary>
        /// The player reads the alert and presses its one button.
        /// </summary>
        public void ShowAlertDialogWithSingleButton(string title, string message, string button, Action<string> onCompletion)
        {
            Host.Print("alert: " + title + " / " + message + " [" + button + "]");
            // The callback always gets the button's own text, as if it had been pressed.
            Host.Later(NPBinding.answerDelay, () => onCompletion(button));
        }

        /// <summary>
        /// An empty body: the stub keeps no touch position, so the call has no effect.
        /// </summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }
}

namespace VoxelBusters.NativePlugins.Internal
{
    public class Sharing
    {
        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
        {
            // No share sheet opens; the text and the image size are printed, and the answer is
            // always CLOSED, whatever a player would do.
            Host.Print("share sheet: " + sheet.Text + (sheet.image != null ? " with image " + sheet.image.width + "x" + sheet.image.height : ""));
            Host.Later(NPBinding.answerDelay, () => onCompletion(eShareResult.CLOSED));
        }
    }
}

namespace VoxelBusters.Utility
{
    /// <summary>
    /// The plug-in's helper namespace, which the game names; nothing in it is called.
    /// </summary>
    internal static class Namespace
    {
    }
}
