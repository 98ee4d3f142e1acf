/*
 * Keeps a persisted 0/1 sound flag, pushes it into the global UI sound state and shows the
 * matching icon. InitState loads and applies the saved value. A click flips it, records stats,
 * applies, saves and redraws. When used as the pause-menu button, a click also plays the clip on
 * switching on and plays a punch animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DoozyUI;

public class SoundButton : MonoBehaviour
{
	public GameObject soundOnIcon;
	public GameObject soundOffIcon;
	public bool pauseButton = false;
	public AudioSource audioSource;

	/// <summary>
	/// The flag is kept to 0 or 1 so that 1 - soundState flips it.
	/// </summary>
	private int soundState = 1; // 0 soundOff; 1 soundOn (default)


	public void InitState ()
	{
		LoadSoundState ();
		ApplySoundState ();
		ShowIcon ();
	}

	public void OnButtonClick ()
	{
		soundState = 1 - soundState;
		GameStats.SoundButton (soundState == 1);
		ApplySoundState ();
		SaveSoundState ();
		ShowIcon ();
		if (pauseButton) {
			if (soundState == 1) {
				audioSource.PlayOneShot (audioSource.clip);
			}
			var rectTransform = transform as RectTransform;
			// Any running punch is completed first, so repeated taps start from the normal scale.
			rectTransform.DOKill (true);
			// SetUpdate(true) makes the punch ignore the time scale, so it still plays while the
			// game is paused.
			rectTransform.DOPunchScale (new Vector3 (0.1f, 0.1f, 0f), 0.2f, 10, 1f).SetUpdate (true);
		}
	}

	private void LoadSoundState ()
	{
		if (PlayerPrefs.HasKey ("SoundState" + ProgressManager.debugSuffix)) {
			// Clamping maps any stored value outside 0..1 to the nearest end.
			soundState = Mathf.Clamp(PlayerPrefs.GetInt ("SoundState" + ProgressManager.debugSuffix), 0, 1);
		}
	}

	private void SaveSoundState ()
	{
		PlayerPrefs.SetInt ("SoundState" + ProgressManager.debugSuffix, soundState);
	}

	private void ShowIcon ()
	{
		soundOnIcon.SetActive (soundState == 1);
		soundOffIcon.SetActive (soundState == 0);
	}

	private void ApplySoundState ()
	{
		if (soundState != (UIManager.isSoundOn ? 1 : 0)) {
			UIManager.ToggleSound ();
		}
	}
}
