/*
 * Keeps the screen awake, sets the target frame rate and fits the main orthographic camera to a
 * 5.625 × 9.25 game area. The whole area stays visible whatever the screen's shape.
 * ExecuteInEditMode also runs this in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenSettings : MonoBehaviour {
    public int frameRate = 60;
    public float gameWidth = 5.625f;
    public float gameHeight = 9.25f;

    public float gameAspect { get; private set; }
    public float screenWidth { get; private set; }
    public float screenHeight { get; private set; }
    public float screenAspect { get; private set; }

    void Awake() {
        SetScreenSettings();
        SetScreenSize();
    }

    void SetScreenSettings() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = frameRate;
    }

    void SetScreenSize() {
        gameAspect = gameWidth / gameHeight;
        screenAspect = Camera.main.aspect;
        // Wider than the game: a 0.75 aspect keeps height 9.25 and widens to 6.9375. Narrower: a
        // 9:16 screen keeps width 5.625, height becomes 10, and orthographicSize becomes 5.
        if (screenAspect > gameAspect) {
            screenWidth = gameHeight * screenAspect;
            screenHeight = gameHeight;
        } else {
            screenWidth = gameWidth;
            screenHeight = gameWidth / screenAspect;
        }

        Camera.main.orthographicSize = screenHeight / 2;
    }
}
