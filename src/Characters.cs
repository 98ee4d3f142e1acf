/*
 * Shows one character object at a time from an array, switching by index and telling the colorizer
 * whether the shown character is still locked according to the manager.
 */
using UnityEngine;

public class Characters : MonoBehaviour
{
    public CharactersManager charactersManager;
    public GameObject[] characters;
    public int activeCharacterIndex;
    public Colorizer colorizer;

    public void InitCharacter()
    {
        DeactivateAllCharacters();
        ActivateSelectedCharacter();
    }

    public void UpdateActiveCharacter()
    {
        ActivateCharacter(activeCharacterIndex);
    }

    public void ActivateCharacter(int i)
    {
        // The old entry is hidden before the index moves, so activeCharacterIndex must already be
        // a valid index when this runs.
        characters[activeCharacterIndex].SetActive(false);

        activeCharacterIndex = i;

        characters[activeCharacterIndex].SetActive(true);

        if (colorizer)
            colorizer.lockCharacter = !charactersManager.IsCharacterUnlocked(activeCharacterIndex);
    }

    public void ActivateSelectedCharacter()
    {
        ActivateCharacter(charactersManager.GetSelectedCharacterIndex());
    }

    public void ActivateLockCharacter()
    {
        ActivateCharacter(charactersManager.GetLockIndex());
    }

    public void ActivatePreviousCharacter()
    {
        // Browsing stops at index 1, not 0, and at characterNumber - 1, so entry 0 is reached only
        // through a direct ActivateCharacter call.
        int i = Mathf.Max(activeCharacterIndex - 1, 1);
        ActivateCharacter(i);
    }

    public void ActivateNextCharacter()
    {
        int i = Mathf.Min(activeCharacterIndex + 1, charactersManager.characterNumber - 1);
        ActivateCharacter(i);
    }

    public void DeactivateAllCharacters()
    {
        foreach (GameObject character in characters)
            character.SetActive(false);
    }
}
