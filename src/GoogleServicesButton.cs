/*
 * A sign-in toggle for game services: a click logs the user out when signed in and logs them in
 * otherwise. A timer refreshes which of the log-in and log-out labels is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoogleServicesButton : MonoBehaviour {

    public GameServicesManager gameServicesManager;

    
    public GameObject logInText;
    public GameObject logOutText;

    private bool loggedIn;
    public float textUpdateTime;
    private float timer;

    void Start()
    {
        UpdateAndroidText();
    }

    void Update()
    {
        timer += Time.deltaTime;

        // Polling keeps the label in step with sign-in changes made elsewhere. A textUpdateTime of
        // 0 refreshes on every frame.
        if (timer > textUpdateTime)
        {
            timer = 0;
            UpdateAndroidText();
        }
    }

    public void OnButtonClick()
    {
        if (gameServicesManager.IsServiceAvailable())
        {
            if (gameServicesManager.IsUserLoggedIn())
            {
                gameServicesManager.LogOutUser();
            }
            else
            {
                gameServicesManager.LogInUser();
            }
        }
    }

    public void UpdateAndroidText()
    {
        if (gameServicesManager.IsServiceAvailable())
        {
            loggedIn = gameServicesManager.IsUserLoggedIn();
        }
        else
        {
            // An unavailable service is shown as signed out.
            loggedIn = false;
        }

        logInText.SetActive(!loggedIn);
        logOutText.SetActive(loggedIn);
    }
}
