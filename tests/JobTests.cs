/*
 * Drives the whole game through Game.Launch and Game.Run and checks the printed lines (shown and
 * hidden menus, texts, sounds, analytics, store and service messages) along with the game's static
 * objects such as GameScene.progress. Tests run one at a time, and every launch restores the
 * game's static fields and by default deletes the tests' data folder, so no test depends on
 * another's order. A launch with newPlayer false keeps the saved files, which is how the tests
 * check what lasts between runs. Plug-in answers come half a second after the call, so a click is
 * usually followed by a wait before its result is checked.
 */
using System.IO;
using System.Linq;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, run through the start's scene and commands.
/// </summary>
public class JobTests
{
    [Fact]
    public void LaunchShowsChallengeSelectToANewPlayerAndModeSelectLater()
    {
        // A launch with the default newPlayer deletes the tests' data folder first, so no saved
        // progress is left over from an earlier test.
        string first = Game.Launch();
        Assert.Contains("show ChallengeSelectMenu", first);
        Game.Run("click DebugPassButton", "wait 1");

        // newPlayer false keeps the folder, so the PlayerPrefs file written after the pass is
        // loaded again and the saved bestChallengeIndex of 2 is read back.
        string next = Game.Launch(newPlayer: false);
        Assert.Contains("show ModeSelectMenu", next);
        Assert.DoesNotContain("ChallengeSelectMenu", next);
        Assert.Equal(2, GameScene.progress.bestChallengeIndex);
    }

    [Fact]
    public void ChallengeSelectBrowsesLocksAndUnlocksAfterAPass()
    {
        Game.Launch();
        // The output of both looks is joined into one string, so each Contains below passes if
        // either look printed the line, at 0.3 s or at 1.3 s after the pass.
        string unlock = Game.Run("click DebugPassButton", "wait 0.3", "look", "wait 1", "look");
        Assert.Contains("text PlayButton: PLAY #808080FF", unlock);
        Assert.Contains("sound CharacterUnlock", unlock);
        Assert.Contains("text TitleText: SUNSET #FF6B35FF", unlock);
        Assert.Contains("text DescriptionText: 10 PIXELS", unlock);

        // One step right from the newly unlocked challenge reaches one that is still locked: its
        // characters read LOCKED and clicking PlayButton is refused as disabled.
        string locked = Game.Run("click RightArrowButton", "look", "click PlayButton");
        Assert.Contains("text TitleText: FOREST", locked);
        Assert.Contains("text DescriptionText: 20 PIXELS", locked);
        Assert.Contains("text Character0: LOCKED", locked);
        Assert.Contains("PlayButton is disabled", locked);
        // Two steps left reach the first challenge, where the left arrow is hidden.
        Assert.Contains("hide LeftArrowButton", Game.Run("click LeftArrowButton", "click LeftArrowButton"));
        // Going to the shop and back home does not lose the choice: the Play click starts the
        // challenge at index 2.
        string shopAndBack = Game.Run("click RightArrowButton", "click RightArrowButton", "click ShopButton", "click HomeButton", "click PlayButton");
        Assert.Contains("show GameplayMenu", shopAndBack);
        Assert.Equal(2, GameScene.gameplay.challengeIndex);
    }

    [Fact]
    public void AChallengeSpawnsBouncesPopsRecoloursCountsDownAndIsPassed()
    {
        Game.Launch();
        // The 25 s run gets no tap command, yet the sounds checked show that the ball bounced,
        // popped pixels and changed colour.
        string play = Game.Run("click DebugPassButton", "wait 1", "click PlayButton", "wait 25", "look");
        Assert.Contains("sound EnemyKilled", play);
        Assert.Contains("sound PlayerChangeColor", play);
        Assert.Contains("sound PlayerJump", play);
        // The score line counts down the pixels that are left: with 3 popped, for example, it
        // reads 10 - 3 = 7.
        Assert.Contains("text ScoreUnderText: " + (10 - GameScene.enemies.enemyKilledNumber), play);

        // Pop calls OnPlayerKillContact on live pixels until enemyKilledNumber reaches 10, and the
        // 2 s wait lets the win play out and the scene reload; the pass raises bestChallengeIndex
        // from 2 to 3.
        string pass = Game.Pop(10) + Game.Run("wait 2");
        Assert.Contains("sound GameWin", pass);
        Assert.Contains("load scene Scene", pass);
        Assert.Equal(3, GameScene.progress.bestChallengeIndex);
    }

    [Fact]
    public void TheTutorialWaitsForTheFirstTapThenGivesWavesOfThreeHintsAndTheHand()
    {
        Game.Launch();
        // Before the first tap nothing spawns, even after 5 s: the look shows no Enemy(Clone)
        // object.
        string before = Game.Run("click PlayButton", "wait 5", "look");
        Assert.Contains("TAP ANYWHERE / TO JUMP", before);
        Assert.DoesNotContain("Enemy(Clone)", before);

        string tutorial = Game.Run("tap", "wait 2", "look");
        Assert.Contains("JUMP ON A <color=#FF358BFF>PIXEL</color> / TO POP IT", tutorial);
        // Each round plays up to 2 s in 0.1 s steps, and the loop stops once a scene reload has
        // been printed, so the tutorial gets at most 60 rounds, 120 s.
        for (int i = 0; i < 60 && !tutorial.Contains("load scene"); i++)
        {
            // Pixels come in waves of three: while fewer than 3 are popped at most 3 may have
            // spawned, and while fewer than 6 are popped at most 6; with 4 popped, say, a seventh
            // spawn fails the test, and from 6 popped on there is no limit.
            Assert.True(GameScene.enemies.enemySpawnedNumber <= (GameScene.enemies.enemyKilledNumber < 3 ? 3 : 6) || GameScene.enemies.enemyKilledNumber >= 6);
            tutorial += Game.Play(2);
        }
        Assert.Contains("show TutorialHand", tutorial);
        Assert.Contains("sound GameWin", tutorial);
        // The menu may show in the output already gathered or within one more second, so both are
        // joined before the check.
        Assert.Contains("show ModeSelectMenu", tutorial + Game.Run("wait 1"));
    }

    [Fact]
    public void AnEndlessRunScoresKeepsTheBestCountsCoinsAndSwitchesPalettes()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click DebugPassButton", "wait 1", "click HomeButton", "click EndlessButton");
        // Pop(10) pops ten pixels, and the look 0.5 s later shows the score and the coins; the
        // CoinsWidget check reads coinsNumber after the run, so it matches whatever count was
        // earned.
        string run = Game.Pop(10) + Game.Run("wait 0.5", "look");
        Assert.Contains("show Score", run);
        Assert.Contains("text ScoreUnderText: 10", run);
        Assert.Contains("sound GetCoin1", run);
        Assert.Contains("text CoinsWidget: " + GameScene.progress.coinsNumber, run);
        Assert.True(GameScene.progress.coinsNumber >= 1);
        Assert.Equal(10, GameScene.progress.bestEnemyNumber);
        Assert.Equal(2, GameScene.gameplay.challengeIndex);
    }

    [Fact]
    public void ALostRunOffersASecondChanceOnceThenGameOverGoesBackToTheMenus()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "click EndlessButton");
        // With no taps for 90 s a pixel reaches the top, the run is lost and the second chance
        // menu is offered.
        string lost = Game.Run("wait 90");
        Assert.Contains("sound EnemyReachTop", lost);
        Assert.Contains("show SecondChanceMenu", lost);

        // Yes plays a rewarded video, and after ContinueButton the run is back in the play state.
        string yes = Game.Run("click YesButton", "wait 2", "click ContinueButton");
        Assert.Contains("ad: rewarded video", yes);
        Assert.Contains("show ContinueMenu", yes);
        Assert.Equal(Gameplay.State.play, GameScene.gameplay.state);

        // A second loss in the same run gets no second chance offer and ends with an interstitial
        // ad.
        string over = Game.Run("wait 90");
        Assert.DoesNotContain("show SecondChanceMenu", over);
        Assert.Contains("ad: interstitial", over);
        Assert.Contains("show ModeSelectMenu", over + Game.Run("wait 1"));
    }

    [Fact]
    public void TheSecondChanceNoAnswerEndsTheRun()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "click EndlessButton", "wait 90");
        // No ends the run at once: the endless analytics event is sent and the menus come back.
        string no = Game.Run("click NoButton", "wait 2");
        Assert.Contains("analytics endless", no);
        Assert.Contains("hide SecondChanceMenu", no);
        Assert.Contains("show ModeSelectMenu", no + Game.Run("wait 1"));
    }

    [Fact]
    public void ThePauseMenuStopsTheRunResumesAndGoesHomeOrRestarts()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "click EndlessButton", "wait 3");
        // The ball's position is kept to show that 2 s in the pause menu do not move it, while the
        // second after Resume does.
        Vector2 ball = GameScene.player.body.position;
        Assert.Contains("show PauseMenu", Game.Run("click PauseButton", "wait 2"));
        Assert.Equal(ball, GameScene.player.body.position);
        // The newline makes the check need a line that ends right after the sound name.
        Assert.Contains("sound ButtonClick\n", Game.Run("click SoundButton", "click SoundButton"));
        // Last picks the most recently created active object named SoundButton; its scale differs
        // from one just after the clicks and is back to one 0.5 s later.
        Transform soundButton = Host.Objects.Last(obj => obj.name == "SoundButton" && obj.activeInHierarchy).transform;
        Assert.NotEqual(Vector3.one, soundButton.localScale);
        Game.Run("wait 0.5");
        Assert.Equal(Vector3.one, soundButton.localScale);
        Assert.Contains("hide PauseMenu", Game.Run("click ResumeButton", "wait 1"));
        Assert.NotEqual(ball, GameScene.player.body.position);

        // Going to the background and back during a run opens the pause menu.
        Assert.Contains("show PauseMenu", Game.Run("background", "foreground"));
        // Restart reloads the scene, and a new run is in the play state within the same 2 s.
        string restart = Game.Run("click RestartButton", "wait 2");
        Assert.Contains("load scene Scene", restart);
        Assert.Contains("sound StartGameplay", restart);
        Assert.Equal(Gameplay.State.play, GameScene.gameplay.state);

        Assert.Contains("show ModeSelectMenu", Game.Run("click PauseButton", "click HomeButton", "wait 2", "wait 0.1"));
    }

    [Fact]
    public void TheShopUnlocksWithCoinsAndTheBallWearsTheSelectedCharacter()
    {
        Game.Launch();
        // Two rewarded videos of 50 coins each give 100 coins, the price of the character one step
        // to the right.
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "click ShopButton", "click EarnButton", "wait 2", "click EarnButton", "wait 2");
        // The unlock spends all 100 coins: the event reports coin_balance=100, the character shows
        // SELECTED and the widget reads 0.
        string shop = Game.Run("click RightArrowButton", "look", "click UnlockButton", "look");
        Assert.Contains("text UnlockButton: 100", shop);
        Assert.Contains("analytics character_1_purchased coin_balance=100", shop);
        Assert.Contains("text SelectedButton: SELECTED", shop);
        Assert.Contains("text CoinsWidget: 0", shop);
        Game.Run("click LeftArrowButton", "click SelectButton");
        Assert.Equal(1, GameScene.charactersManager.GetSelectedCharacterIndex());
        // The next character that is still locked costs 250.
        Assert.Contains("text LockedButton: 250", Game.Run("click RightArrowButton", "click SelectButton", "click RightArrowButton", "look"));

        string play = Game.Run("click HomeButton", "click EndlessButton", "wait 1", "look");
        Assert.Contains("sprite Character2", play);
        Assert.DoesNotContain("sprite Character1", play);
    }

    [Fact]
    public void AVideoEarnsFiftyCoins()
    {
        Game.Launch();
        // One rewarded video from the shop takes a new player from 0 to 50 coins.
        string earn = Game.Run("click ShopButton", "click EarnButton", "wait 2", "look");
        Assert.Contains("ad: rewarded video", earn);
        Assert.Contains("analytics RV_shop_complete coin_balance=50", earn);
        Assert.Contains("text CoinsWidget: 50", earn);
    }

    [Fact]
    public void TheNoAdsPurchaseShowsThePriceIsAnsweredUnpaidAndCanBeTriedAgain()
    {
        Game.Launch();
        // While the product answer has not arrived, the button reads LOADING... and a click only
        // shows the not-available alert.
        string loading = Game.Run("click ShopButton", "look", "click PurchaseDisabledButton");
        Assert.Contains("text PurchaseDisabledButton: LOADING...", loading);
        Assert.Contains("alert: Purchase not available", loading);

        // After a second the product is known, and its price and currency fill the button.
        Assert.Contains("text PurchaseButton: FOR 1.99 USD", Game.Run("wait 1", "look"));
        // Billing answers every purchase as failed half a second later, and PROCESSING shows in
        // between.
        string buy = Game.Run("click PurchaseButton", "look", "wait 1", "look");
        Assert.Contains("store: buy noads for 1.99 USD: not paid", buy);
        Assert.Contains("text PurchaseDisabledButton: PROCESSING...", buy);
        Assert.Contains("alert: Purchase failed", buy);
        // Searching only after the failure alert checks that the price comes back, so the purchase
        // can be tried again.
        Assert.Contains("text PurchaseButton: FOR 1.99 USD", buy.Substring(buy.IndexOf("alert: Purchase failed")));
        // Nothing was paid, so no-ads is not owned and no coins were given.
        Assert.False(BillingManager.IsPurchaseMade());
        Assert.Equal(0, GameScene.progress.coinsNumber);
    }

    [Fact]
    public void SignInReportsTheBestScoreAndAchievementsWhichTheirScreensShow()
    {
        Game.Launch();
        // A best score of 12 and a saved achievement value of 600 are set before sign-in, so the
        // first reports send them.
        GameScene.progress.SaveEnemyNumber(12);
        PlayerPrefs.SetInt("PixelAchievementValue" + ProgressManager.debugSuffix, 600);
        // Sign-in answers after half a second, and the 2 s wait covers both it and the reports
        // that follow.
        string signIn = Game.Run("click DebugPassButton", "wait 2");
        Assert.Contains("game services: signed in", signIn);
        Assert.Contains("log SendScoreToLeaderboard => 12", signIn);
        Assert.Contains("log UnlockAchievement => SilverPixel", signIn);
        // With a value of 600, SilverPixel is unlocked but GoldenPixel is not; the achievements
        // screen below prints BronzePixel and SilverPixel at 100% and GoldenPixel at 0%.
        Assert.DoesNotContain("GoldenPixel", signIn);

        string screens = Game.Run("click HomeButton", "click LeaderboardButton", "click AchievementsButton");
        Assert.Contains("leaderboard Score: 12", screens);
        Assert.Contains("achievements: BronzePixel 100%, SilverPixel 100%, GoldenPixel 0%", screens);
        // With the user signed in, GameServicesButton signs out.
        Assert.Contains("game services: signed out", Game.Run("click ChallengesButton", "click GameServicesButton", "wait 1"));
    }

    [Fact]
    public void ShareSendsTheBestScoreWithAnImage()
    {
        Game.Launch();
        GameScene.progress.SaveEnemyNumber(7);
        // The share text carries the best score of 7, and the attached texture is 512 by 512.
        string share = Game.Run("click DebugPassButton", "wait 1", "click ShareButton", "wait 1");
        Assert.Contains("analytics share", share);
        Assert.Contains("share sheet: Beat my score 7 in", share);
        Assert.Contains("with image 512x512", share);
    }

    [Fact]
    public void TheRatePromptShowsWhenDueAndRatingOpensTheStore()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "wait 240", "click EndlessButton", "wait 90");
        // Rating opens the store page through Application.OpenURL, whose URL is printed, and the
        // menus come back afterwards.
        string rate = Game.Run("click NoButton", "wait 2", "click RateButton", "wait 1");
        Assert.Contains("show RateAppMenu", rate);
        Assert.Contains("open URL market://details?id=com.norsano.nopixels", rate);
        Assert.Contains("show ModeSelectMenu", rate);
    }

    [Fact]
    public void SoundCanBeTurnedOffAndStaysOff()
    {
        Game.Launch();
        // Sound is turned off at the first click, so the output from the analytics line on must
        // hold no sound line.
        string off = Game.Run("click SoundButton", "click RightArrowButton", "look");
        Assert.Contains("analytics sound on_off=off", off);
        Assert.DoesNotContain("sound ", off.Substring(off.IndexOf("on_off=off")));
        Assert.Contains("text SoundOffIcon: SOUND OFF", off);

        // The setting is saved: after a relaunch that keeps the data, 3 s of play print no sound
        // at all.
        string next = Game.Launch(newPlayer: false) + Game.Run("click PlayButton", "wait 3");
        Assert.DoesNotContain("sound ", next);
    }

    [Fact]
    public void TheBackKeyGoesBackPausesAndOffersToQuit()
    {
        Game.Launch();
        // Escape acts by screen: it opens and closes the exit menu on the first menu, leads to the
        // mode select menu after the pass, and pauses or resumes a run.
        Assert.Contains("show ExitAppMenu", Game.Run("key Escape"));
        Assert.Contains("hide ExitAppMenu", Game.Run("key Escape"));
        Game.Run("click DebugPassButton", "wait 1");
        Assert.Contains("show ModeSelectMenu", Game.Run("key Escape"));
        Assert.Contains("show PauseMenu", Game.Run("click EndlessButton", "wait 1", "key Escape"));
        Assert.Contains("hide PauseMenu", Game.Run("key Escape"));

        string quit = Game.Run("click PauseButton", "click HomeButton", "wait 2", "wait 0.1", "key Escape", "click QuitButton");
        Assert.Contains("tapalka OnEnterBackground", quit);
        Assert.True(Host.quitting);
    }

    [Fact]
    public void AnalyticsReportTheSessionAndTheRun()
    {
        Assert.Contains("analytics session_start coin_balance=0", Game.Launch());
        // Going to the background pauses the run, so its timed attempt event ends with
        // outcome=paused; the quit command then closes the session.
        string run = Game.Run("click PlayButton", "wait 2", "background", "foreground", "wait 60", "quit");
        Assert.Contains("analytics attempt_length_challenge_0 (timed)", run);
        Assert.Contains("analytics end attempt_length_challenge_0 coins_collected=0 outcome=paused", run);
        Assert.Contains("analytics tutorial_step_length (timed)", run);
        // The previous session's session_end is printed by the next launch, which keeps the saved
        // data.
        Assert.Contains("analytics session_end session_time=60 coin_balance=0", Game.Launch(newPlayer: false));

        // With the session time saved and notReadyForTest set during the launch, session_end is
        // checked in the output of the next 0.1 s step rather than the launch's.
        PlayerPrefs.SetFloat("RealSessionTime" + ProgressManager.debugSuffix, 60);
        PSDKMgr.Instance.notReadyForTest = true;
        Game.Launch(newPlayer: false);
        PSDKMgr.Instance.notReadyForTest = false;
        Assert.Contains("analytics session_end session_time=60", Game.Run("wait 0.1"));
    }

    [Fact]
    public void SlowFramesWarnThenTurnTheEffectsOffForGood()
    {
        Game.Launch();
        // At 20 fps the first look shows the warning and the second, 3 s later, shows the water
        // without its shader; the OLDTVScreen effect on the camera is disabled as well.
        string slow = Game.Run("fps 20", "wait 3", "look", "wait 3", "look");
        Assert.Contains("text PerfomanceWarning", slow);
        Assert.Contains("sprite WaterWithoutShader", slow);
        Assert.False(Host.Objects.First(obj => obj.name == "Main Camera").GetComponent<OLDTVScreen>().enabled);

        // Back at 60 fps and after a scene reload, the effects stay off and the warning is gone.
        string reloaded = Game.Run("fps 60", "click DebugPassButton", "wait 1", "look");
        Assert.Contains("sprite WaterWithoutShader", reloaded);
        Assert.DoesNotContain("PerfomanceWarning", reloaded);
    }

    [Fact]
    public void TheCameraBordersAndBackgroundFitTheScreen()
    {
        Game.Launch();
        // Screen is 1080 by 1920, an aspect of 0.5625, so an orthographic size of 5 shows 10 units
        // high and 5.625 wide, the background's scale; 5.625 / 2 + 0.5 gives the left border's
        // 3.3125, and 5.625 + 2 gives the top border's width of 7.625.
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
        Transform top = Host.Objects.First(obj => obj.name == "TopBorder").transform;
        Assert.Equal(new Vector3(0, 5.125f, 0), top.position);
        Assert.Equal(new Vector3(7.625f, 1, 1), top.localScale);
        Assert.Equal(new Vector3(-3.3125f, 0, 0), Host.Objects.First(obj => obj.name == "LeftBorder").transform.position);
        Assert.Equal(new Vector3(5.625f, 10, 1), Host.Objects.First(obj => obj.name == "Background").transform.localScale);
    }

    [Fact]
    public void DebugPassAndResetChangeTheSavedProgress()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click DebugPassButton", "wait 1");
        // Two passes from 1 give 3; reset brings it back to 1 and clears the coins and the
        // unlocked characters.
        Assert.Equal(3, GameScene.progress.bestChallengeIndex);
        GameScene.progress.SaveCoinsNumber(500);
        GameScene.charactersManager.UnlockCharacter(2);

        Game.Run("click DebugResetButton", "wait 1");
        Assert.Equal(1, GameScene.progress.bestChallengeIndex);
        Assert.Equal(0, GameScene.progress.coinsNumber);
        Assert.False(GameScene.charactersManager.IsCharacterUnlocked(2));
    }

    [Fact]
    public void MoreGamesOpensTheAppShelf()
    {
        Game.Launch();
        Assert.Contains("app shelf: more games", Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "click MoreGamesButton"));
    }

    [Fact]
    public void DiskStorageKeepsFilesUnderThePersistentDataPath()
    {
        Game.Launch();
        // A missing file gives false, null and an empty string.
        Assert.False(DiskStorage.Exists("notes.txt"));
        Assert.Null(DiskStorage.Read("notes.txt"));
        Assert.Equal(string.Empty, DiskStorage.ReadText("notes.txt"));

        DiskStorage.WriteText("notes.txt", "first");
        // A second write replaces the first, and the file lies directly under persistentDataPath.
        DiskStorage.WriteText("notes.txt", "second");
        Assert.Equal("second", File.ReadAllText(Path.Combine(Application.persistentDataPath, "notes.txt")));
        DiskStorage.Write("notes.txt", new byte[] { 1, 2 });
        Assert.Equal(new byte[] { 1, 2 }, DiskStorage.Read("notes.txt"));
        DiskStorage.Remove("notes.txt");
        Assert.False(DiskStorage.Exists("notes.txt"));
    }

    [Fact]
    public void SoundsPlayAtTheirVolumes()
    {
        Game.Launch();
        string sounds = Game.Run("click PlayButton", "wait 3");
        // Each sound line names its volume.
        Assert.Contains("sound PlayerJump at volume 0.5", sounds);
        Assert.Contains("sound StartGameplay at volume 1", sounds);
    }

    [Fact]
    public void TheAudienceServiceAnswersForChildren()
    {
        // The audience service is used directly, with no launch: setup succeeds, the age is 0 and
        // the mode is children.
        IPsdkAudience audience = new UnityPsdkAudience();
        Assert.True(((IPsdkService)audience).Setup());
        Assert.Same(audience, audience.GetImplementation());
        Assert.Equal(0, audience.GetAge());
        Assert.Equal(PSDKAudienceMode.CHILDREN, audience.GetAudienceMode());
    }
}
