/*
 * Places and scales four wall transforms so they frame a centered play area of the configured
 * width and height, rerunning every frame and in the editor too, so changes to the settings show
 * at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Borders : MonoBehaviour
{
    public ScreenSettings screenSettings;
    public Transform topBorder, bottomBorder, rightBorder, leftBorder;
    public float borderDepth;

    private void Start()
    {
        SetBorders();
    }

    private void Update()
    {
        SetBorders();
    }

    private void SetBorders()
    {
        // Each wall's center sits half a depth outside the edge: with gameWidth 10 and borderDepth
        // 2, the side walls are at x = ±6, and the top and bottom walls span 14 so they close the
        // corners.
        float horWallOffset = (screenSettings.gameWidth + borderDepth) / 2f;
        float verWallOffset = (screenSettings.gameHeight + borderDepth) / 2f;
        float horWallSize = screenSettings.gameWidth + 2f * borderDepth;
        float verWallSize = screenSettings.gameHeight + 2f * borderDepth;

        topBorder.position = new Vector3(0f, verWallOffset, 0f);
        bottomBorder.position = new Vector3(0f, -verWallOffset, 0f);
        rightBorder.position = new Vector3(horWallOffset, 0f, 0f);
        leftBorder.position = new Vector3(-horWallOffset, 0f, 0f);

        topBorder.localScale = bottomBorder.localScale = new Vector3(horWallSize, borderDepth, 1f);
        rightBorder.localScale = leftBorder.localScale = new Vector3(borderDepth, verWallSize, 1f);
    }
}
