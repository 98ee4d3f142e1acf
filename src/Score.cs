/*
 * Shows the score and updates its text, either at once or after delayTime. An "over" animation can
 * also be revealed after the same delay, and an accent button press can be triggered.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class Score : MonoBehaviour
{
	public Gameplay gameplay;
	public Text scoreUnderText;
	public Text scoreOverText;
	public UIElement scoreElement;
	public UIElement scoreOverElement;
	public UIElement scoreOverHideElement;
	public UIButton scoreAccent;
	public float delayTime;

	private int delayedScore;


	public void ShowChallengeScore ()
	{
		if (gameplay.mode == Gameplay.Mode.challenge) {
			ShowScore ();
		}
	}

	public void ShowScore ()
	{
		scoreElement.Show (false);
	}

	public void HideScore ()
	{
		scoreElement.Hide (false);
	}

	public void UpdateScore (int score, bool over, bool accent, bool delayed)
	{
		// The value is stored before any delay, so a delayed UpdateText shows the score from the
		// most recent call. For example, calls with 3 and then 4 inside one delayTime both display
		// 4.
		delayedScore = score;
		if (over) {
			// The hide element is shown at once, and the over element is revealed only after
			// delayTime through ShowOver.
			scoreOverHideElement.Show (false);
			Invoke ("ShowOver", delayTime);
		}
		else {
			scoreOverHideElement.Hide (false);
		}
		if (accent) {
			scoreAccent.ExecuteButtonClick ();
		}
		if (delayed) {
			Invoke ("UpdateText", delayTime);
		}
		else {
			UpdateText ();
		}
	}

	private void UpdateText ()
	{
		string scoreText = delayedScore.ToString ();
		scoreOverText.text = scoreText;
		scoreUnderText.text = scoreText;
	}

	private void ShowOver ()
	{
		scoreOverElement.Show (false);
	}
}
