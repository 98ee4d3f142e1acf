/*
 * Moves the selected challenge one index left or right. It hides itself at the end of the range,
 * or while only the first challenge has been reached.
 */
using UnityEngine;
using DoozyUI;

public class ArrowButton : MonoBehaviour
{

    public Gameplay gameplay;
    public ProgressManager progress;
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

    void InitState()
    {
        // InitState and UpdateState share this condition and differ only in the bool passed to
        // Hide and Show.
        if (LimitArchieved() || progress.bestChallengeIndex == 1)
        {
            buttonElement.Hide(true);
        }
        else {
            buttonElement.Show(true);
        }
    }

    public void UpdateState() {
        if (LimitArchieved() || progress.bestChallengeIndex == 1)
        {
            buttonElement.Hide(false);
        }
        else {
            buttonElement.Show(false);
        }
    }



    public void OnButtonClick()
    {
        if (!LimitArchieved())
        {
            // For example, the right arrow at index 3 proposes 4. The proposal passes through
            // progress.ProofChallengeIndex before being stored and applied.
            gameplay.challengeIndex = progress.ProofChallengeIndex( gameplay.challengeIndex + ChallengeIndexStep());

            gameplay.SetChallengeSettings();
        }
    }

    bool LimitArchieved()
    {
        // The left arrow stops at challenge 1 and the right arrow at progress.maxChallengeIndex.
        return (type == Type.left && gameplay.challengeIndex == 1) || (type == Type.right && gameplay.challengeIndex == progress.maxChallengeIndex);
    }

    int ChallengeIndexStep()
    {
        if (type == Type.left)
            return -1;
        if (type == Type.right)
            return 1;

        return 0;
    }

}
