/*
 * Opens the leaderboard through the game services manager, or starts sign-in if the user is not
 * signed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardButton : MonoBehaviour {

    public GameServicesManager gameServicesManager;

    public void OnButtonClick()
    {
        // Without an available service, the click is ignored.
        if (gameServicesManager.IsServiceAvailable())
        {
            if (gameServicesManager.IsUserLoggedIn())
            {
                gameServicesManager.ShowLeaderboardUI();
            }
            else
            {
                gameServicesManager.LogInUserOnClick();
            }

        }
    }
}
