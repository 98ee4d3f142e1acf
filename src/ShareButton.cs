/*
 * Shares the best score as text plus a generated image through the native share sheet. The click
 * prepares the image, waits 0.4 s, then builds and attaches the image and opens the sheet. The
 * texture is destroyed when sharing finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins.UI;
using VoxelBusters.NativePlugins.Internal;

public class ShareButton : MonoBehaviour
{
	public GameObject AppleIcon;
	public GameObject AndroidIcon;
	public Text scoreText;
	public ProgressManager progress;
	public ShareImage shareImage;
	Texture2D sharedImage;


	void Awake ()
	{
		SetPlatformIcon ();
	}

	private void SetPlatformIcon ()
	{
		// The Android icon is shown on every platform.
		AppleIcon.SetActive (false);
		AndroidIcon.SetActive (true);
	}

	public void UpdateScoreText ()
	{
		scoreText.text = progress.bestEnemyNumber.ToString ();
	}

	public void OnButtonClick ()
	{
		shareImage.PrepareShareImage ();
		// The 0.4 s delay gives PrepareShareImage time before MakeShareImage is called.
		Invoke ("ShareImageAndText", 0.4f);
	}

	private void ShareImageAndText ()
	{
		// predefined text
		ShareSheet _shareSheet = new ShareSheet ();
		_shareSheet.Text = "Beat my score " + progress.bestEnemyNumber.ToString () + " in #NoPixelsAllowed on iOS - http://itunes.apple.com/app/idYOUR_APPSTORE_APP_ID or Android - https://play.google.com/store/apps/details?id=com.norsano.nopixels";
		Debug.LogError (_shareSheet.Text);

		// predefined image
		_shareSheet.AttachImage (sharedImage = shareImage.MakeShareImage ());

		// Anchors the share popover at the last touch position.
		NPBinding.UI.SetPopoverPointAtLastTouchPosition ();

		NPBinding.Sharing.ShowView (_shareSheet, OnShareFinished);
	}

	private void OnShareFinished (eShareResult _result)
	{
		Destroy (sharedImage);
	}
}
