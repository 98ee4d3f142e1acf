/*
 * Fits an orthographic camera to a fixed game area and renders square share images from it.
 * SetCameraSize runs on enable, in edit mode too, and sizes the view so the whole gameWidth by
 * gameHeight area fits. MakeShareImage renders one frame, crops the centered square and scales it
 * to 512 by 512.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShareCamera : MonoBehaviour
{
    public float gameWidth = 5f;
    public float gameHeight = 5f;

    public float gameAspect { get; private set; }

    public float screenWidth { get; private set; }
    public float screenHeight { get; private set; }
    public float screenAspect { get; private set; }

    void OnEnable()
    {
        SetCameraSize();
    }

    public Texture2D MakeShareImage()
    {
        var camera = GetComponent<Camera>();

        var size = Mathf.Min(camera.pixelWidth, camera.pixelHeight);

        var outWidth = size;
        var outHeight = size;

        int offsetX = 0;
        int offsetY = 0;

        if (camera.pixelHeight > camera.pixelWidth)
        {
            // Centers the crop. For example, a 1080x1920 camera gives a 1080 square offset 420
            // pixels vertically.
            offsetY = (int)((camera.pixelHeight-camera.pixelWidth) * 0.5f);
        }
        if (camera.pixelWidth > camera.pixelHeight)
        {
            offsetX = (int)((camera.pixelWidth - camera.pixelHeight) * 0.5f);
        }

        var rt = new RenderTexture(camera.pixelWidth, camera.pixelHeight, 24);
        camera.targetTexture = rt;
        var screenShot = new Texture2D(outWidth, outHeight, TextureFormat.RGB24, false);
        camera.Render();
        // ReadPixels reads from the active render texture, so rt must be active here. It is
        // deactivated and destroyed afterwards.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(offsetX, offsetY, outWidth, outHeight), 0, 0, false);
        camera.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);
        TextureScale.Bilinear(screenShot, 512 , 512);
        return screenShot;
    }

    private void SetCameraSize()
    {
        gameAspect = gameWidth / gameHeight;
        var camera = GetComponent<Camera>();
        screenAspect = camera.aspect;

        // On a wider screen the height stays fixed and the width grows. For example, a 5x5 area at
        // aspect 2 is 10 wide and 5 high, with orthographicSize 2.5.
        if (screenAspect > gameAspect)
        {
            screenWidth = gameHeight * screenAspect;
            screenHeight = gameHeight;
        }
        else
        {
            screenWidth = gameWidth;
            screenHeight = gameWidth / screenAspect;
        }
        camera.orthographicSize = screenHeight / 2;
    }
}
