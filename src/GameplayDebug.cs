/*
 * Debug button handlers: one wipes saved progress, relocks characters, resets static flags of
 * several managers that would otherwise survive a scene reload, and reloads the scene; the other
 * marks the best challenge as passed and reloads into challenge mode.
 */
using UnityEngine;

public class GameplayDebug : MonoBehaviour
{
    public ProgressManager progress;
    public CharactersManager charactersManager;

    public Gameplay gameplay;
    public Player player;

    public PerfomanceManager perfomanceManager;


    public void DebugResetButtonClick()
    {
        progress.ResetProgress();
        charactersManager.LockAllCharacters();

        Gameplay.unlockBestChallenge = false;
        Gameplay.restartGameplay = false;
        Gameplay.fromHomeButton = false;
        BillingManager.purchaseState = BillingManager.PurchaseState.loading;
        BillingManager.billingProduct = null;

        GameServicesManager.logInOffered = false;

        perfomanceManager.isLowFrameRateProofed = false;
        perfomanceManager.isLowFrameRate = false;
        PerfomanceManager.areEffectsAutoDisabled = false;

        gameplay.RestartScene();
    }
    public void DebugPassButtonClick()
    {
        gameplay.challengeIndex = progress.bestChallengeIndex;
        gameplay.SetNextChallengeIndex();
        // Overrides the switch to endless that SetNextChallengeIndex makes after the tutorial is
        // passed.
        Gameplay.previousMode = Gameplay.Mode.challenge;
        gameplay.RestartScene();
    }
}
