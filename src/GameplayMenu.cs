/*
 * Manages the in-game overlay. In tutorial mode it hides coins and score and shows step text.
 * Otherwise it shows coins and the challenge score. The tutorial text moves through four steps
 * chosen from the kill count and spawning state, with an accent animation before each swap. Pause
 * button and coin widget are hidden or shown together.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class GameplayMenu : MonoBehaviour {
    public Gameplay gameplay;
    public Enemies enemies;
    public Player player;
    public Stripe stripe;

    public CoinsWidget coinsWidget;
    public Score score;

    public Text tutorialText;
    public UIButton tutorialTextUIButton;
    public UIElement coinsWidgetUIElement;

    public UIElement pauseButtonUIElement;
    public UIButton pauseButtonUIButton;

    private int achievedTutorialStep;

    public void InitMenu()
    {
        if (gameplay.tutorial)
        {
            coinsWidget.gameObject.SetActive(false);
            score.gameObject.SetActive(false);
            SetTutorialText();
        }
        else
        {
            tutorialText.gameObject.SetActive(false);
            coinsWidget.UpdateCoinsText();
            score.ShowChallengeScore();
        }
    }

    public void UpdateTutorialText()
    {
        // The text swap at 1.15 seconds comes 0.15 seconds after the accent animation starts at 1
        // second.
        Invoke("ShowTutorialTextChangeAnimation",1);
        Invoke("SetTutorialText", 1.15f);
    }

    void ShowTutorialTextChangeAnimation()
    {
        tutorialTextUIButton.ExecuteButtonClick();
        UIAnimator.PlaySound("TutorialAccent");
    }


    void SetTutorialText()
    {
        achievedTutorialStep = GetTutorialIndex()+1;
        tutorialText.text = GetTutorialText(GetTutorialIndex());

        if (GetTutorialIndex() == 3)
        {
            DoozyUI.UIManager.ShowUiElement("TutorialHand");
        }
    }

    string GetTutorialText(int index)
    {
        if (index == 0)
            return "TAP ANYWHERE\nTO JUMP";
        if (index == 1)
            return "JUMP ON A <color=#FF358BFF>PIXEL</color>\nTO POP IT";
        if (index == 2)
            return "JUMP ON A <color=#AEEE00FF>PIXEL</color>\nTO MATCH YOUR COLOR";
        if (index == 3)
            return "DON'T LET THE PIXELS\nREACH THE LINE";
        return string.Empty;
    }

    int GetTutorialIndex()
    {
        int index = 0;
        // Later checks override earlier ones. No kills before spawning gives step 0, and no kills
        // while spawning gives 1. 3 to 5 kills give 2, and 6 to 9 kills give 3. 1, 2 or 10 and
        // more kills fall back to 0.
        if (enemies.enemyKilledNumber == 0 && enemies.IsSpawning())
        {
            index = 1;
        }
        if (enemies.enemyKilledNumber >= 3 && enemies.enemyKilledNumber < 6)
        {
            index = 2;
        }
        if (enemies.enemyKilledNumber >= 6 && enemies.enemyKilledNumber <= 9)
        {
            index = 3;
        }
        return index;
    }

    public void DisablePauseButton()
    {
        pauseButtonUIButton.DisableButtonClicks();
    }

    public void HideTopElements()
    {
        // Hiding also blocks pause clicks, so the hidden button cannot fire.
        pauseButtonUIElement.Hide(false);
        pauseButtonUIButton.DisableButtonClicks();
        coinsWidgetUIElement.Hide(false);
    }

    public void ShowTopElements()
    {
        pauseButtonUIElement.Show(false);
        pauseButtonUIButton.EnableButtonClicks();
        coinsWidgetUIElement.Show(false);
    }

}
