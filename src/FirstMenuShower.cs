/*
 * Chooses what appears first when the menus load, checked in this order: a pending gameplay
 * restart, a return through the home button, a due rate-app prompt, and otherwise the menu for the
 * previous mode.
 */
using UnityEngine;

public class FirstMenuShower : MonoBehaviour {

    public Gameplay gameplay;
    public RateApp rateApp;

    public void ShowFirstMenu()
    {
        if (Gameplay.restartGameplay)
        {
            gameplay.RestartGameplay();
            return;
        }
        if (Gameplay.fromHomeButton)
        {
            ShowMenus();
            // Reset after use so that later loads go through the rate prompt check again.
            Gameplay.fromHomeButton = false;
            return;
        }
        if(rateApp.ShouldShowRateMenu())
        {
            DoozyUI.UIManager.ShowUiElement("RateAppMenu");
            return;
        }
        ShowMenus();
    }

    public void ShowMenus()
    {
        if (Gameplay.previousMode == Gameplay.Mode.challenge)
        {
            gameplay.SetChallengeSettings();
            DoozyUI.UIManager.ShowUiElement("ChallengeSelectMenu");
        }
        if (Gameplay.previousMode == Gameplay.Mode.endless)
        {
            gameplay.SetEndlessSettings();
            DoozyUI.UIManager.ShowUiElement("ModeSelectMenu");
        }
    }
}
