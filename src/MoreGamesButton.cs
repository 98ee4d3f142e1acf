/*
 * Opens the publishing service's app shelf on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesButton : MonoBehaviour {

    public void OnButtonClick()
    {
        PublishingService.Instance.ShowAppShelf();
    }

}
