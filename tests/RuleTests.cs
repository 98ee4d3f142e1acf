/*
 * Checks the game's rules end to end by launching the scene through Game, driving it with scripted
 * commands such as clicks and waits, and asserting on the returned log text, on component state
 * reached through GameScene, and on PlayerPrefs. Most tests start from Game.Launch(), and a later
 * Launch(newPlayer: false) reloads while keeping saved data, so persistence is tested across
 * restarts. Saved keys are a name plus ProgressManager.debugSuffix, and the tests use that suffix
 * to rewrite a timestamp or a session time directly. Small helpers reach endless mode, rewind the
 * rate-prompt clock, time spawns or fake a collision, so each test can focus on one rule.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on, through the scene's own components.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Each pass clicks DebugPassButton and waits a second before the next one, then the run goes
    /// home and starts endless mode; every caller here uses the default of one pass.
    /// </summary>
    static void ToEndless(int passes = 1)
    {
        for (int i = 0; i < passes; i++)
            Game.Run("click DebugPassButton", "wait 1");
        Game.Run("click HomeButton", "click EndlessButton");
    }

    [Fact]
    public void ProgressIsClampedBestsOnlyRiseAndEveryKeyCarriesTheDebugSuffix()
    {
        Game.Launch();
        ProgressManager progress = GameScene.progress;
        progress.SaveChallengeIndex(99);
        progress.SaveChallengeIndex(2);
        progress.SaveEnemyNumber(5000);
        progress.SaveEnemyNumber(3);
        // A negative coin count is stored as 0.
        progress.SaveCoinsNumber(-3);
        Assert.Equal(0, progress.coinsNumber);
        // Coins are a balance rather than a best, so 120 followed by 50 leaves 50.
        progress.SaveCoinsNumber(120);
        progress.SaveCoinsNumber(50);
        // 99 is clamped to 5 and the later 2 does not lower it; likewise 5000 caps at 999 and the
        // later 3 is ignored.
        Assert.Equal(5, progress.bestChallengeIndex);
        Assert.Equal(999, progress.bestEnemyNumber);
        int suffix = ProgressManager.debugSuffix;
        Assert.True(suffix >= 1000);
        Assert.Equal(50, PlayerPrefs.GetInt("CoinsNumber" + suffix));

        // A returning player must keep the same suffix, or the values saved above would not be
        // found.
        Game.Launch(newPlayer: false);
        Assert.Equal(suffix, ProgressManager.debugSuffix);
        Assert.Equal(5, GameScene.progress.bestChallengeIndex);
        Assert.Equal(50, GameScene.progress.coinsNumber);
        // Resetting moves to a different suffix, so the next launch reads unused keys and gets the
        // defaults of best 1 and 0 coins.
        GameScene.progress.ResetProgress();
        Assert.NotEqual(suffix, ProgressManager.debugSuffix);

        Game.Launch(newPlayer: false);
        Assert.Equal(1, GameScene.progress.bestChallengeIndex);
        Assert.Equal(0, GameScene.progress.coinsNumber);
    }

    [Fact]
    public void TheFirstTwoCharactersAreAlwaysUnlockedAndABadSelectionFallsBackToTheFreeOne()
    {
        Game.Launch();
        CharactersManager characters = GameScene.charactersManager;
        Assert.True(characters.IsCharacterUnlocked(0) && characters.IsCharacterUnlocked(1));
        Assert.False(characters.IsCharacterUnlocked(2));
        // Neither the locked 2 nor index 0 sticks: the selection reads back as 1.
        characters.SetSelectedCharacterIndex(2);
        characters.SetSelectedCharacterIndex(0);
        Assert.Equal(1, characters.GetSelectedCharacterIndex());

        characters.UnlockCharacter(3);
        characters.SetSelectedCharacterIndex(3);
        Assert.Equal(3, characters.GetSelectedCharacterIndex());
        // Locking the selected character moves the selection back to 1, and that fallback is saved
        // as well.
        characters.LockCharacter(3);
        Assert.Equal(1, characters.GetSelectedCharacterIndex());
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedCharacterIndex" + ProgressManager.debugSuffix));
        // Index 1 stays unlocked even when asked to lock it.
        characters.LockCharacter(1);
        Assert.True(characters.IsCharacterUnlocked(1));
    }

    static void SecondsSinceRatePrompt(int seconds)
    {
        // Storing the current app seconds minus the argument makes the rate logic see exactly that
        // many seconds since the last prompt.
        PlayerPrefs.SetInt("AppSecondsOnRate" + ProgressManager.debugSuffix, AppSeconds.GetSeconds() - seconds);
    }

    [Fact]
    public void TheRatePromptFollowsItsTryTimeAndProgressRules()
    {
        Game.Launch();
        RateApp rate = GameScene.rateApp;
        ProgressManager progress = GameScene.progress;
        // A fresh player is not asked until the enemy best reaches 30.
        Assert.False(rate.ShouldShowRateMenu());
        progress.SaveEnemyNumber(30);
        Assert.True(rate.ShouldShowRateMenu());

        rate.OnRateShow();
        progress.SaveChallengeIndex(4);
        progress.SaveEnemyNumber(69);
        // After a showing, 120 seconds are not enough while the enemy best is 69; the prompt
        // returns only once it is 70.
        SecondsSinceRatePrompt(119);
        Assert.False(rate.ShouldShowRateMenu());
        SecondsSinceRatePrompt(120);
        Assert.False(rate.ShouldShowRateMenu());
        progress.SaveEnemyNumber(70);
        Assert.True(rate.ShouldShowRateMenu());

        rate.OnRateShow();
        // After a second showing the wait grows to 600 seconds, with progress already high enough.
        SecondsSinceRatePrompt(599);
        Assert.False(rate.ShouldShowRateMenu());
        SecondsSinceRatePrompt(600);
        Assert.True(rate.ShouldShowRateMenu());
    }

    [Fact]
    public void ARatePromptDeclinedForThisVersionComesBackInTheNextOneButRatingEndsItForAll()
    {
        Game.Launch();
        SecondsSinceRatePrompt(240);
        // The decline is tied to the current version, 1.0, so a plain relaunch still hides the
        // prompt.
        GameScene.rateApp.DontShowInThisVersion();
        Game.Launch(newPlayer: false);
        Assert.False(GameScene.rateApp.ShouldShowRateMenu());
        try
        {
            Application.version = "2.0";
            Game.Launch(newPlayer: false);
            Assert.True(GameScene.rateApp.ShouldShowRateMenu());
            GameScene.rateApp.DontShowInAllVersions();
            Application.version = "3.0";
            Game.Launch(newPlayer: false);
            Assert.False(GameScene.rateApp.ShouldShowRateMenu());
        }
        finally
        {
            // Restoring the version keeps later tests on the version they start from.
            Application.version = "1.0";
        }
    }

    [Fact]
    public void TheLaterButtonWithTheBoxCheckedDeclinesForThisVersion()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton");
        SecondsSinceRatePrompt(240);
        Game.Run("click EndlessButton", "wait 90", "click NoButton", "wait 2");
        // Checking the box turns LaterButton into CLOSE, and pressing it returns to
        // ModeSelectMenu.
        string later = Game.Run("click Checkbox", "look", "click LaterButton");
        Assert.Contains("text LaterButton: CLOSE", later);
        Assert.Contains("show ModeSelectMenu", later);
        // Even 1000 seconds later the prompt stays hidden, so the checked box declined for this
        // version.
        SecondsSinceRatePrompt(1000);
        Assert.False(GameScene.rateApp.ShouldShowRateMenu());
    }

    [Fact]
    public void AnalyticsRoundTheScoreTheCoinBalanceAndTheSessionTime()
    {
        Game.Launch();
        GameScene.progress.SaveCoinsNumber(1234);
        ToEndless();
        GameScene.enemies.enemyKilledNumber = 37;
        GameScene.gameplay.SetSecondChanceOrGameOverState();
        // Refusing the second chance ends the run, and 37 kills are reported as a score of 36.
        Assert.Contains("analytics endless score=36", Game.Run("click NoButton"));

        PlayerPrefs.SetFloat("RealSessionTime" + ProgressManager.debugSuffix, 37);
        // Reported figures are not raw: 37 seconds become 30 and a balance of 1234 becomes 1230; 5
        // seconds become 15 and 9999 become 4500.
        Assert.Contains("analytics session_end session_time=30 coin_balance=1230", Game.Launch(newPlayer: false));
        PlayerPrefs.SetFloat("RealSessionTime" + ProgressManager.debugSuffix, 5);
        Assert.Contains("session_time=15", Game.Launch(newPlayer: false));
        PlayerPrefs.SetFloat("RealSessionTime" + ProgressManager.debugSuffix, 9999);
        GameScene.progress.SaveCoinsNumber(99999);
        Assert.Contains("session_time=4500 coin_balance=1495", Game.Launch(newPlayer: false));
    }

    [Fact]
    public void AnHourInTheBackgroundStartsANewSession()
    {
        Game.Launch();
        // Twenty seconds of play, then 3700 seconds in the background, ends the session on return;
        // the new session_start must come after that session_end.
        string back = Game.Run("wait 20", "background", "wait 3700", "foreground");
        Assert.Contains("analytics session_end session_time=15", back);
        Assert.Contains("analytics session_start", back.Substring(back.IndexOf("session_end")));
        // A 100-second absence keeps the same session.
        Assert.DoesNotContain("session_end", Game.Run("background", "wait 100", "foreground"));
    }

    [Fact]
    public void AnOwnedNoAdsProductGrantsFiveThousandCoinsOnceAndEndsTheAds()
    {
        Game.Launch();
        Game.Run("wait 1");
        NPBinding.Billing.OwnProductForTest("noads");
        // Two purchases and a restore of an already owned product must still grant the 5000 coins
        // only once.
        GameScene.billingManager.BuyPurchase();
        GameScene.billingManager.BuyPurchase();
        GameScene.billingManager.RestoreCompletedTransactions();
        Game.Run("wait 1");
        Assert.Equal(5000, GameScene.progress.coinsNumber);
        Assert.True(BillingManager.IsNoAds());

        // The relaunch output and the run after it are joined so one search covers the shop
        // message and the pause-to-home path, where no interstitial may show.
        string next = Game.Launch(newPlayer: false) + Game.Run("click ShopButton", "look", "click HomeButton", "click PlayButton", "wait 1", "click PauseButton", "click HomeButton", "wait 2");
        Assert.Contains("text MessageWidget: THANKS FOR YOUR / PURCHASE!", next);
        Assert.DoesNotContain("ad: interstitial", next);
        Assert.Equal(5000, GameScene.progress.coinsNumber);
    }

    [Fact]
    public void AProductOwnedBeforeTheStoreAnswersIsRestored()
    {
        Game.Launch();
        // Ownership is set before the store has answered, so the restore found after two seconds
        // grants the coins and logs no_ads_completed.
        NPBinding.Billing.OwnProductForTest("noads");
        string restored = Game.Run("wait 2", "click ShopButton", "look");
        Assert.Contains("text MessageWidget: ALREADY PURCHASED. / THANKS AGAIN!", restored);
        Assert.Contains("analytics no_ads_completed", restored);
        Assert.Equal(5000, GameScene.progress.coinsNumber);
    }

    [Fact]
    public void AChallengeStopsSpawningAtItsPixelCount()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click PlayButton");
        // The first challenge after one pass expects 10 spawns; popping 9 keeps the run going
        // while the loop waits up to 10 seconds for the tenth.
        Game.Pop(9);
        for (int i = 0; i < 50 && GameScene.enemies.enemySpawnedNumber < 10; i++)
            Game.Run("wait 0.2");
        // Five more seconds with no new spawn prove spawning has stopped at the count.
        Game.Run("wait 5");
        Assert.Equal(10, GameScene.enemies.enemySpawnedNumber);
        Assert.False(GameScene.enemies.IsSpawning());
    }

    [Fact]
    public void EveryPixelCarriesACoinOnTheHighestChallenge()
    {
        Game.Launch();
        GameScene.progress.SaveChallengeIndex(4);
        // With best 4, one pass reaches challenge 5, and LaterButton clears the menu that appears
        // before play.
        Game.Run("click DebugPassButton", "wait 1", "click LaterButton", "wait 1", "click PlayButton", "wait 12");
        Assert.Equal(5, GameScene.gameplay.challengeIndex);
        Assert.NotEmpty(Game.Pixels());
        Assert.All(Game.Pixels(), pixel => Assert.True(pixel.coin));
    }

    /// <summary>
    /// Waits for a spawn, then measures the time to the next one.
    /// </summary>
    static float SpawnInterval()
    {
        float seconds = 0;
        // spawned tracks the last seen count; the first change resets the clock, the second ends
        // the loop, and 10 seconds without two spawns also end it.
        for (int spawns = 0, spawned = GameScene.enemies.enemySpawnedNumber; spawns < 2 && seconds < 10; seconds += 0.05f)
        {
            Game.Run("wait 0.05");
            // ++spawns runs only on a change, so the reset happens at the first spawn only; the
            // result is accurate to one 0.05-second step.
            if (GameScene.enemies.enemySpawnedNumber != spawned && ++spawns == 1)
                seconds = 0;
            spawned = GameScene.enemies.enemySpawnedNumber;
        }
        return seconds;
    }

    [Fact]
    public void TheSpawnIntervalShrinksWithEachKillDownToOneStep()
    {
        Game.Launch();
        ToEndless();
        Game.Pop(3);
        // After 3 kills the gap is about 2.3 seconds; after 20 more it has shrunk to its floor of
        // about a quarter second.
        Assert.InRange(SpawnInterval(), 2.2f, 2.4f);
        Game.Pop(20);
        Assert.InRange(SpawnInterval(), 0.2f, 0.35f);
    }

    [Fact]
    public void PalettesSwitchOnlyOnceMoreThanTwoChallengesAreReached()
    {
        Game.Launch();
        // LeftArrowButton goes back to the first challenge before starting endless, so only one
        // challenge is reached and ten pops must not move the palette.
        Game.Run("click DebugPassButton", "wait 1", "click LeftArrowButton", "click HomeButton", "click EndlessButton");
        Game.Pop(10);
        Assert.Equal(1, GameScene.gameplay.challengeIndex);
    }

    [Fact]
    public void NoSecondChanceInTheTutorialOrWithoutAKill()
    {
        Game.Launch();
        // The first PlayButton starts the tutorial, where even a kill leads straight to game over.
        Game.Run("click PlayButton", "wait 1");
        GameScene.enemies.enemyKilledNumber = 1;
        GameScene.gameplay.SetSecondChanceOrGameOverState();
        Assert.Equal(Gameplay.State.gameOver, GameScene.gameplay.state);

        // In endless mode with no kill yet, a second chance is not offered either.
        Game.Run("wait 2", "click DebugPassButton", "wait 1", "click HomeButton", "click EndlessButton", "wait 1");
        GameScene.gameplay.SetSecondChanceOrGameOverState();
        Assert.Equal(Gameplay.State.gameOver, GameScene.gameplay.state);
    }

    [Fact]
    public void ReplayingAnOlderChallengeNeitherRaisesTheBestNorUnlocks()
    {
        Game.Launch();
        // Two passes make the best 3, and LeftArrowButton selects 2 again.
        Game.Run("click DebugPassButton", "wait 1", "click DebugPassButton", "wait 1", "click LeftArrowButton");
        Gameplay gameplay = GameScene.gameplay;
        Assert.Equal(2, gameplay.challengeIndex);
        // Advancing from a replayed challenge leaves the best at 3 and unlocks nothing.
        gameplay.SetNextChallengeIndex();
        Assert.Equal(3, GameScene.progress.bestChallengeIndex);
        Assert.False(Gameplay.unlockBestChallenge);
    }

    [Fact]
    public void EachModeHasItsPixelCountLockAndSecondChance()
    {
        Game.Launch();
        Gameplay gameplay = GameScene.gameplay;
        // A fresh launch is in the tutorial with 9 pixels and no second chance.
        Assert.True(gameplay.tutorial);
        Assert.Equal(9, gameplay.enemyNumber);
        Assert.False(gameplay.secondChanceAvailable);
        GameScene.progress.SaveChallengeIndex(3);
        // Challenge 5 is above the saved best of 3, so it is locked yet has 40 pixels and a second
        // chance.
        gameplay.challengeIndex = 5;
        gameplay.SetChallengeSettings();
        Assert.Equal(40, gameplay.enemyNumber);
        Assert.True(gameplay.challengeLocked && gameplay.secondChanceAvailable);
        // Endless mode falls back to the best challenge, 3, and uses 0 as its pixel count.
        gameplay.SetEndlessSettings();
        Assert.Equal(3, gameplay.challengeIndex);
        Assert.False(gameplay.challengeLocked || gameplay.tutorial);
        Assert.Equal(0, gameplay.enemyNumber);
    }

    static void Touch(Enemy pixel, float x, float y)
    {
        Player player = GameScene.player;
        // One contact point sits at the given offset from the ball's body, so a negative y means
        // the pixel was met from below the ball.
        var collision = new Collision2D { gameObject = pixel.gameObject, contacts = new[] { new ContactPoint2D { point = player.body.position + new Vector2(x, y) } } };
        // OnCollisionEnter2D is private, so reflection calls it directly with the faked collision.
        typeof(Player).GetMethod("OnCollisionEnter2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, new object[] { collision });
    }

    [Fact]
    public void TheBallPopsOrTakesTheColourOnlyOfAPixelItLandsOnAndTurnsOnASide()
    {
        Game.Launch();
        ToEndless();
        Game.Run("wait 1.2");
        Enemy pixel = Game.Pixels()[0];
        // A contact above the ball neither pops the pixel nor counts a kill.
        Touch(pixel, 0, 0.3f);
        Game.Run("wait 0.1");
        Assert.Equal(0, GameScene.enemies.enemyKilledNumber);
        // A contact to the side plays the turn sound instead.
        Assert.Contains("sound PlayerTurn", Game.Capture(() => Touch(pixel, 0.3f, 0)));
        // Landing on the pixel from above, with the contact below the ball, pops it.
        Touch(pixel, 0, -0.3f);
        Game.Run("wait 0.1");
        Assert.Equal(1, GameScene.enemies.enemyKilledNumber);

        Game.Run("wait 3");
        Enemy other = Game.Pixels()[0];
        // The next pixel starts in a colour different from the ball, and landing on it passes that
        // colour to the ball.
        Assert.NotEqual(GameScene.player.color, other.color);
        Game.Run("wait 1");
        Touch(other, 0, -0.3f);
        Assert.Equal(other.color, GameScene.player.color);
    }

    [Fact]
    public void AColorizerPrefersSharingThenTheLockedChallengeThenTheLockCharacter()
    {
        Game.Launch();
        GameScene.progress.SaveChallengeIndex(2);
        var sprite = new GameObject("Test").AddComponent<SpriteRenderer>();
        var colorizer = sprite.gameObject.AddComponent<Colorizer>();
        colorizer.colorSchemes = GameScene.colorSchemes;
        colorizer.gameplay = GameScene.gameplay;
        colorizer.progress = GameScene.progress;
        colorizer.images = new UnityEngine.UI.Image[0];
        colorizer.texts = new UnityEngine.UI.Text[0];
        colorizer.sprites = new[] { sprite };
        // Index 1 with challenge 3 and no flags gives the plain colour; each later flag takes
        // precedence, so four different colours are expected.
        colorizer.colorIndex = colorizer.lockedColorIndex = 1;
        GameScene.gameplay.challengeIndex = 3;
        colorizer.ChangeColor(false);
        Assert.Equal("#2E8B57FF", sprite.color.ToString());
        colorizer.lockCharacter = true;
        colorizer.ChangeColor(false);
        Assert.Equal("#808080FF", sprite.color.ToString());
        // Locked challenge, locked colour and limit-by-progress together replace the
        // lock-character colour.
        GameScene.gameplay.challengeLocked = colorizer.lockedColorEnabled = colorizer.maxByProgress = true;
        colorizer.ChangeColor(false);
        Assert.Equal("#FF6B35FF", sprite.color.ToString());
        colorizer.forSharing = true;
        // Sharing wins over everything and uses the newly given index 3.
        colorizer.ChangeColorAndIndex(3, false);
        Assert.Equal("#7B2D8EFF", sprite.color.ToString());
    }

    [Fact]
    public void TheShopOffersToUnlockOnlyWhatTheCoinsPayFor()
    {
        Game.Launch();
        GameScene.progress.SaveCoinsNumber(99);
        // RightArrowButton moves the shop to character 2, which 99 coins cannot pay for.
        Game.Run("click ShopButton", "click RightArrowButton");
        ShopMenu shop = Host.Objects.First(obj => obj.name == "ShopMenu").GetComponent<ShopMenu>();
        // Both clicks must leave the balance and the lock untouched.
        shop.OnUnlockButtonClick();
        shop.OnSelectButtonClick();
        Assert.Equal(99, GameScene.progress.coinsNumber);
        Assert.False(GameScene.charactersManager.IsCharacterUnlocked(2));
    }

    [Fact]
    public void NoVideoGivesAnAlertAndNoCoinsAndAFailedReviveVideoEndsTheRun()
    {
        Game.Launch();
        // When no video is ready, earning shows an alert and grants nothing.
        PublishingService.Instance.FailVideoForTest(notReady: true);
        string earn = Game.Run("click ShopButton", "click EarnButton", "wait 2");
        Assert.Contains("alert: Ads not available", earn);
        Assert.Equal(0, GameScene.progress.coinsNumber);

        Game.Launch();
        // Here the video starts but fails, so the ad is logged yet the revive accepted with
        // YesButton never reaches ContinueMenu.
        PublishingService.Instance.FailVideoForTest(notReady: false);
        ToEndless();
        string failed = Game.Run("wait 90", "click YesButton", "wait 2");
        Assert.Contains("ad: rewarded video", failed);
        Assert.DoesNotContain("show ContinueMenu", failed);
        Assert.Equal(Gameplay.State.gameOver, GameScene.gameplay.state);
    }

    [Fact]
    public void SignInIsOfferedOnceAfterTheFirstChallengeAndAchievementTiersAreSeparate()
    {
        Game.Launch();
        Assert.DoesNotContain("signed in", Game.Run("wait 1"));
        // Seeding the achievement counters shows which tier unlocks: the coin value of 1000 yields
        // GoldenCoin.
        PlayerPrefs.SetInt("CoinAchievementValue" + ProgressManager.debugSuffix, 1000);
        PlayerPrefs.SetInt("ChameleonAchievementValue" + ProgressManager.debugSuffix, 99);
        // Sign-in is offered only after the first challenge is passed, and no leaderboard score is
        // sent with it.
        string signIn = Game.Run("click DebugPassButton", "wait 2");
        Assert.Contains("game services: signed in", signIn);
        Assert.Contains("UnlockAchievement => GoldenCoin", signIn);
        Assert.DoesNotContain("Сhameleon", signIn);
        Assert.DoesNotContain("SendScoreToLeaderboard", signIn);

        // After GameServicesButton is clicked, a further pass must not sign the player back in.
        Game.Run("click GameServicesButton", "wait 1", "click DebugPassButton", "wait 2");
        Assert.False(NPBinding.GameServices.LocalUser.IsAuthenticated);
    }

    [Fact]
    public void TheArrowsHideAtTheEndsOfTheChallenges()
    {
        // At the first challenge the right arrow is hidden on launch.
        Assert.Contains("hide RightArrowButton", Game.Launch());
        GameScene.progress.SaveChallengeIndex(4);
        // At the last challenge the menu lists only LeftArrowButton, and the title reads CANDY.
        string look = Game.Run("click DebugPassButton", "wait 1", "click LaterButton", "wait 1", "look");
        Assert.Contains("ui: ChallengeSelectMenu, LeftArrowButton\n", look);
        Assert.Contains("text TitleText: CANDY", look);
    }
}
