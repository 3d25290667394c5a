/*
 * Opens overlay windows built from prefabs under Resources. Each open method plays a sound,
 * instantiates its prefab and parents it under this object. It then hands the prefab's controller
 * this area, the anchors p0, p3 and p4, and any content. The overlay controllers animate between
 * those anchors and destroy themselves. No reference to them is kept here, so several overlays can
 * be open together.
 */
using UnityEngine;
using DG.Tweening;

public class OverlayAreaController : MonoBehaviour
{
	public GameObject p0;
	public GameObject p3;
	public GameObject p4;

	void Awake() {
	}

	/// <summary>
	/// The amount is credited by the overlay's build, which adds it to User.coins as the window
	/// opens.
	/// </summary>
	public void openCoinEarned(int amount, string reason) {
		SoundManagerHook.sm.play ("earned_coin", 1.0f);
		var CoinEarnedOverlay = (GameObject)Instantiate (Resources.Load ("Prefabs/OverlayCoinEarnedPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		// Passing false keeps the prefab's local layout relative to this area instead of holding
		// the zero world position it was created at.
		CoinEarnedOverlay.transform.SetParent (transform, false);
		CoinEarnedOverlay.GetComponent<OverlayCoinEarnedController> ().build (this, p0, p3, p4, amount, reason);
	}

	/// <summary>
	/// hasfbbutton is passed through unchanged to the message overlay.
	/// </summary>
	public void openMessage(string title, string content, bool hasfbbutton = false) {
		SoundManagerHook.sm.play ("overlay_pops", 1f);
		var MessageOverlay = (GameObject)Instantiate (Resources.Load ("Prefabs/OverlayMessagePrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		MessageOverlay.transform.SetParent (transform, false);
		MessageOverlay.GetComponent<OverlayMessageController> ().build (this, p0, p3, p4, title, content, hasfbbutton);
	}

	public void openDailyBonus() {
		SoundManagerHook.sm.play ("bonus_window", 1f);
		var DailyBonusOverlay = (GameObject)Instantiate (Resources.Load ("Prefabs/OverlayDailyBonusPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		DailyBonusOverlay.transform.SetParent (transform, false);
		DailyBonusOverlay.GetComponent<OverlayDailyBonusController> ().build (this, p0, p3, p4);
	}

	public void openExperienceEarned(int experienceAmount, int coinAmount) {
		SoundManagerHook.sm.play ("experienceup", 1f);
		var ExperienceEarnedOverlay = (GameObject)Instantiate (Resources.Load ("Prefabs/OverlayExperienceEarnedPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		ExperienceEarnedOverlay.transform.SetParent (transform, false);
		ExperienceEarnedOverlay.GetComponent<OverlayExperienceEarnedController> ().build (this, p0, p3, p4, experienceAmount, coinAmount);
	}

	public void openDMRequest() {
		SoundManagerHook.sm.play ("requestingmatch", 1f);
		var DMRequestOverlay = (GameObject)Instantiate (Resources.Load ("Prefabs/OverlayDMRequestPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		DMRequestOverlay.transform.SetParent (transform, false);
		DMRequestOverlay.GetComponent<OverlayDMRequestController> ().build (this, p0, p3, p4);
	}

	/// <summary>
	/// Cancels any tweens tagged "oac" when the area goes away.
	/// </summary>
	void OnDestroy() {
		DOTween.Kill ("oac");
	}
}
