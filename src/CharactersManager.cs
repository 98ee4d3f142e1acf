/*
 * Tracks which characters are unlocked and which is selected, saved in PlayerPrefs under keys that
 * include ProgressManager.debugSuffix. Indices 0 and 1 are always unlocked; only 2 to
 * characterNumber-1 can be locked or unlocked.
 */
using UnityEngine;

public class CharactersManager : MonoBehaviour
{
    public ProgressManager progress;

    public int characterNumber;
    public int[] characterPrices;

    public bool IsCharacterUnlocked(int i)
    {
        // Any index below 2, negatives included, counts as unlocked without reading a key.
        if (i < 2)
        {
            return true;
        }
        else
        {
            int isUnlocked = 0;
            string key = GetKey(i);
            if (PlayerPrefs.HasKey(key))
            {
                isUnlocked = PlayerPrefs.GetInt(key);
            }

            // Only a stored 1 counts as unlocked; a missing key reads as locked.
            return isUnlocked == 1;
        }
    }

    public void UnlockCharacter(int i)
    {
        if (i > 1 && i < characterNumber)
        {
            PlayerPrefs.SetInt(GetKey(i), 1);
        }
    }

    public void LockCharacter(int i)
    {
        if (i > 1 && i < characterNumber)
        {
            PlayerPrefs.SetInt(GetKey(i), 0);
        }
    }

    string GetKey(int i)
    {
        return "CharacterUnlocked" + ProgressManager.debugSuffix + "_" + i;
    }

    public int GetLockIndex()
    {
        return 0;
    }

    public int GetSelectedCharacterIndex()
    {
        string key = "SelectedCharacterIndex" + ProgressManager.debugSuffix;
        if (PlayerPrefs.HasKey(key))
        {
            int index = PlayerPrefs.GetInt(key);
            // Index 0 is never accepted. Example: a stored 5 with characterNumber 4 falls through,
            // and 1 is written and returned.
            if (index > 0 && index < characterNumber && IsCharacterUnlocked(index))
            {
                return index;
            }
        }

        SetSelectedCharacterIndex(1);
        return 1;
    }

    public void SetSelectedCharacterIndex(int i)
    {
        // Out-of-range or locked indices are ignored without error.
        if (i > 0 && i < characterNumber && IsCharacterUnlocked(i))
        {
            string key = "SelectedCharacterIndex" + ProgressManager.debugSuffix;
            PlayerPrefs.SetInt(key, i);
        }
    }

    public void LockAllCharacters()
    {
        for (int i = 2; i < characterNumber; i++)
        {
            LockCharacter(i);
        }
    }
}
