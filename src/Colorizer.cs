/*
 * Tints a set of images, texts and sprites with one ColorSchemes color chosen from the challenge
 * and progress. Share images use the lower of the current and best challenge. Locked challenges
 * use either the locked color or the best challenge's color, and lock characters use the locked
 * color. The change is either instant or a 0.3 second DOTween, and each element keeps its own
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Colorizer : MonoBehaviour {
    public ColorSchemes colorSchemes;
    public Gameplay gameplay;
    public ProgressManager progress;

    public bool manualColorIndex;
    public int colorIndex;

    public bool lockedColorEnabled;
    public int lockedColorIndex;

    public bool maxByProgress;

    public bool lockCharacter;

    public bool forSharing;

    public Image[] images;
    public Text[] texts;
    public SpriteRenderer[] sprites;

    private float changeColorTime = 0.3f;
    

    void Start()
    {
        // With manualColorIndex set, the owner applies colors itself through ChangeColorAndIndex.
        if (!manualColorIndex)
        {
            ChangeColor(false);
        }
    }

    public void OnChallengeIndexChanged()
    {
        if (!manualColorIndex)
        {
            ChangeColor(true);
        }
    }

    public void ChangeColor(bool animate)
    {
        Color color;
        if (forSharing)
        {
            // Min keeps a share image from showing a challenge past the best one reached. For
            // example, current 5 with best 3 uses scheme 3.
            color = colorSchemes.GetColor(Mathf.Min(gameplay.challengeIndex,progress.bestChallengeIndex), colorIndex);
        }
        else if (gameplay.challengeLocked && lockedColorEnabled)
        {
            // With maxByProgress, a locked challenge shows the best reached challenge's color,
            // except while Gameplay.unlockBestChallenge is set.
            if (maxByProgress && !Gameplay.unlockBestChallenge)
            {
                color = colorSchemes.GetColor(progress.bestChallengeIndex, colorIndex);
            }
            else
            {
                color = colorSchemes.GetLockedColor(lockedColorIndex);
            }
        }
        else if(lockCharacter)
        {
            color = colorSchemes.GetLockedColor(lockedColorIndex);
        }
        else
        {
            color = colorSchemes.GetColor(gameplay.challengeIndex, colorIndex);
        }

        if (animate)
        {
            // Only the RGB comes from the scheme, and each element's current alpha is kept.
            foreach (var i in images)
            {
                i.DOColor(new Color(color.r, color.g, color.b, i.color.a), changeColorTime);
            }
            foreach (var i in texts)
            {
                i.DOColor(new Color(color.r, color.g, color.b, i.color.a), changeColorTime);
            }
            foreach (var i in sprites)
            {
                i.DOColor(new Color(color.r, color.g, color.b, i.color.a), changeColorTime);
            }
        }
        else
        {
            foreach (var i in images)
            {
                i.color = new Color(color.r, color.g, color.b, i.color.a);
            }
            foreach (var i in texts)
            {
                i.color = new Color(color.r, color.g, color.b, i.color.a);
            }
            foreach (var i in sprites)
            {
                i.color = new Color(color.r, color.g, color.b, i.color.a);
            }
        }
    }

    public void ChangeColorAndIndex(int index, bool animate)
    {
        colorIndex = index;
        ChangeColor(animate);
    }
}
