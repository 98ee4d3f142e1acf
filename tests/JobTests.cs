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
        string first = Game.Launch();
        Assert.Contains("show ChallengeSelectMenu", first);
        Game.Run("click DebugPassButton", "wait 1");

        string next = Game.Launch(newPlayer: false);
        Assert.Contains("show ModeSelectMenu", next);
        Assert.DoesNotContain("ChallengeSelectMenu", next);
        Assert.Equal(2, GameScene.progress.bestChallengeIndex);
    }

    [Fact]
    public void ChallengeSelectBrowsesLocksAndUnlocksAfterAPass()
    {
        Game.Launch();
        string unlock = Game.Run("click DebugPassButton", "wait 0.3", "look", "wait 1", "look");
        Assert.Contains("text PlayButton: PLAY #808080FF", unlock);
        Assert.Contains("sound CharacterUnlock", unlock);
        Assert.Contains("text TitleText: SUNSET #FF6B35FF", unlock);
        Assert.Contains("text DescriptionText: 10 PIXELS", unlock);

        string locked = Game.Run("click RightArrowButton", "look", "click PlayButton");
        Assert.Contains("text TitleText: FOREST", locked);
        Assert.Contains("text DescriptionText: 20 PIXELS", locked);
        Assert.Contains("text Character0: LOCKED", locked);
        Assert.Contains("PlayButton is disabled", locked);
        Assert.Contains("hide LeftArrowButton", Game.Run("click LeftArrowButton", "click LeftArrowButton"));
    }

    [Fact]
    public void AChallengeSpawnsBouncesPopsRecoloursCountsDownAndIsPassed()
    {
        Game.Launch();
        string play = Game.Run("click DebugPassButton", "wait 1", "click PlayButton", "wait 25", "look");
        Assert.Contains("sound EnemyKilled", play);
        Assert.Contains("sound PlayerChangeColor", play);
        Assert.Contains("sound PlayerJump", play);
        Assert.Contains("text ScoreUnderText: " + (10 - GameScene.enemies.enemyKilledNumber), play);

        string pass = Game.Pop(10) + Game.Run("wait 2");
        Assert.Contains("sound GameWin", pass);
        Assert.Contains("load scene Scene", pass);
        Assert.Equal(3, GameScene.progress.bestChallengeIndex);
    }

    [Fact]
    public void TheTutorialWaitsForTheFirstTapThenGivesWavesOfThreeHintsAndTheHand()
    {
        Game.Launch();
        string before = Game.Run("click PlayButton", "wait 5", "look");
        Assert.Contains("TAP ANYWHERE / TO JUMP", before);
        Assert.DoesNotContain("Enemy(Clone)", before);

        string tutorial = Game.Run("tap", "wait 2", "look");
        Assert.Contains("JUMP ON A <color=#FF358BFF>PIXEL</color> / TO POP IT", tutorial);
        for (int i = 0; i < 60 && !tutorial.Contains("load scene"); i++)
        {
            Assert.True(GameScene.enemies.enemySpawnedNumber <= (GameScene.enemies.enemyKilledNumber < 3 ? 3 : 6) || GameScene.enemies.enemyKilledNumber >= 6);
            tutorial += Game.Play(2);
        }
        Assert.Contains("show TutorialHand", tutorial);
        Assert.Contains("sound GameWin", tutorial);
        Assert.Contains("show ModeSelectMenu", tutorial + Game.Run("wait 1"));
    }

    [Fact]
    public void AnEndlessRunScoresKeepsTheBestCountsCoinsAndSwitchesPalettes()
    {
        Game.Launch();
        Game.Run("click DebugPassButton", "wait 1", "click DebugPassButton", "wait 1", "click HomeButton", "click EndlessButton");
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
        string lost = Game.Run("wait 90");
        Assert.Contains("sound EnemyReachTop", lost);
        Assert.Contains("show SecondChanceMenu", lost);

        string yes = Game.Run("click YesButton", "wait 2", "click ContinueButton");
        Assert.Contains("ad: rewarded video", yes);
        Assert.Contains("show ContinueMenu", yes);
        Assert.Equal(Gameplay.State.play, GameScene.gameplay.state);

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
        Vector2 ball = GameScene.player.body.position;
        Assert.Contains("show PauseMenu", Game.Run("click PauseButton", "wait 2"));
        Assert.Equal(ball, GameScene.player.body.position);
        Assert.Contains("hide PauseMenu", Game.Run("click ResumeButton", "wait 1"));
        Assert.NotEqual(ball, GameScene.player.body.position);

        Assert.Contains("show PauseMenu", Game.Run("background", "foreground"));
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
        Game.Run("click DebugPassButton", "wait 1", "click HomeButton", "click ShopButton", "click EarnButton", "wait 2", "click EarnButton", "wait 2");
        string shop = Game.Run("click RightArrowButton", "look", "click UnlockButton", "look");
        Assert.Contains("text UnlockButton: 100", shop);
        Assert.Contains("analytics character_1_purchased coin_balance=100", shop);
        Assert.Contains("text SelectedButton: SELECTED", shop);
        Assert.Contains("text CoinsWidget: 0", shop);
        Assert.Contains("text LockedButton: 250", Game.Run("click RightArrowButton", "look"));

        string play = Game.Run("click HomeButton", "click EndlessButton", "wait 1", "look");
        Assert.Contains("sprite Character2", play);
        Assert.DoesNotContain("sprite Character1", play);
    }

    [Fact]
    public void AVideoEarnsFiftyCoins()
    {
        Game.Launch();
        string earn = Game.Run("click ShopButton", "click EarnButton", "wait 2", "look");
        Assert.Contains("ad: rewarded video", earn);
        Assert.Contains("analytics RV_shop_complete coin_balance=50", earn);
        Assert.Contains("text CoinsWidget: 50", earn);
    }

    [Fact]
    public void TheNoAdsPurchaseShowsThePriceIsAnsweredUnpaidAndCanBeTriedAgain()
    {
        Game.Launch();
        string loading = Game.Run("click ShopButton", "look", "click PurchaseDisabledButton");
        Assert.Contains("text PurchaseDisabledButton: LOADING...", loading);
        Assert.Contains("alert: Purchase not available", loading);

        Assert.Contains("text PurchaseButton: FOR 1.99 USD", Game.Run("wait 1", "look"));
        string buy = Game.Run("click PurchaseButton", "look", "wait 1", "look");
        Assert.Contains("store: buy noads for 1.99 USD: not paid", buy);
        Assert.Contains("text PurchaseDisabledButton: PROCESSING...", buy);
        Assert.Contains("alert: Purchase failed", buy);
        Assert.Contains("text PurchaseButton: FOR 1.99 USD", buy.Substring(buy.IndexOf("alert: Purchase failed")));
        Assert.False(BillingManager.IsPurchaseMade());
        Assert.Equal(0, GameScene.progress.coinsNumber);
    }
}
