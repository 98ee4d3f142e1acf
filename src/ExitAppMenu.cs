/*
 * Backs the quit dialog. InitMenu recolors it, quit closes the application through DoozyUI, and
 * return hides the dialog.
 */
using UnityEngine;
using DoozyUI;

public class ExitAppMenu : MonoBehaviour {

    public Colorizer textColorizer1;
    public Colorizer textColorizer2;
    public Colorizer returnButtonColorizer;

    public AndroidBackButton androidBackButton;

    public void InitMenu()
    {
        UpdateColor();
    }

    void UpdateColor()
    {
        textColorizer1.ChangeColor(false);
        textColorizer2.ChangeColor(false);
        returnButtonColorizer.ChangeColor(false);
    }

    public void OnQuitButtonClick()
    {
        DoozyUI.UIManager.ApplicationQuit();
    }

    public void OnReturnButtonClick()
    {
        // Goes through AndroidBackButton so that its isQuitAppMenu flag is cleared as well.
        androidBackButton.HideQuitAppMenu();
    }

}
