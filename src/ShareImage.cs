/*
 * Stages the share scene (camera, objects, best score, colors and character), captures it through
 * ShareCamera, then hides the staging again. PrepareShareImage must run before MakeShareImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareImage : MonoBehaviour
{
    public ShareCamera shareCamera;
    public GameObject gameObjects;
    public Text scoreText;
    public ProgressManager progress;
    public Colorizer colorizer1;
    public Colorizer colorizer2;
    public Colorizer colorizer3;
    public Characters characters;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            // Pressing S makes a test capture and destroys the texture right away.
            Destroy(MakeShareImage());
        }
    }

    public void PrepareShareImage()
    {
        shareCamera.gameObject.SetActive(true);
        gameObjects.SetActive(true);
        UpdateColors();
        scoreText.text = progress.bestEnemyNumber.ToString();
        characters.InitCharacter();
    }

    public Texture2D MakeShareImage()
    {
        var image = shareCamera.MakeShareImage();

        // The staging is switched off after capture. The caller owns the returned texture.
        shareCamera.gameObject.SetActive(false);
        gameObjects.SetActive(false);
        return image;
    }

    void UpdateColors()
    {
        // Uses fixed indices 1 to 3, not gameplay's colorIndex.
        colorizer1.ChangeColorAndIndex(1, false);
        colorizer2.ChangeColorAndIndex(2, false);
        colorizer3.ChangeColorAndIndex(3, false);
    }
}
