/*
 * Watches the smoothed frame rate and, if it stays low long enough, turns off the TV-style screen
 * effects, the vintage filter and the shader water. A warning object is shown while the slowdown
 * lasts beyond a shorter threshold. Once effects are switched off, a static flag makes later
 * instances switch them off in Awake.
 */
using UnityEngine;

public class PerfomanceManager : MonoBehaviour {

	public ProgressManager progress;

	public GameObject perfomanceWarning;
	public OLDTVScreen oldTVScreen;
	public OLDTVTube oldTVTube;

	public CameraFilterPack_TV_Vintage vintageFilter;

	public GameObject waterWithShader;
	public GameObject waterWithoutShader;

	public float lowFrameRate;
	public float lowFrameRateProofTime;
	public float warningMessageProofTime;

	public bool isLowFrameRate;
	float lowFrameRateTimer;

	public bool isLowFrameRateProofed;

	/// <summary>
	/// Static, so the decision persists across scene loads within one run of the app.
	/// </summary>
	public static bool areEffectsAutoDisabled;

	void Awake() {
		if (areEffectsAutoDisabled) {
			SwitchOffEffects();
		}
	}

	void Update() {
		UpdateLowFrameRateProof();
		UpdateAutoSwitchOffEffects();
	}

	void UpdateLowFrameRateProof() {
		if (!areEffectsAutoDisabled && !isLowFrameRateProofed) {

			// Time.smoothDeltaTime damps single-frame spikes before the threshold is compared.
			float frameRate = 1f / Time.smoothDeltaTime;
			if (frameRate < lowFrameRate) {
				// The first low frame only arms the timer at 0; accumulation starts on the next
				// low frame, and any frame at or above lowFrameRate resets it and hides the
				// warning.
				if (!isLowFrameRate) {
					isLowFrameRate = true;
					lowFrameRateTimer = 0;
				} else {
					lowFrameRateTimer += Time.deltaTime;

					if (lowFrameRateTimer > warningMessageProofTime) {
						perfomanceWarning.SetActive(true);
					}

					// UpdateAutoSwitchOffEffects runs right after in the same Update, so effects
					// go off on the frame this becomes true.
					if (lowFrameRateTimer > lowFrameRateProofTime) {
						isLowFrameRateProofed = true;
					}

				}
			} else {
				isLowFrameRate = false;
				perfomanceWarning.SetActive(false);
			}
		} 	
	}

	void SwitchOffEffects() {
		oldTVScreen.enabled = false;
		oldTVTube.enabled = false;
		vintageFilter.enabled = false;

		waterWithShader.SetActive(false);
		waterWithoutShader.SetActive(true);
	}

	void UpdateAutoSwitchOffEffects() {
		if (!areEffectsAutoDisabled && isLowFrameRateProofed) {
			SwitchOffEffects();
			perfomanceWarning.SetActive(false);

			areEffectsAutoDisabled = true;
		}
	}
}
