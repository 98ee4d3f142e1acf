/*
 * Drives one gameplay session as a state machine over State. It switches between challenge and
 * endless settings, and it starts play by enabling the player and enemy objects. When the player
 * dies, it routes either to a one-time rewarded second chance or to game over. Challenge
 * completion and game over both kill the player, hide the gameplay menu after a delay and end in a
 * scene reload through the publishing service's transition. The static fields survive that reload,
 * so previousMode, previousChallengeIndex and unlockBestChallenge carry the last choice into the
 * next scene, where AwakeAfterProgressLoaded and RestartGameplay read them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Gameplay : MonoBehaviour
{
    public enum Mode { challenge, endless }
    public enum State { menus, play, challengePassed, secondChance, gameOver, pause }

    /// <summary>
    /// Static, so it keeps its value across SceneManager.LoadScene; RestartGameplay reads it to
    /// pick which settings to reapply.
    /// </summary>
    public static Mode previousMode = Mode.endless;
    public static int previousChallengeIndex;
    public static bool fromHomeButton = true;
    /// <summary>
    /// Set by SetNextChallengeIndex when the stored best rises; SetChallengeSettings then jumps
    /// straight to the new best challenge and marks it locked.
    /// </summary>
    public static bool unlockBestChallenge;
    public static bool restartGameplay = false;

    /// <summary>
    /// Instance flag read by Player.InitState: when true, the player starts at the endless position
    /// even in challenge mode, without the grow-in tween.
    /// </summary>
    public bool restartedGameplay = false;

    public State state;
    public Mode mode;

    public ProgressManager progress;
    public bool tutorial { get; private set; }

    public float waterLevel;

    public int challengeIndex;
    public bool challengeLocked;
    public GameObject playerObject;
    public Player player;
    public GameObject enemiesObject;
    public Enemies enemies;
    public int colorIndex = 1;

    public GameObject jumpTrigger;
    public GameObject jumpTriggerBottom;

    public GameplayMenu gameplayMenu;
    public PauseMenu pauseMenu;

    public int enemyNumber { get; private set; }

    public bool secondChanceAvailable { get; private set; }


    /// <summary>
    /// Must run after progress is loaded because it reads bestChallengeIndex. A remembered index of
    /// 0 (never set) or one above the best falls back to the best: with best 3, previous 0 gives 3,
    /// previous 2 gives 2, previous 5 gives 3.
    /// </summary>
    public void AwakeAfterProgressLoaded()
    {
        // Only the tutorial is reached so far, so the default mode becomes challenge.
        if (progress.bestChallengeIndex == 1)
        {
            previousMode = Mode.challenge;
        }

        if (previousChallengeIndex == 0 || previousChallengeIndex > progress.bestChallengeIndex)
        {
            challengeIndex = progress.bestChallengeIndex;
        }
        else
        {
            challengeIndex = previousChallengeIndex;
        }
    }

    public void SetChallengeSettings()
    {
        previousMode = mode = Mode.challenge;

        if (unlockBestChallenge)
        {
            challengeIndex = progress.bestChallengeIndex;
        }

        previousChallengeIndex = challengeIndex;

        // True either when jumping to a freshly unlocked best or when the index lies beyond the
        // best.
        challengeLocked = unlockBestChallenge || challengeIndex > progress.bestChallengeIndex;

        tutorial = challengeIndex == 1;

        // The tutorial uses 9 enemies; otherwise ten per level above the first, so challenge 3
        // gives 20.
        enemyNumber = tutorial ? 9 : (challengeIndex - 1) * 10;

        secondChanceAvailable = !(challengeIndex == 1);

        DoozyUI.UIManager.SendGameEvent("UpdateMenu");
    }
    public void SetEndlessSettings()
    {
        previousMode = mode = Mode.endless;

        // Keeps the remembered challenge within 1..best, so switching back to challenge mode never
        // lands on an unreached level.
        challengeIndex = Mathf.Clamp(challengeIndex, 1, progress.bestChallengeIndex);

        challengeLocked = false;

        tutorial = false;

        enemyNumber = 0;

        secondChanceAvailable = true;

        DoozyUI.UIManager.SendGameEvent("UpdateMenu");
    }

    /// <summary>
    /// Both start methods have the same body; the mode-specific setup is done beforehand by
    /// SetChallengeSettings or SetEndlessSettings.
    /// </summary>
    public void StartChallengeGameplay()
    {
        GameStats.OnGameplayStarted();
        state = State.play;
        ActivateGameObjects();
    }
    public void StartEndlessGameplay()
    {
        GameStats.OnGameplayStarted();
        state = State.play;
        ActivateGameObjects();
    }
    /// <summary>
    /// Reapplies the settings of the last mode from the static previousMode rather than mode, then
    /// starts play without going through the menus.
    /// </summary>
    public void RestartGameplay()
    {
        restartedGameplay = true;


        switch (previousMode)
        {
            case Mode.challenge:
                SetChallengeSettings();
                StartChallengeGameplay();
                break;

            case Mode.endless:
                SetEndlessSettings();
                StartEndlessGameplay();
                break;



        }

        DoozyUI.UIManager.ShowUiElement("GameplayMenu");
        restartGameplay = false;
    }
    private void ActivateGameObjects()
    {
        playerObject.SetActive(true);
        enemiesObject.SetActive(true);
        DoozyUI.UIAnimator.PlaySound("StartGameplay");
    }

    public void SetActivePlayerJump(bool value)
    {
        jumpTrigger.SetActive(value);
        jumpTriggerBottom.SetActive(value);
    }

    /// <summary>
    /// The player is killed before the index is advanced. The delayed Invoke calls use method names
    /// as strings, so renaming HideGameplayMenu or ShowChallengePassedAds silently breaks them. The
    /// menu hides at 0.6 s and the transition starts at 1 s.
    /// </summary>
    public void SetChallengePassedState()
    {
        GameStats.OnGameplayCompleted();
        state = State.challengePassed;
        player.Kill();
        SetNextChallengeIndex();
        gameplayMenu.DisablePauseButton();
        Invoke("HideGameplayMenu", 0.6f);
        Invoke("ShowChallengePassedAds", 1f);
        DoozyUI.UIAnimator.PlaySound("GameWin");
    }
    private void ShowChallengePassedAds()
    {
        // The scene reload happens only in the transition callback, so the static fields must
        // already hold the next session's choices by then.
        PublishingService.Instance.ShowSceneTransition(() => { RestartScene(); });
    }

    /// <summary>
    /// Compares the best index before and after saving challengeIndex + 1. Example: with best 3 and
    /// challenge 3 passed, 4 is saved; if the stored best becomes 4, unlockBestChallenge is set.
    /// Passing the tutorial (best 1 to 2) also switches the default mode to endless.
    /// </summary>
    public void SetNextChallengeIndex()
    {
        int previousBestChallengeIndex = progress.bestChallengeIndex;

        progress.SaveChallengeIndex(challengeIndex + 1);

        int newBestChallengeIndex = progress.bestChallengeIndex;

        if (previousBestChallengeIndex == 1 && newBestChallengeIndex == 2)
        {
            previousMode = Mode.endless;
        }

        if (newBestChallengeIndex > previousBestChallengeIndex)
        {
            unlockBestChallenge = true;
        }
    }

    /// <summary>
    /// A second chance needs all three: not yet used this session (and never on challenge 1), at
    /// least one enemy killed, and a rewarded video ready. The flag is cleared at once, so a second
    /// death always goes to game over.
    /// </summary>
    public void SetSecondChanceOrGameOverState()
    {
        if (secondChanceAvailable && enemies.enemyKilledNumber > 0 && PublishingService.Instance.IsRewardedVideoReady())
        {
            SetSecondChanceState();
            secondChanceAvailable = false;
        }
        else
        {
            GameStats.OnGameplayFailed();
            SetGameOverState();
        }
    }
    /// <summary>
    /// Keeps the player alive in the secondChance state, where Player still updates and bounces on
    /// enemies but cannot kill or recolor them; jump input and spawning stay off until
    /// ContinueGameplay.
    /// </summary>
    private void SetSecondChanceState()
    {
        state = State.secondChance;

        SetActivePlayerJump(false);

        enemies.StopSpawning();

        gameplayMenu.HideTopElements();
        DoozyUI.UIManager.ShowUiElement("SecondChanceMenu");
    }

    public void SetGameOverState()
    {
        state = State.gameOver;

        player.Kill();

        enemies.StopSpawning();

        gameplayMenu.DisablePauseButton();

        Invoke("HideGameplayMenu", 0.6f);
        Invoke("ShowGameOverAds", 1f);
    }
    private void ShowGameOverAds()
    {
        PublishingService.Instance.ShowSceneTransition(() => { RestartScene(); });
    }

    public void SecondChanceYesAnswer()
    {
        HideSecondChanceMenu();

        // Called by name after 0.4 s.
        Invoke("ShowRewardedAds", 0.4f);
    }
    private void ShowRewardedAds()
    {
        // Pauses while the video plays and unpauses in the callback before acting on the result,
        // whether it succeeded or not.
        PauseGameplay();
        PublishingService.Instance.ShowRewardedVideo((bool isSuccess) =>
        {
            UnpauseGameplay();

            if (isSuccess)
            {
                GameStats.ReviveComplete();
                DoozyUI.UIManager.ShowUiElement("ContinueMenu");
            }
            else
            {
                GameStats.OnGameplayFailed();
                SetGameOverState();
            }
        });
    }
    public void SecondChanceNoAnswer()
    {
        GameStats.OnGameplayFailed();
        SetGameOverState();

        DoozyUI.UIAnimator.PlaySound("RestartAndExit");
        // Uses the same 0.6 s delay that game over uses for hiding the gameplay menu.
        Invoke("HideSecondChanceMenu", 0.6f);
    }
    /// <summary>
    /// Undoes SetSecondChanceState, restoring play state, jump input, spawning and the top UI
    /// elements.
    /// </summary>
    public void ContinueGameplay()
    {
        state = State.play;
        SetActivePlayerJump(true);
        enemies.StartSpawning();
        enemies.WaitMoreAfterSecondChance();
        gameplayMenu.ShowTopElements();

        DoozyUI.UIAnimator.PlaySound("SecondChanceStart");
    }
    private void HideGameplayMenu()
    {
        DoozyUI.UIManager.HideUiElement("GameplayMenu");
    }
    private void HideSecondChanceMenu()
    {
        DoozyUI.UIManager.HideUiElement("SecondChanceMenu");
    }

    public void HomeButtonClickFromShop()
    {
        // Both checks run, but mode holds a single value, so at most one menu is shown.
        if (mode == Mode.endless)
        {
            DoozyUI.UIManager.ShowUiElement("ModeSelectMenu");
            DoozyUI.UIManager.SendGameEvent("SetEndlessSettings");
        }
        if (mode == Mode.challenge)
        {
            DoozyUI.UIManager.ShowUiElement("ChallengeSelectMenu");
            DoozyUI.UIManager.SendGameEvent("SetChallengeSettings");
        }
    }

    /// <summary>
    /// Every scene-ending path in this class, and the debug buttons, reload through here by scene
    /// name.
    /// </summary>
    public void RestartScene()
    {
        SceneManager.LoadScene("Scene");
    }

    public void OnPauseButtonClick()
    {
        // Acts only from play, so a pause request during secondChance, gameOver or challengePassed
        // is ignored.
        if (state == State.play)
        {
            state = State.pause;

            gameplayMenu.HideTopElements();
            DoozyUI.UIManager.ShowUiElement("PauseMenu");
            PauseGameplay();
        }
    }
    public void OnResumeButtonClick()
    {
        if (state == State.pause)
        {
            state = State.play;

            gameplayMenu.ShowTopElements();
            DoozyUI.UIManager.HideUiElement("PauseMenu");
            UnpauseGameplay();

        }
    }
    /// <summary>
    /// Toggles only when gamePaused reports the opposite state, so these two methods can be called
    /// without knowing the current pause state.
    /// </summary>
    public void PauseGameplay()
    {
        if (!DoozyUI.UIManager.gamePaused)
        {
            DoozyUI.UIManager.TogglePause();
        }
    }
    public void UnpauseGameplay()
    {
        if (DoozyUI.UIManager.gamePaused)
        {
            DoozyUI.UIManager.TogglePause();
        }
    }
    public void PlayMenuOpenSound()
    {
        DoozyUI.UIAnimator.PlaySound("MenuOpen");
    }
    public void PlayMenuCloseSound()
    {
        DoozyUI.UIAnimator.PlaySound("MenuClose");
    }

    /// <summary>
    /// Unity calls this when the application is paused or resumed. Only pausing is handled, through
    /// the pause button path, so the pause menu stays open when the app returns.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnPauseButtonClick();
        }
    }
}
