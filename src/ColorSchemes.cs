/*
 * Holds per-challenge color palettes, a palette for locked content and per-enemy tutorial color
 * picks, all looked up by 1-based indexes.
 */
using UnityEngine;

public class ColorSchemes : MonoBehaviour
{
    public int[] tutorialColorIndexes;
    public ColorScheme lockedColorScheme;
    public ColorScheme[] colorSchemes;

    public Color GetColor(int challengeIndex, int colorIndex)
    {
        // Both indexes are 1-based: challenge 1 and color 3 read colorSchemes[0].colors[2], and
        // index 0 throws.
        return colorSchemes[challengeIndex - 1].colors[colorIndex - 1];
    }

    public Color GetLockedColor(int colorIndex)
    {
        return lockedColorScheme.colors[colorIndex - 1];
    }

    public string GetName(int challengeIndex)
    {
        return colorSchemes[challengeIndex - 1].name;
    }

    public int GetTutorialColorIndex(int enemyIndex)
    {
        return tutorialColorIndexes[enemyIndex - 1];
    }

    [System.Serializable]
    public class ColorScheme
    {
        public string name;
        public Color[] colors;
    }
}
