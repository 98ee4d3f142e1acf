/*
 * Turns gameplay, menu, shop and ad actions into analytics events, and tracks session length
 * across app pauses and restarts. The static gameplay and button entry points reach the single
 * instance stored in Awake, read run counters and ProgressManager values, bucket and clamp them,
 * and log events through FlurryEvents. Accumulated foreground time is kept in PlayerPrefs. Update
 * reports the previous run's session end once the analytics object exists. OnApplicationPause
 * closes timed events when the app leaves the foreground and reopens them when it returns.
 */
using UnityEngine;

public class GameStats : MonoBehaviour {
	public Enemies enemies;
	public Gameplay gameplay;
	public ProgressManager progress;

	/// <summary>
	/// Each Opened flag marks a timed event in progress; an End call with onAppPaused true closes
	/// the logged event but leaves the flag set, so OnApplicationPause can restart that event on
	/// resume.
	/// </summary>
	public bool attemptLengthEndlessOpened = false;
	public bool attemptLengthChallengeOpened = false;
	public bool shopLengthOpened = false;
	public bool tutorialStepLengthOpened = false;

	/// <summary>
	/// Static, so it outlives scene reloads and the startup session bookkeeping in Update happens
	/// once per process.
	/// </summary>
	public static bool coldSessionStarted = false;

	/// <summary>
	/// Both stamps start at 0, so the first pause counts foreground time from app startup.
	/// </summary>
	static float realTimeOnEnterBackground;
	static float realTimeOnExitBackground;

	StartTimer gameplayTimer;
	/// <summary>
	/// Coins picked up in the current run, zeroed in OnGameplayStarted and reported clamped to
	/// 0..299.
	/// </summary>
	int gameplayCoins;

	#region Initialization

	/// <summary>
	/// Every static entry point goes through this, so they all need a GameStats to have run Awake
	/// first.
	/// </summary>
	static GameStats gameStats = null;

	void Awake() {
		gameStats = this;

		// Each shown scene transition is logged as ad_show; OnDestroy removes the handler so the
		// service stops calling a destroyed instance.
		PublishingService.Instance.OnSceneTransitionShown += OnSceneTransitionShown;
	}

	void OnDestroy() {
		PublishingService.Instance.OnSceneTransitionShown -= OnSceneTransitionShown;
	}

	void OnSceneTransitionShown() {
		AdShow();
	}

	void OnApplicationPause(bool pauseStatus) {
		// Timed events are closed before the foreground time is banked, and on resume they are
		// reopened before the background gap is measured.
		if (pauseStatus) {
			if (attemptLengthEndlessOpened) {
				AttemptLengthEndlessEnd("paused", true);
			}
			if (attemptLengthChallengeOpened) {
				AttemptLengthChallengeEnd("paused", true);
			}
			if (shopLengthOpened) {
				ShopLengthEnd(true);
			}
			if (tutorialStepLengthOpened) {
				TutorialStepLengthEnd(true);
			}
			OnEnterBackground();
		} else {
			if (attemptLengthEndlessOpened) {
				AttemptLengthEndlessStart();
			}
			if (attemptLengthChallengeOpened) {
				AttemptLengthChallengeStart();
			}
			if (shopLengthOpened) {
				ShopLengthStart();
			}
			if (tutorialStepLengthOpened) {
				TutorialStepLengthStart();
			}
			OnExitBackground();
		}
	}

	/// <summary>
	/// On Android quitting may not raise a pause, so the foreground time is banked here to keep the
	/// stored session time up to date, unless a pause has banked it already.
	/// </summary>
	void OnApplicationQuit() {
		if (Application.platform == RuntimePlatform.Android && realTimeOnExitBackground >= realTimeOnEnterBackground) {
			OnEnterBackground();
		}
	}

	/// <summary>
	/// Time banked by the previous run is reported as its session_end, then cleared so it is not
	/// counted twice; a zero total sends no event.
	/// </summary>
	void EndPreviousSession() {
		if (!coldSessionStarted) {
			Debug.LogError("tapalka coldSessionStarted: GetRealSessionTime = " + GetRealSessionTime());
			if (GetRealSessionTime() > 0)
				SessionEnd();
			ResetRealSessionTime();
		}
	}

	void Update() {
		// The previous run's session_end and SessionStart wait in Update until the analytics object
		// exists, since it may not be ready during Start.
		if (!coldSessionStarted && FlurryEvents.Analytics != null) {
			EndPreviousSession();
			SessionStart();
			coldSessionStarted = true;
		}
	}
	#endregion Initialization

	#region Real Time

	float RealTime() {
		return Time.realtimeSinceStartup;
	}

	int TimeToSessionTime(float time) {
		// Rounds to the nearest 15 s step: 100 s gives 100/15 ≈ 6.67, rounded to 7, so 105.
		int sessionTime = Mathf.RoundToInt(time / 15) * 15;
		// Even 2 s reports as 15, and anything past 4500 s reports as 4500.
		sessionTime = Mathf.Clamp(sessionTime, 15, 4500);
		return sessionTime;
	}
 
	void OnEnterBackground() {
		realTimeOnEnterBackground = RealTime();

		// Adds the span since the last resume to the PlayerPrefs total, so session time survives
		// the app being killed while in the background.
		float foregroundTime = realTimeOnEnterBackground - realTimeOnExitBackground;
		AddRealSessionTime(foregroundTime);
		Debug.LogError("tapalka OnEnterBackground: realSessionTime + " + foregroundTime + " = " + GetRealSessionTime());
	}

	void OnExitBackground() {
		realTimeOnExitBackground = RealTime();
		float backgroundTime = realTimeOnExitBackground - realTimeOnEnterBackground;

		// Staying in the background more than 3600 s ends the session and opens a new one; shorter
		// absences continue the same session.
		if (backgroundTime > 3600) {
			if (GetRealSessionTime() > 0)
				SessionEnd();
			ResetRealSessionTime();
			SessionStart();
		}

		Debug.LogError("tapalka OnExitBackground: realBackgroundTime = " + backgroundTime);
	}

	float GetRealSessionTime() {
		// The key carries ProgressManager.debugSuffix, so a progress reset that picks a new suffix
		// also starts a fresh total.
		return PlayerPrefs.GetFloat("RealSessionTime" + ProgressManager.debugSuffix, 0);
	}

	void SetRealSessionTime(float time) {
		PlayerPrefs.SetFloat("RealSessionTime" + ProgressManager.debugSuffix, time);
	}

	void AddRealSessionTime(float time) {
		SetRealSessionTime(GetRealSessionTime() + time);
	}

	void ResetRealSessionTime() {
		SetRealSessionTime(0);
	}
	#endregion Real Time

	#region Gameplay Events

	/// <summary>
	/// Zeroes the run counters, then opens the mode's timed attempt event; challenge index 1 also
	/// counts as a tutorial step.
	/// </summary>
	public static void OnGameplayStarted() {
		gameStats.gameplayTimer = new StartTimer();
		gameStats.gameplayCoins = 0;

		if (gameStats.gameplay.mode == Gameplay.Mode.endless) {
			gameStats.AttemptLengthEndlessStart();
		}
		if (gameStats.gameplay.mode == Gameplay.Mode.challenge) {
			gameStats.AttemptLengthChallengeStart();
		}
		if (gameStats.gameplay.mode == Gameplay.Mode.challenge && gameStats.gameplay.challengeIndex == 1) {
			gameStats.TutorialStepStart();
			gameStats.TutorialStepLengthStart();
		}
	}

	public static void OnGameplayCoinGot() {
		gameStats.gameplayCoins++;
	}

	public static void OnGameplayFailed() {
		if (gameStats.gameplay.mode == Gameplay.Mode.endless) {
			gameStats.OnEndlessGameFailed();
		}
		if (gameStats.gameplay.mode == Gameplay.Mode.challenge) {
			gameStats.OnChallengeGameFailed();
		}
		// TutorialEnd checks the mode itself, so it is safe to call for every outcome.
		gameStats.TutorialEnd();
	}

	public static void OnGameplayAbandoned() {
		if (gameStats.gameplay.mode == Gameplay.Mode.endless) {
			gameStats.OnEndlessGameAbandoned();
		}
		if (gameStats.gameplay.mode == Gameplay.Mode.challenge) {
			gameStats.OnChallengeGameAbandoned();
		}
		gameStats.TutorialEnd();
	}

	public static void OnGameplayCompleted() {
		// Only challenge runs can end as completed; an endless run ends only by failing or being
		// abandoned.
		if (gameStats.gameplay.mode == Gameplay.Mode.challenge) {
			gameStats.OnChallengeGameCompleted();
		}
		gameStats.TutorialEnd();
	}

	public void TutorialEnd() {
		if (gameplay.mode == Gameplay.Mode.challenge && gameplay.challengeIndex == 1) {
			TutorialStepFinish();
			TutorialStepLengthEnd();
		}
	}

	void OnEndlessGameFailed() {
		OnEndlessGameFinished("failed");
		AttemptLengthEndlessEnd("failed");
	}

	void OnEndlessGameAbandoned() {
		OnEndlessGameFinished("abandoned");
		AttemptLengthEndlessEnd("abandoned");
	}

	/// <summary>
	/// The one-off summary is logged before AttemptLengthEndlessEnd closes the timed event, and
	/// both read the same coin count.
	/// </summary>
	void OnEndlessGameFinished(string outcome) {
		FlurryEvent flurryEvent = new FlurryEvent("endless", false);
		flurryEvent.AddParameter("score", GetGameplayScore());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		flurryEvent.AddParameter("coins_collected", Mathf.Clamp(gameplayCoins, 0, 299));
		flurryEvent.AddParameter("outcome", outcome);
		FlurryEvents.LogEvent(flurryEvent);
	}

	void OnChallengeGameFailed() {
		OnChallengeGameFinished("failed");
		AttemptLengthChallengeEnd("failed");
	}

	void OnChallengeGameCompleted() {
		OnChallengeGameFinished("completed");
		AttemptLengthChallengeEnd("completed");
	}

	void OnChallengeGameAbandoned() {
		OnChallengeGameFinished("abandoned");
		AttemptLengthChallengeEnd("abandoned");
	}

	void OnChallengeGameFinished(string outcome) {
		// The name is offset by one: challengeIndex 3 logs as challenges_2, and the tutorial
		// challenge 1 as challenges_0.
		FlurryEvent flurryEvent = new FlurryEvent("challenges_" + (gameplay.challengeIndex - 1), false);
		flurryEvent.AddParameter("score", GetGameplayScore());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		flurryEvent.AddParameter("coins_collected", Mathf.Clamp(gameplayCoins, 0, 299));
		flurryEvent.AddParameter("outcome", outcome);
		FlurryEvents.LogEvent(flurryEvent);
	}

	int GetGameplayScore() {
		// Rounds the kill count down to an even number and caps it: 37 gives 36, and 1000 gives
		// 598.
		int score = gameStats.enemies.enemyKilledNumber;
		score -= score % 2;
		score = Mathf.Clamp(score, 0, 598);
		return score;
	}
	#endregion Gameplay Events

	void AttemptLengthEndlessStart() {
		// Timed event that FlurryEndEvent with the same name closes.
		FlurryEvent flurryEvent = new FlurryEvent("attempt_length_endless", true);
		FlurryEvents.LogEvent(flurryEvent);
		attemptLengthEndlessOpened = true;
	}

	/// <summary>
	/// The coin count and outcome are attached to the closing event, not to the start.
	/// </summary>
	void AttemptLengthEndlessEnd(string outcome, bool onAppPaused = false) {
		FlurryEndEvent flurryEndEvent = new FlurryEndEvent("attempt_length_endless");
		flurryEndEvent.AddParameter("coins_collected", Mathf.Clamp(gameplayCoins, 0, 299));
		flurryEndEvent.AddParameter("outcome", outcome);
		FlurryEvents.EndLogEvent(flurryEndEvent);

		if (!onAppPaused) {
			attemptLengthEndlessOpened = false;
		}
	}

	void AttemptLengthChallengeStart() {
		// The name must match the one built in AttemptLengthChallengeEnd, so challengeIndex must
		// not change between start and end.
		FlurryEvent flurryEvent = new FlurryEvent("attempt_length_challenge_" + (gameplay.challengeIndex - 1), true);
		FlurryEvents.LogEvent(flurryEvent);
		attemptLengthChallengeOpened = true;
	}

	void AttemptLengthChallengeEnd(string outcome, bool onAppPaused = false) {
		FlurryEndEvent flurryEndEvent = new FlurryEndEvent("attempt_length_challenge_" + (gameplay.challengeIndex - 1));
		flurryEndEvent.AddParameter("coins_collected", Mathf.Clamp(gameplayCoins, 0, 299));
		flurryEndEvent.AddParameter("outcome", outcome);
		FlurryEvents.EndLogEvent(flurryEndEvent);

		if (!onAppPaused) {
			attemptLengthChallengeOpened = false;
		}
	}

	public void ShopLengthStart() {
		FlurryEvent flurryEvent = new FlurryEvent("shop_length", true);
		FlurryEvents.LogEvent(flurryEvent);
		shopLengthOpened = true;
	}

	public void ShopLengthEnd(bool onAppPaused = false) {
		FlurryEndEvent flurryEndEvent = new FlurryEndEvent("shop_length");
		FlurryEvents.EndLogEvent(flurryEndEvent);
		if (!onAppPaused) {
			shopLengthOpened = false;
		}
	}

	public void TutorialStepLengthStart() {
		FlurryEvent flurryEvent = new FlurryEvent("tutorial_step_length", true);
		FlurryEvents.LogEvent(flurryEvent);
		tutorialStepLengthOpened = true;
	}

	public void TutorialStepLengthEnd(bool onAppPaused = false) {
		FlurryEndEvent flurryEndEvent = new FlurryEndEvent("tutorial_step_length");
		FlurryEvents.EndLogEvent(flurryEndEvent);
		if (!onAppPaused) {
			tutorialStepLengthOpened = false;
		}
	}

	public void SessionStart() {
		FlurryEvent flurryEvent = new FlurryEvent("session_start", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void SessionEnd() {
		FlurryEvent flurryEvent = new FlurryEvent("session_end", false);
		// Reports the banked PlayerPrefs total in 15 s steps, so callers bank or reset the time
		// around this call.
		flurryEvent.AddParameter("session_time", TimeToSessionTime(GetRealSessionTime()));
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void TutorialStepStart() {
		FlurryEvent flurryEvent = new FlurryEvent("tutorial_step_start", false);
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void TutorialStepFinish() {
		FlurryEvent flurryEvent = new FlurryEvent("tutorial_step_finish", false);
		FlurryEvents.LogEvent(flurryEvent);
	}

	int GetCoinBalance() {
		// Rounds down to a multiple of 5 and caps it: 1234 gives 1230, and 2000 gives 1495.
		int coinBalance = progress.coinsNumber;
		coinBalance -= coinBalance % 5;
		coinBalance = Mathf.Clamp(coinBalance, 0, 1495);
		return coinBalance;
	}

	int GetGameTimeInMinutes() {
		// Whole minutes from AppSeconds, rounded down and capped: 754 s gives 12, and anything
		// from 300 minutes up gives 299.
		int gameTime = AppSeconds.GetSeconds();
		gameTime = Mathf.FloorToInt(gameTime / 60f);
		gameTime = Mathf.Clamp(gameTime, 0, 299);
		return gameTime;
	}

	public void ShopButtonFromModes() {
		ShopButton("home_screen");
	}

	public void ShopButtonFromChallenges() {
		ShopButton("challenge_screen");
	}

	void ShopButton(string origin) {
		FlurryEvent flurryEvent = new FlurryEvent("shop", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		flurryEvent.AddParameter("origin", origin);
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void ShareButton() {
		FlurryEvent flurryEvent = new FlurryEvent("share", false);
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void LeaderboardButton() {
		FlurryEvent flurryEvent = new FlurryEvent("leaderboard", false);
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	/// <summary>
	/// Static, so sound toggles can report without holding a GameStats reference.
	/// </summary>
	public static void SoundButton(bool newSoundState) {
		FlurryEvent flurryEvent = new FlurryEvent("sound", false);
		flurryEvent.AddParameter("on_off", newSoundState ? "on" : "off");
		flurryEvent.AddParameter("game_time", gameStats.GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void AchievementsButton() {
		FlurryEvent flurryEvent = new FlurryEvent("rewards", false);
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void NoAdsImpressionFromModes() {
		gameStats.NoAdsImpression("home_screen");
	}

	public static void NoAdsImpressionFromChallenges() {
		gameStats.NoAdsImpression("challenge_screen");
	}

	void NoAdsImpression(string origin) {
		FlurryEvent flurryEvent = new FlurryEvent("no_ads_impression", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		flurryEvent.AddParameter("origin", origin);
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void NoAdsFromModes() {
		gameStats.NoAds("home_screen");
	}

	public static void NoAdsFromChallenges() {
		gameStats.NoAds("challenge_screen");
	}

	void NoAds(string origin) {
		FlurryEvent flurryEvent = new FlurryEvent("no_ads", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		flurryEvent.AddParameter("origin", origin);
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void NoAdsCompletedFromModes() {
		gameStats.NoAdsCompleted("home_screen");
	}

	public static void NoAdsCompletedFromChallenges() {
		gameStats.NoAdsCompleted("challenge_screen");
	}

	void NoAdsCompleted(string origin) {
		FlurryEvent flurryEvent = new FlurryEvent("no_ads_completed", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		// The coins_collected value here is a fixed 5000, not the run counter.
		flurryEvent.AddParameter("coins_collected", 5000);
		flurryEvent.AddParameter("origin", origin);
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void CharacterPurchasedFromModes(int number, int price) {
		gameStats.CharacterPurchased(number, price, "home_screen");
	}

	public static void CharacterPurchasedFromChallenges(int number, int price) {
		gameStats.CharacterPurchased(number, price, "challenge_screen");
	}

	void CharacterPurchased(int number, int price, string origin) {
		FlurryEvent flurryEvent = new FlurryEvent("character_" + number + "_purchased", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		flurryEvent.AddParameter("coin_spent", price);
		flurryEvent.AddParameter("origin", origin);
		FlurryEvents.LogEvent(flurryEvent);
	}

	/// <summary>
	/// Uses the same offset name as the challenge summary events, so revive events line up with
	/// them.
	/// </summary>
	string GetGameMode() {
		if (gameplay.mode == Gameplay.Mode.endless) {
			return "endless";
		}
		return "challenges_" + (gameplay.challengeIndex - 1);
	}

	public void ReviveImpression() {
		FlurryEvent flurryEvent = new FlurryEvent("RV_revive_impression", false);
		flurryEvent.AddParameter("game_mode", GetGameMode());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void Revive() {
		FlurryEvent flurryEvent = new FlurryEvent("RV_revive", false);
		flurryEvent.AddParameter("game_mode", GetGameMode());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void ReviveComplete() {
		FlurryEvent flurryEvent = new FlurryEvent("RV_revive_complete", false);
		flurryEvent.AddParameter("game_mode", gameStats.GetGameMode());
		flurryEvent.AddParameter("game_time", gameStats.GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void ShopImpression() {
		FlurryEvent flurryEvent = new FlurryEvent("RV_shop_impression", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public void Shop() {
		FlurryEvent flurryEvent = new FlurryEvent("RV_shop", false);
		flurryEvent.AddParameter("coin_balance", GetCoinBalance());
		flurryEvent.AddParameter("game_time", GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void ShopComplete() {
		FlurryEvent flurryEvent = new FlurryEvent("RV_shop_complete", false);
		flurryEvent.AddParameter("coin_balance", gameStats.GetCoinBalance());
		flurryEvent.AddParameter("game_time", gameStats.GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}

	public static void AdShow() {
		FlurryEvent flurryEvent = new FlurryEvent("ad_show", false);
		flurryEvent.AddParameter("game_time", gameStats.GetGameTimeInMinutes());
		FlurryEvents.LogEvent(flurryEvent);
	}
}
