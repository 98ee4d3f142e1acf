// Stand-ins for the screen effects and helpers that the game uses: the old-TV shaders, the camera
// filter and the vector grid force are behaviours with nothing to render; TextureScale resamples a
// texture's pixels. Plain replacements written for this project.
using UnityEngine;

public class OLDTVScreen : MonoBehaviour
{
    public float staticVertical;
    public float staticMagnetude;
}

public class OLDTVTube : MonoBehaviour
{
}

public class CameraFilterPack_TV_Vintage : MonoBehaviour
{
}

public class VectorGridForce : MonoBehaviour
{
}

public static class TextureScale
{
    /// <summary>
    /// Resizes the texture to width x height, each new pixel mixed from the four nearest old ones.
    /// </summary>
    public static void Bilinear(Texture2D texture, int width, int height)
    {
        Color[] from = texture.GetPixels();
        int oldWidth = texture.width, oldHeight = texture.height;
        var to = new Color[width * height];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                float u = width > 1 ? x * (oldWidth - 1f) / (width - 1) : 0, v = height > 1 ? y * (oldHeight - 1f) / (height - 1) : 0;
                int x0 = (int)u, y0 = (int)v, x1 = Mathf.Min(x0 + 1, oldWidth - 1), y1 = Mathf.Min(y0 + 1, oldHeight - 1);
                Color bottom = Color.Lerp(from[y0 * oldWidth + x0], from[y0 * oldWidth + x1], u - x0);
                Color top = Color.Lerp(from[y1 * oldWidth + x0], from[y1 * oldWidth + x1], u - x0);
                to[y * width + x] = Color.Lerp(bottom, top, v - y0);
            }
        texture.Reinitialize(width, height);
        texture.SetPixels(to);
        texture.Apply();
    }
}
