/*
 * Maps the Android back key to the back action of whichever menu is current. Each menu records
 * itself through one of the Set...Menu methods. A back press then triggers that menu's back
 * UIButton, pauses live gameplay, or opens the quit dialog. While the quit dialog is open,
 * isQuitAppMenu overrides the stored state.
 */
using UnityEngine;
using DoozyUI;

public class AndroidBackButton : MonoBehaviour
{
    public ProgressManager progressManger;
    public Gameplay gameplay;

    public UIButton challengeSelectBackButton;
    public UIButton shopBackButton;
    public UIButton gameplayBackButton;
    public UIButton pauseBackButton;
    public UIButton secondChanceBackButton;
    public UIButton continueBackButton;
    public UIButton rateAppBackButton;

    public UIButton returnButton;

    public enum MenuState
    {
        undefined,
        modeSelectMenu,
        challengeSelectMenu,
        shopMenu,
        gameplayOrPauseMenu,
        secondChanceMenu,
        continueMenu,
        rateAppMenu
    }

    /// <summary>
    /// Stays undefined until a menu calls its setter, and back presses are ignored while it is
    /// undefined.
    /// </summary>
    private MenuState menuState;

    public bool isQuitAppMenu;

    void Update()
    {
        // Unity reports the Android back key as Escape, and the platform check keeps this from
        // running elsewhere.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonClick();
        }

    }

    void OnBackButtonClick()
    {
        // This is checked before the switch so that a second back press closes the quit dialog
        // instead of reopening it.
        if (isQuitAppMenu)
        {
            returnButton.ExecuteButtonClick();
            return;
        }

        switch (menuState)
        {
            case MenuState.modeSelectMenu:
                ShowQuitAppMenu();
                break;


            case MenuState.challengeSelectMenu:
                // This matches ChallengeSelectMenu, which shows its home button only when
                // bestChallengeIndex is above 1. Otherwise this menu is the root and back asks to
                // quit.
                if (progressManger.bestChallengeIndex > 1)
                {
                    challengeSelectBackButton.ExecuteButtonClick();
                }
                else
                {
                    ShowQuitAppMenu();
                }

                break;


            case MenuState.shopMenu:
                shopBackButton.ExecuteButtonClick();
                break;

            case MenuState.gameplayOrPauseMenu:
                // In play, the press pauses the game with a click sound. In pause, it triggers the
                // pause menu's back button. Any other gameplay state is ignored.
                if (gameplay.state == Gameplay.State.play)
                {
                    UIAnimator.PlaySound("ButtonClick");
                    gameplay.OnPauseButtonClick();
                }
                else if (gameplay.state == Gameplay.State.pause)
                {
                    pauseBackButton.ExecuteButtonClick();
                }
                break;

            case MenuState.secondChanceMenu:
                secondChanceBackButton.ExecuteButtonClick();
                break;
            case MenuState.continueMenu:
                continueBackButton.ExecuteButtonClick();
                break;
            case MenuState.rateAppMenu:
                rateAppBackButton.ExecuteButtonClick();
                break;
            case MenuState.undefined:
                break;
        }
    }

    void ShowQuitAppMenu()
    {
        // Set first so that the next back press goes to returnButton.
        isQuitAppMenu = true;
        UIAnimator.PlaySound("ButtonClick");
        UIManager.ShowUiElement("ExitAppMenu");
    }

    /// <summary>
    /// Called from ExitAppMenu's return button. Clearing the flag sends back presses to menuState
    /// again.
    /// </summary>
    public void HideQuitAppMenu()
    {
        isQuitAppMenu = false;
        UIManager.HideUiElement("ExitAppMenu");
    }

    public void SetUndefinedMenu()
    {
        menuState = MenuState.undefined;
    }

    public void SetModeSelectMenu()
    {
        menuState = MenuState.modeSelectMenu;
    }

    public void SetChallengeSelectMenu()
    {
        menuState = MenuState.challengeSelectMenu;
    }

    public void SetShopMenu()
    {
        menuState = MenuState.shopMenu;
    }

    public void SetGameplayOrPauseMenu()
    {
        menuState = MenuState.gameplayOrPauseMenu;
    }

    public void SetSecondChanceMenu()
    {
        menuState = MenuState.secondChanceMenu;
    }
    public void SetContinueMenu()
    {
        menuState = MenuState.continueMenu;
    }
    public void SetRateAppMenu()
    {
        menuState = MenuState.rateAppMenu;
    }
}
