/*
 * Drives the in-game pause menu: InitMenu refreshes the sound toggle and recolors each element,
 * and the Home and Restart handlers end the paused run. Both handlers record the run as abandoned,
 * unpause, flag the home-button exit, hide this menu and force the game-over state. Restart then
 * also sets the static restart flag, which Stripe.Start reads to skip its slide-down on the next
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class PauseMenu : MonoBehaviour
{
	public Colorizer titleTextColorizer;
	public Colorizer resumeButtonColorizer;
	public Colorizer homeButtonColorizer;
	public Colorizer restartButtonColorizer;
	public Colorizer soundButtonColorizer;
	public Gameplay gameplay;
	public SoundButton soundButton;


	public void InitMenu ()
	{
		soundButton.InitState ();
		titleTextColorizer.ChangeColor (false);
		resumeButtonColorizer.ChangeColor (false);
		homeButtonColorizer.ChangeColor (false);
		restartButtonColorizer.ChangeColor (false);
		soundButtonColorizer.ChangeColor (false);
	}

	public void OnHomeButtonClick ()
	{
		// The gameplay is unpaused before SetGameOverState is called, so the game-over transition
		// does not start while gameplay is still paused.
		GameStats.OnGameplayAbandoned ();
		gameplay.UnpauseGameplay ();
		Gameplay.fromHomeButton = true;
		UIManager.HideUiElement ("PauseMenu");
		gameplay.SetGameOverState ();
		UIAnimator.PlaySound ("RestartAndExit");
	}

	public void OnRestartButtonClick ()
	{
		GameStats.OnGameplayAbandoned ();
		gameplay.UnpauseGameplay ();
		Gameplay.fromHomeButton = true;
		UIManager.HideUiElement ("PauseMenu");
		gameplay.SetGameOverState ();
		UIAnimator.PlaySound ("RestartAndExit");
		Gameplay.restartGameplay = true;
	}
}
