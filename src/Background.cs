/*
 * Stretches this object to ScreenSettings' width and height on Start, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Background : MonoBehaviour {

    public ScreenSettings screenSettings;

    void Start()
    {
        SetSize();
    }

    void SetSize()
    {
        transform.localScale = new Vector3(screenSettings.screenWidth, screenSettings.screenHeight, transform.localScale.z);
    }

}
