/*
 * Moves a stripe image between an up pivot and a down pivot while tweening the TV-noise shader's
 * vertical position and magnitude to match. MoveTo* methods animate over moveTime, Set* methods
 * snap at once, and both kill tweens in progress first. The state field records the target and is
 * set as soon as a move starts. FinalizeState snaps to that target.
 */
using UnityEngine;
using DG.Tweening;

public class Stripe : MonoBehaviour
{
	public enum State {
		Down = 0,
		Up = 1
	}

	/// <summary>
	/// The state holds the target of the last move, even while the tween is still running.
	/// </summary>
	public State state = State.Down;
	public float upNoisePosition = 0.466f;
	public float downNoisePosition = 0.566f;
	public float upNoiseMagnitude;
	public float downNoiseMagnitude = 0.003f;
	public float moveTime = 1.5f;
	public RectTransform imageTransform;
	public RectTransform upPivot;
	public RectTransform downPivot;
	public Ease moveType;
	public OLDTVScreen oldTVScreen;
	public Gameplay gameplay;
	private Tweener imageTransformTweener = null;
	private Tweener staticVerticalTweener = null;
	private Tweener staticMagnetudeTweener = null;


	void Start ()
	{
		// The stripe always starts snapped up, and it slides down unless a restart was flagged.
		SetUpState ();
		if (!Gameplay.restartGameplay && !gameplay.restartedGameplay) {
			MoveToDownState();
		}
	}

	public void MoveToUpState ()
	{
		// A move toward the state already targeted does nothing, so a tween in progress is not
		// restarted.
		if (state == State.Up) {
			return;
		}
		StopTweeners ();
		imageTransformTweener = imageTransform.DOMove (upPivot.position, moveTime).SetEase (moveType);
		// The noise position uses the same ease as the image, while the magnitude tween keeps the
		// default ease.
		staticVerticalTweener = DOTween.To (() => oldTVScreen.staticVertical, x => oldTVScreen.staticVertical = x, upNoisePosition, moveTime).SetEase (moveType);
		staticMagnetudeTweener = DOTween.To (() => oldTVScreen.staticMagnetude, x => oldTVScreen.staticMagnetude = x, upNoiseMagnitude, moveTime);
		state = State.Up;
	}

	public void MoveToDownState ()
	{
		if (state == State.Down) {
			return;
		}
		StopTweeners ();
		imageTransformTweener = imageTransform.DOMove (downPivot.position, moveTime).SetEase (moveType);
		staticVerticalTweener = DOTween.To (() => oldTVScreen.staticVertical, x => oldTVScreen.staticVertical = x, downNoisePosition, moveTime).SetEase (moveType);
		staticMagnetudeTweener = DOTween.To (() => oldTVScreen.staticMagnetude, x => oldTVScreen.staticMagnetude = x, downNoiseMagnitude, moveTime);
		state = State.Down;
	}

	public void SetUpState ()
	{
		StopTweeners ();
		imageTransform.position = upPivot.position;
		oldTVScreen.staticVertical = upNoisePosition;
		oldTVScreen.staticMagnetude = upNoiseMagnitude;
		state = State.Up;
	}

	public void SetDownState ()
	{
		StopTweeners ();
		imageTransform.position = downPivot.position;
		oldTVScreen.staticVertical = downNoisePosition;
		oldTVScreen.staticMagnetude = downNoiseMagnitude;
		state = State.Down;
	}

	public void FinalizeState ()
	{
		// Only one branch runs, because SetDownState leaves the state Down.
		if (state == State.Down) {
			SetDownState();
		}
		if (state == State.Up) {
			SetUpState();
		}
	}
	
	private void StopTweeners ()
	{
		// Kill(true) completes each running tween, so its values jump to their end before a new
		// tween or a snap replaces them.
		if (imageTransformTweener != null && imageTransformTweener.IsPlaying ()) {
			imageTransformTweener.Kill (true);
		}
		if (staticVerticalTweener != null && staticVerticalTweener.IsPlaying ()) {
			staticVerticalTweener.Kill (true);
		}
		if (staticMagnetudeTweener != null && staticMagnetudeTweener.IsPlaying ()) {
			staticMagnetudeTweener.Kill (true);
		}
	}
}
