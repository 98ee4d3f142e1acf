/*
 * Routes an achievements button click to the game services manager, showing achievements when
 * signed in and asking for sign-in otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievmentsButton : MonoBehaviour
{

    public GameServicesManager gameServicesManager;
    
    public void OnButtonClick()
    {
        // If the service is unavailable, the click does nothing.
        if (gameServicesManager.IsServiceAvailable())
        {
            if (gameServicesManager.IsUserLoggedIn())
            {
                gameServicesManager.ShowAchievementsUI();
            }
            else
            {
                gameServicesManager.LogInUserOnClick();
            }

        }
    }

}
