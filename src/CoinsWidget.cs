/*
 * Writes ProgressManager's coin count into its Text whenever UpdateCoinsText is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsWidget : MonoBehaviour {

    public Text coinsText;
    public ProgressManager progress;

    public void UpdateCoinsText()
    {
        coinsText.text = progress.coinsNumber.ToString();
    }
}
