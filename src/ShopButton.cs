/*
 * Writes the saved coin count into the shop button's label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour
{
	public Text coinsText;
	public ProgressManager progress;


	public void UpdateCoinsText ()
	{
		coinsText.text = progress.coinsNumber.ToString ();
	}
}
