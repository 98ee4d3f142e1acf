/*
 * Drives the challenge select screen. InitMenu sets up services, sound and the play-button
 * character, then sends the UpdateMenu event. UpdateMenu handles that event by refreshing the
 * buttons, colors and text from Gameplay and ProgressManager. If Gameplay.unlockBestChallenge is
 * set, a refresh runs after 0.7 seconds that clears the flag, reapplies the challenge settings and
 * plays the unlock sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class ChallengeSelectMenu : MonoBehaviour {
    public Gameplay gameplay;
    public ColorSchemes colorSchemes;
    public ProgressManager progress;
    public GameServicesManager gameServicesManager;

    public Colorizer playButtonColorizer;
    public Colorizer titleTextColorizer;
    public Colorizer homeButtonColorizer;

    public Text titleText;
    public Text descriptionText;
    public GameObject homeButtonObject;

    public UIButton playButtonElement;

    public Characters playButtonCharacters;

    public ShopButton shopButton;
    public ShareButton shareButton;
    public ShareButton disabledShareButton;
    public SoundButton soundButton;

    public GameObject achievementsButtonObject;
    public GameObject gameServicesButtonObject;

    public void InitMenu()
    {
        SetAchievementsOrGameServicesButton();
        gameServicesManager.Initialize();
        soundButton.InitState();
        playButtonCharacters.InitCharacter();
        UIManager.SendGameEvent("UpdateMenu");
        UnlockBestChallenge();
    }

    public void UpdateMenu()
    {
        UpdateHomeButton();
        UpdatePlayButton();
        UpdateShopButton();
        UpdateShareButton();
        UpdateColors();
        UpdateText();
    }

    void SetAchievementsOrGameServicesButton()
    {
        // The achievements object is always hidden here, and the game services object is shown in
        // its place.
        achievementsButtonObject.SetActive(false);
        gameServicesButtonObject.SetActive(true);
    }

    void UpdateHomeButton()
    {
        // The home button appears only after a challenge beyond the first has been reached.
        homeButtonObject.SetActive(progress.bestChallengeIndex > 1);
    }

    void UpdatePlayButton()
    {
        // A locked challenge shows the lock character and blocks clicks on play.
        if (gameplay.challengeLocked)
        {
            playButtonElement.DisableButtonClicks();
            playButtonCharacters.ActivateLockCharacter();
        }
        else
        {
            playButtonElement.EnableButtonClicks();
            playButtonCharacters.ActivateSelectedCharacter();
        }
    }

    void UpdateShopButton()
    {
        shopButton.UpdateCoinsText();
    }

    void UpdateShareButton()
    {
        shareButton.UpdateScoreText();
        // With no best score yet (bestEnemyNumber 0), a disabled share button replaces the real
        // one.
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

    void UpdateColors()
    {
        playButtonColorizer.ChangeColorAndIndex(gameplay.colorIndex, true);
        titleTextColorizer.ChangeColorAndIndex(gameplay.colorIndex, true);
        homeButtonColorizer.ChangeColorAndIndex(gameplay.colorIndex, true);
    }

    void UpdateText()
    {
        titleText.text = colorSchemes.GetName(gameplay.challengeIndex);
        descriptionText.text = GetDescription();
    }

    string GetDescription()
    {
        // Challenge 1 has no description. Other challenges read, for example, "12 PIXELS" when
        // enemyNumber is 12.
        if (gameplay.challengeIndex == 1)
            return string.Empty;

        return gameplay.enemyNumber + " PIXELS";
    }

    void UnlockBestChallenge()
    {
        if (Gameplay.unlockBestChallenge){
            // Invoke finds the method by its name string, so renaming UpdateMenuAfterUnlock stops
            // this call without any error.
            Invoke("UpdateMenuAfterUnlock",0.7f);
        }
    }

    void UpdateMenuAfterUnlock()
    {
        // Cleared first so that Colorizer's maxByProgress branch shows the best challenge's color
        // when the colors are reapplied.
        Gameplay.unlockBestChallenge = false;
        gameplay.SetChallengeSettings();
        UpdateMenu();
        DoozyUI.UIAnimator.PlaySound("CharacterUnlock");
    }
}
