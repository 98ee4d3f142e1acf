/*
 * Shows the rate-the-app prompt. InitMenu syncs the global sound setting from saved prefs, records
 * the showing and recolors the texts. "Later" can suppress the prompt for this version when the
 * checkbox is ticked, "Rate" suppresses it for every version, and both close the prompt and hand
 * control on to the first menus.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class RateAppMenu : MonoBehaviour
{
	public Colorizer textColorizer1;
	public Colorizer textColorizer2;
	public Colorizer rateButtonColorizer;
	public RateApp rateApp;
	public RateCheckbox rateCheckbox;
	public FirstMenuShower firstMenuShower;


	public void InitMenu ()
	{
		LoadAndApplySoundState ();
		rateApp.OnRateShow ();
		UpdateColor ();
	}

	public void OnLaterButtonClick ()
	{
		if (rateCheckbox.IsChecked ()) {
			rateApp.DontShowInThisVersion ();
		}
		UIManager.HideUiElement ("RateAppMenu");
		firstMenuShower.ShowMenus ();
	}

	public void OnRateAppButtonClick ()
	{
		rateApp.DontShowInAllVersions ();
		UIManager.HideUiElement ("RateAppMenu");
		// The staggered delays open the rating link 0.3 s after hiding begins and show the next
		// menus 0.1 s after that.
		rateApp.Invoke("OpenRateAppLink", 0.3f);
		firstMenuShower.Invoke("ShowMenus", 0.4f);
	}

	private void UpdateColor ()
	{
		textColorizer1.ChangeColor (false);
		textColorizer2.ChangeColor (false);
		rateButtonColorizer.ChangeColor (false);
	}

	private void LoadAndApplySoundState ()
	{
		int soundState = 1; // 0 soundOff; 1 soundOn (default)
		if (PlayerPrefs.HasKey ("SoundState" + ProgressManager.debugSuffix)) {
			// Out-of-range stored values are clamped, so a stored 5 reads as 1 (on) and -2 as 0
			// (off).
			soundState = Mathf.Clamp(PlayerPrefs.GetInt ("SoundState" + ProgressManager.debugSuffix), 0, 1);
		}
		// ToggleSound flips the current state, so it is called only when the stored value and the
		// live state differ.
		if (soundState != (UIManager.isSoundOn ? 1 : 0)) {
			UIManager.ToggleSound ();
		}
	}
}
