/*
 * Runs the character shop and the no-ads purchase panel. InitMenu clamps the challenge index,
 * loads the character, retries billing and broadcasts "UpdateMenu". UpdateMenu then refreshes
 * coins, arrows and the lock/select buttons for the character on display. Unlocks spend saved
 * coins, rewarded videos add coins, and BillingManager drives the purchase widget through the
 * Show* methods. shopOpenedFromMainMenu, set by the two OnOpened methods, picks which stats events
 * are sent.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using VoxelBusters.NativePlugins;

public class ShopMenu : MonoBehaviour
{
	public Gameplay gameplay;
	public ProgressManager progress;
	public Characters characters;
	public CharactersManager charactersManager;
	public ArrowShopButton leftButton;
	public ArrowShopButton rightButton;
	public GameObject unlockButton;
	public GameObject lockedButton;
	public GameObject selectButton;
	public GameObject selectedButton;
	public CoinsWidget coinsWidget;
	public Text unlockPriceText;
	public Text lockedPriceText;
	public BillingManager billingManager;
	public GameObject purchaseButton;
	public GameObject purchaseDisabledButton;
	public GameObject messageWidget;
	public GameObject restorePurchaseButton;
	public Text purchaseButtonText;
	public Text purchaseDisabledButtonText;
	public Text messageText;
	public bool shopOpenedFromMainMenu = false;


	public void InitMenu ()
	{
		// The challenge index is kept at or below the best one reached, so an index of 7 with a
		// best of 4 becomes 4.
		gameplay.challengeIndex = Mathf.Min (gameplay.challengeIndex, progress.bestChallengeIndex);
		characters.InitCharacter ();
		// The restore-purchases button is hidden on Android and shown elsewhere.
		restorePurchaseButton.SetActive (Application.platform != RuntimePlatform.Android);
		billingManager.RepeatRequestIfNeeded ();
		UIManager.SendGameEvent ("UpdateMenu");
		SendNoAdsImpressionStats ();
	}

	public void UpdateMenu ()
	{
		UpdateCoinsNumber ();
		UpdateArrowButtons ();
		UpdateCharacterButtons ();
		characters.UpdateActiveCharacter ();
	}

	private void UpdateCoinsNumber ()
	{
		coinsWidget.UpdateCoinsText ();
	}

	private void UpdateArrowButtons ()
	{
		leftButton.UpdateState ();
		rightButton.UpdateState ();
	}

	/// <summary>
	/// Exactly one of the four buttons is active. An unlocked character shows Selected if it is the
	/// chosen one and Select otherwise. A locked one shows Unlock when coins cover the price and
	/// Locked otherwise, so 150 coins against a price of 200 shows Locked with "200".
	/// </summary>
	private void UpdateCharacterButtons ()
	{
		int currentCharacterIndex = characters.activeCharacterIndex;
		if (charactersManager.IsCharacterUnlocked (currentCharacterIndex)) {
			if (currentCharacterIndex == charactersManager.GetSelectedCharacterIndex ()) {
				selectButton.SetActive (false);
				selectedButton.SetActive (true);
			}
			else {
				selectButton.SetActive (true);
				selectedButton.SetActive (false);
			}
			unlockButton.SetActive (false);
			lockedButton.SetActive (false);
		}
		else {
			int oldPrice = charactersManager.characterPrices [currentCharacterIndex];
			if (progress.coinsNumber < oldPrice) {
				unlockButton.SetActive (false);
				lockedButton.SetActive (true);
				lockedPriceText.text = oldPrice.ToString ();
			}
			else {
				unlockButton.SetActive (true);
				lockedButton.SetActive (false);
				unlockPriceText.text = oldPrice.ToString ();
			}
			selectButton.SetActive (false);
			selectedButton.SetActive (false);
		}
	}

	public void OnUnlockButtonClick ()
	{
		int activeCharacterIndex = characters.activeCharacterIndex;
		// Lock state and price are checked again on click, so a stale Unlock button can neither
		// spend coins nor unlock twice.
		if (!charactersManager.IsCharacterUnlocked (activeCharacterIndex)) {
			int oldCoinsNumber = progress.coinsNumber;
			int oldPrice = charactersManager.characterPrices [activeCharacterIndex];
			if (oldCoinsNumber >= oldPrice) {
				if (shopOpenedFromMainMenu) {
					// Stats receive the character index minus one.
					GameStats.CharacterPurchasedFromModes (activeCharacterIndex - 1, oldPrice);
				}
				else {
					GameStats.CharacterPurchasedFromChallenges (activeCharacterIndex - 1, oldPrice);
				}
				// With 300 coins and a price of 200, 100 is saved before the character is unlocked
				// and selected.
				progress.SaveCoinsNumber (oldCoinsNumber - oldPrice);
				charactersManager.UnlockCharacter (activeCharacterIndex);
				charactersManager.SetSelectedCharacterIndex (characters.activeCharacterIndex);
				UIManager.SendGameEvent ("UpdateMenu");
				UIAnimator.PlaySound ("CharacterUnlock");
			}
		}
	}

	public void OnSelectButtonClick ()
	{
		int activeCharacterIndex = characters.activeCharacterIndex;
		if (charactersManager.IsCharacterUnlocked (activeCharacterIndex)) {
			charactersManager.SetSelectedCharacterIndex (characters.activeCharacterIndex);
			UIManager.SendGameEvent ("UpdateMenu");
		}
	}

	public void OnEarnButtonClick ()
	{
		// When no rewarded video is ready, only an alert is shown; its callback does nothing.
		if (!PublishingService.Instance.IsRewardedVideoReady ()) {
			NPBinding.UI.ShowAlertDialogWithSingleButton ("Ads not available", "Check your Internet connection or try later!", "Ok", (string _buttonPressed) => {
				return;
			});
		}
		else {
			PublishingService.Instance.ShowRewardedVideo ((bool isSuccess) => {
				if (isSuccess) {
					// A completed video adds 50 coins, and the menu refresh and sound follow 0.7 s
					// later.
					progress.SaveCoinsNumber (progress.coinsNumber + 50);
					GameStats.ShopComplete ();
					Invoke ("UpdateMenuOnCoinsChanged", 0.7f);
				}
			});
		}
	}

	public void ShowPurchaseLoading ()
	{
		purchaseDisabledButtonText.text = "LOADING...";
		ShowPurchaseDisabledButton ();
		ShowRestorePurchaseButton ();
	}

	public void ShowPurchaseAvailable (string price)
	{
		purchaseButtonText.text = "FOR " + price;
		ShowPurchaseButton ();
		ShowRestorePurchaseButton ();
		SendNoAdsImpressionStatsIfMenuAlreadyExist ();
	}

	public void ShowPurchaseProcessing ()
	{
		purchaseDisabledButtonText.text = "PROCESSING...";
		ShowPurchaseDisabledButton ();
		ShowRestorePurchaseButton ();
	}

	public void ShowPurchaseMade ()
	{
		messageText.text = "THANKS FOR YOUR\nPURCHASE!";
		ShowMessageText ();
		HideRestorePurchaseButton ();
	}

	public void ShowPurchaseAlreadyMade ()
	{
		messageText.text = "ALREADY PURCHASED.\nTHANKS AGAIN!";
		ShowMessageText ();
		HideRestorePurchaseButton ();
	}

	/// <summary>
	/// ShowPurchaseDisabledButton, ShowPurchaseButton and ShowMessageText each activate one of the
	/// three purchase widgets and hide the other two.
	/// </summary>
	private void ShowPurchaseDisabledButton ()
	{
		purchaseDisabledButton.SetActive (true);
		purchaseButton.SetActive (false);
		messageWidget.SetActive (false);
	}

	private void ShowPurchaseButton ()
	{
		purchaseDisabledButton.SetActive (false);
		purchaseButton.SetActive (true);
		messageWidget.SetActive (false);
	}	

	private void ShowMessageText ()
	{
		purchaseDisabledButton.SetActive (false);
		purchaseButton.SetActive (false);
		messageWidget.SetActive (true);
	}

	private void ShowRestorePurchaseButton ()
	{
		// Restore visibility is changed only off Android, so on Android the button stays as
		// InitMenu left it.
		if (Application.platform != RuntimePlatform.Android) {
			restorePurchaseButton.SetActive (true);
		}
	}

	private void HideRestorePurchaseButton ()
	{
		if (Application.platform != RuntimePlatform.Android) {
			restorePurchaseButton.SetActive (false);
		}
	}

	public void OnPurchaseDisabledButtonClick ()
	{
		NPBinding.UI.ShowAlertDialogWithSingleButton ("Purchase not available", "Check your Internet connection or try later!", "Ok", (string _buttonPressed) => {
			return;
		});
		// Each tap on the disabled button also retries the billing request.
		billingManager.RepeatRequestIfNeeded ();
	}

	public void OnPurchaseButtonClick ()
	{
		if (shopOpenedFromMainMenu) {
			GameStats.NoAdsFromModes ();
		}
		else {
			GameStats.NoAdsFromChallenges ();
		}
		billingManager.BuyPurchase ();
	}

	public void OnPurchaseMade ()
	{
		UpdateMenuOnCoinsChanged ();
	}

	public void UpdateMenuOnCoinsChanged ()
	{
		UIManager.SendGameEvent ("UpdateMenu");
		UIAnimator.PlaySound ("AddCoins");
	}

	public void OnRestoreButtonClick ()
	{
		if (Application.platform != RuntimePlatform.Android) {
			billingManager.RestoreCompletedTransactions ();
		}
	}

	public void OnOpenedFromMainMenu ()
	{
		// The mode is set both on this menu and on the static BillingManager field.
		BillingManager.shopOpenedFromMainMenu = shopOpenedFromMainMenu = true;
	}

	public void OnOpenedFromChallengesMenu ()
	{
		BillingManager.shopOpenedFromMainMenu = shopOpenedFromMainMenu = false;
	}

	public void SendNoAdsImpressionStats ()
	{
		// Impressions count only while the no-ads purchase is in the available state.
		if (BillingManager.purchaseState == BillingManager.PurchaseState.available) {
			if (shopOpenedFromMainMenu) {
				GameStats.NoAdsImpressionFromModes ();
			}
			else {
				GameStats.NoAdsImpressionFromChallenges ();
			}
		}
	}

	public void SendNoAdsImpressionStatsIfMenuAlreadyExist ()
	{
		// When the price arrives after the shop is already visible, the impression is counted
		// here; otherwise InitMenu counts it when the shop opens.
		if (GetComponent<UIElement>().isVisible) {
			SendNoAdsImpressionStats ();
		}
	}
}
