/*
 * Decides when to offer the rate-app menu, using PlayerPrefs records of how many times it was
 * shown and the progress and play time at the last showing. Thresholds tighten or loosen by try
 * number. The player can opt out for the current app version or for all versions.
 */
using UnityEngine;

public class RateApp : MonoBehaviour {

	public ProgressManager progress;

	bool showInThisVersion;
	bool showInAllVersions;

	public void AwakeAfterProgressLoaded() {
		Load();
	}

	/// <summary>
	/// Opting out wins; past the maximum wait it shows regardless of progress; under the minimum
	/// wait it never shows; otherwise progress decides. Example: on try 2, 200 s after the last
	/// showing with 45 more enemies, 200 &lt; 420 and 200 ≥ 120, and 45 ≥ 40, so it shows.
	/// </summary>
	public bool ShouldShowRateMenu() {
		if (!showInThisVersion || !showInAllVersions) {
			return false;
		}
			
		if (IsMaxSecondsFromPreviousTryReached()) {
			return true;
		}

		if (!IsMinSecondsFromPreviousTryReached()) {
			return false;
		}

		return GetConditionsResult();
	}

	bool GetConditionsResult() {
		// Progress is measured against the snapshot from SaveParametresOnRate; before any showing
		// the baselines are 0 enemies and challenge 1.
		int rateTryIndex = GetRateTryIndex();
		int enemyNumberDiff = progress.bestEnemyNumber - GetPreviousEnemyNumber();
		int challengeIndexDiff = progress.bestChallengeIndex - GetPreviousChallengeIndex();

		if (rateTryIndex == 1) {
			return (enemyNumberDiff >= 30 || challengeIndexDiff >= 3);
		} else if (rateTryIndex == 2) {
			return (enemyNumberDiff >= 40);
		} else {
			return (enemyNumberDiff >= 40 || challengeIndexDiff >= 3);
		}
	}

	bool IsMinSecondsFromPreviousTryReached() {
		int rateTryIndex = GetRateTryIndex();
		// With no stored showing the baseline is 0, so the first try measures total app seconds.
		int secondsDiff = AppSeconds.GetSeconds() - GetPreviosAppSeconds();

		if (rateTryIndex == 1) {
			return true;
		} else if (rateTryIndex == 2) {
			return (secondsDiff >= 120); //secondsDiff >= 120 = 2 min
		} else {
			return (secondsDiff >= 180); //secondsDiff >= 180 = 3 min
		}
	}

	bool IsMaxSecondsFromPreviousTryReached() {
		int rateTryIndex = GetRateTryIndex();
		int secondsDiff = AppSeconds.GetSeconds() - GetPreviosAppSeconds();

		if (rateTryIndex == 1) {
			return (secondsDiff >= 240); //secondsDiff >= 240 = 4 min
		} else if (rateTryIndex == 2) {
			return (secondsDiff >= 420); //secondsDiff >= 420 = 7 min
		} else {
			return (secondsDiff >= 600); //secondsDiff >= 600 = 10 min
		}
	}

	/// <summary>
	/// Stores the baseline before incrementing the try index, and the next try's thresholds are
	/// measured from this moment.
	/// </summary>
	public void OnRateShow() {
		SaveParametresOnRate();
		SaveOneMoreTry();
	}

	public void OpenRateAppLink() {
		Application.OpenURL("market://details?id=com.norsano.nopixels");
	}

	int GetRateTryIndex() {
		if (PlayerPrefs.HasKey("RateTryIndex" + ProgressManager.debugSuffix)) {
			return PlayerPrefs.GetInt("RateTryIndex" + ProgressManager.debugSuffix);
		}
		// Missing key means the menu has never been shown, so it is try 1.
		return 1;
	}

	void SaveOneMoreTry() {
		PlayerPrefs.SetInt("RateTryIndex" + ProgressManager.debugSuffix, GetRateTryIndex() + 1);
	}

	void SaveParametresOnRate() {
		PlayerPrefs.SetInt("BestEnemyNumberOnRate" + ProgressManager.debugSuffix, progress.bestEnemyNumber);
		PlayerPrefs.SetInt("BestChallengeIndexOnRate" + ProgressManager.debugSuffix, progress.bestChallengeIndex);
		PlayerPrefs.SetInt("AppSecondsOnRate" + ProgressManager.debugSuffix, AppSeconds.GetSeconds());
	}

	int GetPreviousEnemyNumber() {
		if (PlayerPrefs.HasKey("BestEnemyNumberOnRate" + ProgressManager.debugSuffix)) {
			return PlayerPrefs.GetInt("BestEnemyNumberOnRate" + ProgressManager.debugSuffix);
		}
		return 0;
	}

	int GetPreviousChallengeIndex() {
		if (PlayerPrefs.HasKey("BestChallengeIndexOnRate" + ProgressManager.debugSuffix)) {
			return PlayerPrefs.GetInt("BestChallengeIndexOnRate" + ProgressManager.debugSuffix);
		}
		return 1;
	}

	int GetPreviosAppSeconds() {
		if (PlayerPrefs.HasKey("AppSecondsOnRate" + ProgressManager.debugSuffix)) {
			return PlayerPrefs.GetInt("AppSecondsOnRate" + ProgressManager.debugSuffix);
		}
		return 0;
	}
		
	public void DontShowInThisVersion() {
		showInThisVersion = false;
		Save();
	}

	public void DontShowInAllVersions() {
		showInAllVersions = false;
		Save();
	}

	void Load() {
		showInThisVersion = true;
		showInAllVersions = true;
		// The key includes Application.version, so a new version starts with showInThisVersion
		// true again.
		if (PlayerPrefs.HasKey("ShowInThisVersion" + ProgressManager.debugSuffix + Application.version)) {
			showInThisVersion = PlayerPrefs.GetInt("ShowInThisVersion" + ProgressManager.debugSuffix + Application.version) > 0;
		}
		if (PlayerPrefs.HasKey("ShowInAllVersions" + ProgressManager.debugSuffix)) {
			showInAllVersions = PlayerPrefs.GetInt("ShowInAllVersions" + ProgressManager.debugSuffix) > 0;
		}
	}

	void Save() {
		PlayerPrefs.SetInt("ShowInThisVersion" + ProgressManager.debugSuffix + Application.version, showInThisVersion ? 1 : 0);
		PlayerPrefs.SetInt("ShowInAllVersions" + ProgressManager.debugSuffix, showInAllVersions ? 1 : 0);
	}
}
