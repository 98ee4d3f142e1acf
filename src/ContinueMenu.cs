/*
 * Colors the continue menu's title and button instantly with gameplay's colorIndex when InitMenu
 * runs.
 */
using UnityEngine;

public class ContinueMenu : MonoBehaviour {

    public Colorizer titleTextColorizer;
    public Colorizer continueButtonColorizer;
    public Gameplay gameplay;

    public void InitMenu()
    {
        titleTextColorizer.ChangeColorAndIndex(gameplay.colorIndex, false);
        continueButtonColorizer.ChangeColorAndIndex(gameplay.colorIndex, false);
    }
}
