/*
 * Links player progress to platform game services by reporting the best enemy count to a
 * leaderboard and unlocking tiered achievements from three PlayerPrefs counters. Initialize works
 * once per instance: when the service is available, a signed-in user gets score and achievements
 * sent at once, otherwise a sign-in is offered. Every successful sign-in sends score and
 * achievements again. Achievement reports wait until descriptions have loaded, tracked by a static
 * flag shared by all instances.
 */
using System;
using DoozyUI;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class GameServicesManager : MonoBehaviour
{
    /// <summary>
    /// Global leaderboard ID used both to report scores and to open the leaderboard UI.
    /// </summary>
    public static String LEADERBOARD = "Score";

    const String BRONZE_PIXEL = "BronzePixel";
    const String SILVER_PIXEL = "SilverPixel";
    const String GOLDEN_PIXEL = "GoldenPixel";

    const String BRONZE_CHAMELEON = "BronzeСhameleon";
    const String SILVER_CHAMELEON = "SilverСhameleon";
    const String GOLDEN_CHAMELEON = "GoldenСhameleon";

    const String BRONZE_COIN = "BronzeCoin";
    const String SILVER_COIN = "SilverCoin";
    const String GOLDEN_COIN = "GoldenCoin";

    /// <summary>
    /// Thresholds shared by all three counters: a counter at 600 reaches bronze and silver but not
    /// golden.
    /// </summary>
    const int BRONZE_VALUE = 100;
    const int SILVER_VALUE = 500;
    const int GOLDEN_VALUE = 1000;

    public ProgressManager progress;

    public Stripe stripe;

    /// <summary>
    /// Static, so the offer is made at most once per app run even if the component is recreated.
    /// </summary>
    public static bool logInOffered = false;

    public static bool achievementDescriptionsLoaded = false;

    /// <summary>
    /// Per instance; later calls to Initialize do nothing.
    /// </summary>
    private bool initialized = false;

    public void Initialize()
    {
        if (initialized == false)
        {
            if (IsServiceAvailable())
            {
                if (IsUserLoggedIn())
                {
                    SendScoreToLeaderboard();
                    SendAchievements();
                }
                else
                {
                    OfferLogInOnce();
                }
            }

            initialized = true;
        }
    }

    public bool IsServiceAvailable()
    {
        return NPBinding.GameServices.IsAvailable();
    }

    public bool IsUserLoggedIn()
    {
        return NPBinding.GameServices.LocalUser.IsAuthenticated;
    }

    public void OfferLogInOnce()
    {
        // The offer needs bestChallengeIndex above 1; the flag is set after LogInUser is called,
        // whatever the outcome.
        if (progress.bestChallengeIndex > 1)
        {
            if (logInOffered == false)
            {
                LogInUser();
                logInOffered = true;
            }
        }
    }

    public void LogInUserOnClick()
    {
        // Both login methods finalize the stripe first and, on success, send score and
        // achievements.
        stripe.FinalizeState();

        NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) =>
        {
            if (success)
            {
                SendScoreToLeaderboard();
                SendAchievements();
            }
        });
    }

    public void LogInUser()
    {
        stripe.FinalizeState();

        NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) =>
        {
            if (success)
            {
                SendScoreToLeaderboard();
                SendAchievements();
            }
        });
    }

    public void LogOutUser()
    {
        NPBinding.GameServices.LocalUser.SignOut((bool success, string error) =>
        {
            // The sound plays only when sign-out fails.
            if (!success)
            {
                UIAnimator.PlaySound("ButtonClickBack");
            }
        });
    }

    public void SendScoreToLeaderboard()
    {
        int score = progress.bestEnemyNumber;
        // Only scores 1 to 999 are reported; 0 or 1000 is skipped.
        if (score >= 1 && score <= 999)
        {
            NPBinding.GameServices.ReportScoreWithGlobalID(LEADERBOARD, score, (bool success, string error) =>
            {
                if (success)
                {
                    Debug.Log("SendScoreToLeaderboard => " + score);
                }
            });
        }
    }

    public void ShowLeaderboardUI()
    {
        NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(LEADERBOARD, eLeaderboardTimeScope.ALL_TIME, (string error) =>
        {
            UIAnimator.PlaySound("ButtonClickBack");
        });
    }

    public void UnlockAchievement(String globalId)
    {
        // 100 reports the achievement as fully complete; the callback only logs on success.
        NPBinding.GameServices.ReportProgressWithGlobalID(globalId, 100, (bool status, string error) =>
        {
            if (status)
            {
                Debug.Log("UnlockAchievement => " + globalId);
            }
        });
    }

    public void ShowAchievementsUI()
    {
        NPBinding.GameServices.ShowAchievementsUI((string _error) =>
        {
            UIAnimator.PlaySound("ButtonClickBack");
        });
    }

    public void SendAchievements()
    {
        // Descriptions load once; a null result leaves the flag false and unlocks nothing, so a
        // later call tries again.
        if (achievementDescriptionsLoaded)
        {
            UnlockAchievements();
        }
        else
        {
            NPBinding.GameServices.LoadAchievementDescriptions((VoxelBusters.NativePlugins.AchievementDescription[] descriptions, string error) =>
            {
                if (descriptions != null)
                {
                    achievementDescriptionsLoaded = true;
                    UnlockAchievements();
                }
            });
        }
    }

    public void UnlockAchievements()
    {
        // Tiers are checked one by one, so every reached tier is reported on each call, including
        // ones unlocked before. Example: a pixel counter at 1000 sends all three pixel IDs.
        int pxValue = GetPixelAchievementValue();
        if (pxValue >= BRONZE_VALUE) UnlockAchievement(BRONZE_PIXEL);
        if (pxValue >= SILVER_VALUE) UnlockAchievement(SILVER_PIXEL);
        if (pxValue >= GOLDEN_VALUE) UnlockAchievement(GOLDEN_PIXEL);

        int chValue = GetChameleonAchievementValue();
        if (chValue >= BRONZE_VALUE) UnlockAchievement(BRONZE_CHAMELEON);
        if (chValue >= SILVER_VALUE) UnlockAchievement(SILVER_CHAMELEON);
        if (chValue >= GOLDEN_VALUE) UnlockAchievement(GOLDEN_CHAMELEON);

        int coinValue = GetCoinAchievementValue();
        if (coinValue >= BRONZE_VALUE) UnlockAchievement(BRONZE_COIN);
        if (coinValue >= SILVER_VALUE) UnlockAchievement(SILVER_COIN);
        if (coinValue >= GOLDEN_VALUE) UnlockAchievement(GOLDEN_COIN);
    }

    private bool IsAchievementConditionReached(String globalId)
    {
        switch (globalId)
        {
            case BRONZE_PIXEL: return GetPixelAchievementValue() >= BRONZE_VALUE;
            case SILVER_PIXEL: return GetPixelAchievementValue() >= SILVER_VALUE;
            case GOLDEN_PIXEL: return GetPixelAchievementValue() >= GOLDEN_VALUE;

            case BRONZE_CHAMELEON: return GetChameleonAchievementValue() >= BRONZE_VALUE;
            case SILVER_CHAMELEON: return GetChameleonAchievementValue() >= SILVER_VALUE;
            case GOLDEN_CHAMELEON: return GetChameleonAchievementValue() >= GOLDEN_VALUE;

            case BRONZE_COIN: return GetCoinAchievementValue() >= BRONZE_VALUE;
            case SILVER_COIN: return GetCoinAchievementValue() >= SILVER_VALUE;
            case GOLDEN_COIN: return GetCoinAchievementValue() >= GOLDEN_VALUE;
        }

        return false;
    }

    public int GetPixelAchievementValue()
    {
        // A missing key reads as 0.
        if (PlayerPrefs.HasKey("PixelAchievementValue" + ProgressManager.debugSuffix))
        {
            return PlayerPrefs.GetInt("PixelAchievementValue" + ProgressManager.debugSuffix);
        }
        return 0;
    }

    public void AddPixelAchievementValue()
    {
        // Adds 1 and saves it without reporting; UnlockAchievements must run to send any newly
        // reached tier.
        int value = GetPixelAchievementValue();
        value++;
        PlayerPrefs.SetInt("PixelAchievementValue" + ProgressManager.debugSuffix, value);
    }

    public int GetChameleonAchievementValue()
    {
        if (PlayerPrefs.HasKey("ChameleonAchievementValue" + ProgressManager.debugSuffix))
        {
            return PlayerPrefs.GetInt("ChameleonAchievementValue" + ProgressManager.debugSuffix);
        }

        return 0;
    }

    public void AddChameleonAchievementValue()
    {
        int value = GetChameleonAchievementValue();
        value++;
        PlayerPrefs.SetInt("ChameleonAchievementValue" + ProgressManager.debugSuffix, value);
    }

    public int GetCoinAchievementValue()
    {
        if (PlayerPrefs.HasKey("CoinAchievementValue" + ProgressManager.debugSuffix))
        {
            return PlayerPrefs.GetInt("CoinAchievementValue" + ProgressManager.debugSuffix);
        }

        return 0;
    }

    public void AddCoinAchievementValue()
    {
        int value = GetCoinAchievementValue();
        value++;
        PlayerPrefs.SetInt("CoinAchievementValue" + ProgressManager.debugSuffix, value);
    }
}
