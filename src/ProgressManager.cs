/*
 * Loads, clamps and saves best challenge index, best enemy count and coin balance in PlayerPrefs,
 * then wakes Gameplay and RateApp in that order once the values are ready. All per-player keys end
 * in debugSuffix, so changing the suffix starts a fresh set of keys.
 */
using UnityEngine;

public class ProgressManager : MonoBehaviour {

	/// <summary>
	/// Static, so other classes build their PlayerPrefs keys with the same suffix.
	/// </summary>
	public static int debugSuffix;

	public Gameplay gameplay;
	public RateApp rateApp;

	public int bestChallengeIndex { get; private set; }
	public int bestEnemyNumber { get; private set; }
	public int coinsNumber { get; private set; }

	public int maxChallengeIndex;
	public int maxEnemyNumber;
	public int maxCoinsNumber;

	void Awake() {
		LoadProgress();

		gameplay.AwakeAfterProgressLoaded();
		rateApp.AwakeAfterProgressLoaded();
	}

	public void LoadProgress() {
		if (PlayerPrefs.HasKey("DebugSuffix")) {
			debugSuffix = PlayerPrefs.GetInt("DebugSuffix");
		} else {
			SetRandomDebugSuffix();
		}

		if (PlayerPrefs.HasKey("BestChallengeIndex" + debugSuffix)) {
			bestChallengeIndex = PlayerPrefs.GetInt("BestChallengeIndex" + debugSuffix);
		}
		if (PlayerPrefs.HasKey("BestEnemyNumber" + debugSuffix)) {
			bestEnemyNumber = PlayerPrefs.GetInt("BestEnemyNumber" + debugSuffix);
		}
		if (PlayerPrefs.HasKey("CoinsNumber" + debugSuffix)) {
			coinsNumber = PlayerPrefs.GetInt("CoinsNumber" + debugSuffix);
		}

		// Saving straight after loading normalizes the values: with no stored data,
		// bestChallengeIndex 0 is clamped to 1 and written.
		SaveProgress();
	}

	public void ResetProgress() {
		bestChallengeIndex = 1; 
		bestEnemyNumber = 0;
		coinsNumber = 0;
		// A new random suffix points every key at unused entries, so old values stay stored but
		// are no longer read.
		SetRandomDebugSuffix();
		SaveProgress();
	}

	public void SaveProgress() {
		SaveChallengeIndex(bestChallengeIndex);
		SaveEnemyNumber(bestEnemyNumber);
		SaveCoinsNumber(coinsNumber);
		SaveDebugSuffix();
	}

	public void SaveChallengeIndex(int challengeIndex) {
		challengeIndex = ProofChallengeIndex(challengeIndex);

		// Keeps the best value: saving 2 when the best is 5 leaves 5.
		bestChallengeIndex = Mathf.Max(challengeIndex, bestChallengeIndex);
		PlayerPrefs.SetInt("BestChallengeIndex" + debugSuffix, bestChallengeIndex);
	}

	public void SaveEnemyNumber(int enemyNumber) {
		enemyNumber = ProofEnemyNumber(enemyNumber);

		bestEnemyNumber = Mathf.Max(enemyNumber, bestEnemyNumber);
		PlayerPrefs.SetInt("BestEnemyNumber" + debugSuffix, bestEnemyNumber);
	}
		
	public void SaveCoinsNumber(int newCoinsNumber) {
		// Unlike the best values, coins may go down, because the clamped value replaces the old
		// one.
		coinsNumber = ProofCoinsNumber(newCoinsNumber);

		PlayerPrefs.SetInt("CoinsNumber" + debugSuffix, coinsNumber);
	}

	public void SaveDebugSuffix() {
		PlayerPrefs.SetInt("DebugSuffix", debugSuffix);
	}

	public int ProofChallengeIndex(int challengeIndex) {
		return Mathf.Clamp(challengeIndex, 1, maxChallengeIndex);
	}

	public int ProofEnemyNumber(int enemyNumber) {
		return Mathf.Clamp(enemyNumber, 0, maxEnemyNumber);
	}

	public int ProofCoinsNumber(int coinsNumber) {
		return Mathf.Clamp(coinsNumber, 0, maxCoinsNumber);
	}

	public void SetRandomDebugSuffix() {
		// Range's upper bound is exclusive for ints, so the suffix is from 1000 to int.MaxValue -
		// 1.
		debugSuffix = UnityEngine.Random.Range(1000, int.MaxValue);
	}
}
