// Stand-in for the publishing SDK's ad service: the rewarded video is ready and watched to the end
// (only a test's own call can make it fail), the interstitial between scenes shows until ads are
// disabled, and purchases and the app shelf are printed. No ad network is reached. A plain
// replacement written for this project.
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class PublishingService
{
    public static PublishingService Instance { get; internal set; } = new PublishingService();

    public event Action OnSceneTransitionShown;

    /// <summary>
    /// Disabling is permanent, so it is kept with the saved data.
    /// </summary>
    bool adsDisabled => PlayerPrefs.GetInt("PublishingService.AdsDisabled") == 1;

    bool videoReady = true;
    bool videoWatched = true;

    /// <summary>
    /// The video is not ready, or it is shown and not watched to the end.
    /// </summary>
    internal void FailVideoForTest(bool notReady)
    {
        videoReady = !notReady;
        videoWatched = false;
    }

    public bool IsRewardedVideoReady()
    {
        return videoReady;
    }

    public void ShowRewardedVideo(Action<bool> onVideoFinished)
    {
        Host.Print("ad: rewarded video");
        Host.Later(NPBinding.answerDelay, () => onVideoFinished(videoWatched));
    }

    public void ShowSceneTransition(Action onTransitionDone)
    {
        if (!adsDisabled)
        {
            Host.Print("ad: interstitial");
            OnSceneTransitionShown?.Invoke();
        }
        Host.Later(NPBinding.answerDelay, onTransitionDone);
    }

    public void DisableAdsPermanently()
    {
        PlayerPrefs.SetInt("PublishingService.AdsDisabled", 1);
    }

    public void ReportPurchase(string price, string currency)
    {
        Host.Print("ad service: purchase reported " + price + " " + currency);
    }

    public void ShowAppShelf()
    {
        Host.Print("app shelf: more games");
    }
}
