/*
 * Moves the shop's active character backward or forward and hides the arrow at either end of the
 * character list. Every click sends the UpdateMenu game event, even at a limit, so listening menus
 * refresh.
 */
using UnityEngine;
using DoozyUI;

public class ArrowShopButton : MonoBehaviour {

    public Characters characters;
    public CharactersManager charactersManager;
    public UIElement buttonElement;

    public enum Type
    {
        left, right
    };
    public Type type;

    void Start()
    {
        InitState();
    }
    public void OnButtonClick()
    {
        if (!LimitArchieved())
        {
            if (type == Type.left)
            {
                characters.ActivatePreviousCharacter();
            }
            if (type == Type.right)
            {
                characters.ActivateNextCharacter();
            }
        }

        UIManager.SendGameEvent("UpdateMenu");
    }

    void InitState()
    {
        if (LimitArchieved())
        {
            buttonElement.Hide(true);
        }
        else
        {
            buttonElement.Show(true);
        }
    }

    public void UpdateState()
    {
        if (LimitArchieved())
        {
            buttonElement.Hide(false);
        }
        else
        {
            buttonElement.Show(false);
        }
    }


    bool LimitArchieved()
    {
        // The left limit is index 1, not 0, and the right limit is characterNumber - 1. For
        // example, with characterNumber 5 the right arrow hides at index 4.
        return (type == Type.left && characters.activeCharacterIndex == 1) || (type == Type.right && characters.activeCharacterIndex == charactersManager.characterNumber - 1);
    }


}
