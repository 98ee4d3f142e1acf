/*
 * Holds the "don't ask again" checkbox state for the rate prompt, swapping the box images and the
 * label of the later button as it toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class RateCheckbox : MonoBehaviour
{
	public RateApp rateApp;
	public GameObject unselectedBox;
	public GameObject selectedBox;
	public Text laterButtonText;
	
	private bool check;


	void OnEnable ()
	{
		// Every enable starts unticked, so reopening the prompt never keeps an earlier tick.
		check = false;
		UpdateCheckbox ();
	}

	public bool IsChecked ()
	{
		return check;
	}

	public void OnClick ()
	{
		check = !check;
		UpdateCheckbox ();
		UpdateLaterButtonText ();
		if (check) {
			UIAnimator.PlaySound ("ButtonClick");
		}
		else {
			UIAnimator.PlaySound ("ButtonClickBack");
		}
	}

	private void UpdateCheckbox ()
	{
		unselectedBox.SetActive(!check);
		selectedBox.SetActive(check);
	}

	private void UpdateLaterButtonText ()
	{
		// A ticked box turns "later" into a final close.
		laterButtonText.text = check ? "CLOSE" : "LATER";
	}
}
