/*
 * Colors the second-chance prompt with the current gameplay color index and locks out the opposite
 * answer once one button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class SecondChanceMenu : MonoBehaviour
{
	public Colorizer questionTextColorizer;
	public Colorizer yesButtonColorizer;
	public Gameplay gameplay;
	public UIButton yesButton;
	public UIButton noButton;


	public void InitMenu ()
	{
		questionTextColorizer.ChangeColorAndIndex (gameplay.colorIndex, false);
		yesButtonColorizer.ChangeColorAndIndex (gameplay.colorIndex, false);
	}

	public void OnNoButtonClick ()
	{
		// Disabling the other button keeps both answers from being accepted.
		yesButton.DisableButtonClicks ();
	}

	public void OnYesButtonClick ()
	{
		noButton.DisableButtonClicks ();
	}
}
