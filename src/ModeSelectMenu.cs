/*
 * Sets up the mode select screen. InitMenu initializes game services and the sound button, then
 * sends the UpdateMenu event, which UpdateMenu answers by refreshing the shop coin count and the
 * share button.
 */
using UnityEngine;

public class ModeSelectMenu : MonoBehaviour {

    public ShopButton shopButton;
    public ShareButton shareButton;
    public ShareButton disabledShareButton;
    public SoundButton soundButton;
    public ProgressManager progress;
    public GameServicesManager gameServicesManager;

    public void InitMenu()
    {
        gameServicesManager.Initialize();
        soundButton.InitState();
        DoozyUI.UIManager.SendGameEvent("UpdateMenu");
    }

    public void UpdateMenu()
    {
        UpdateShopButton();
        UpdateShareButton();
    }

    void UpdateShopButton()
    {
        shopButton.UpdateCoinsText();
    }
    void UpdateShareButton()
    {
        shareButton.UpdateScoreText();
        // Until a best score exists (bestEnemyNumber 0), the disabled share button stands in for
        // the real one.
        if (progress.bestEnemyNumber == 0)
        {
            shareButton.gameObject.SetActive(false);
            disabledShareButton.gameObject.SetActive(true);
        }
        else
        {
            shareButton.gameObject.SetActive(true);
            disabledShareButton.gameObject.SetActive(false);
        }

    }
}
