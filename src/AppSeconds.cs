using UnityEngine;

/// <summary>
/// Whole seconds the game has been used, summed over every launch. The total of earlier launches is
/// read once per launch from PlayerPrefs, and every call saves the new total for the next launch.
/// </summary>
public static class AppSeconds
{
    private static bool loaded;
    private static float earlierLaunchesSeconds;

    public static int GetSeconds()
    {
        if (!loaded)
        {
            earlierLaunchesSeconds = PlayerPrefs.GetFloat("AppSeconds");
            loaded = true;
        }

        // unscaledTime counts the frames run, so time in the background is not use.
        float seconds = earlierLaunchesSeconds + Time.unscaledTime;
        PlayerPrefs.SetFloat("AppSeconds", seconds);
        return Mathf.FloorToInt(seconds);
    }
}
