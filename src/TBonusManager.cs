/*
 * Elapsed time is computed once in Awake from User.st minus User.tbonustime, then advanced
 * locally: rebuild reschedules itself each second through a DOTween delayed call tagged TBMTween,
 * which OnDestroy kills.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Shows a countdown to the periodic bonus and flips to a "ready" state once bonusPeriodSeconds
/// have passed since User.tbonustime.
/// </summary>
public class TBonusManager : MonoBehaviour
{
	public TextMeshProUGUI label;
	public Image bar;
	public GameObject Particle;

	public static bool isReady = false;

	double diffInSeconds;
	double bonusPeriodSeconds = 43200;//43200

	void Awake()
	{
		OverlayDailyBonusController.onDailyBonusRevealed += new OverlayDailyBonusController.onDailyBonusRevealedEvent(onDailyBonusRevealed);

		diffInSeconds = User.st - User.tbonustime;

		label.text = string.Empty;
		bar.fillAmount = 0;
	}

	// Use this for initialization
	void Start () 
	{
		if ((diffInSeconds >= bonusPeriodSeconds) || (User.tbonustime == 0)) {
			doReady(true);
		} else {
			rebuild();
		}
	}

	void onDailyBonusRevealed()
	{
		diffInSeconds = 0;
		// Setting 1 rather than 0 keeps the value non-zero, so the countdown restarts instead of
		// reporting ready.
		User.tbonustime = 1;
		isReady = false;
		rebuild();
	}

	void OnEnable()
	{
		// isReady is static, so a re-enabled instance shows the ready state without waiting for a
		// tick.
		if (isReady) {
			doReady(true);
		}
	}

	void doReady(bool instant)
	{
		isReady = true;

		label.text = Localization.get("bonus_ready");
		bar.fillAmount = 1;

		Particle.GetComponent<ParticleSystem>().Play();

		// Start passes true, so the punch animation plays only when the countdown runs out.
		if (!instant) {
			label.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f),0.4f,10).SetId("TBMTween");
		}
	}

	void rebuild()
	{
		if ((diffInSeconds >= bonusPeriodSeconds) || (User.tbonustime == 0)) {
			doReady(false);
			SoundManagerHook.sm.play("bonus_arrived",0.5f);

			print("geldim");
		} else {
			// Both counters advance before display: at 21600 elapsed this shows 05:59:59 and a
			// half-full bar, clamped to 0.005–1 so it never looks empty.
			diffInSeconds++;
			User.tbonustime++;

			TimeSpan ts = TimeSpan.FromSeconds(bonusPeriodSeconds-diffInSeconds);
			label.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);

			float val = ((float)diffInSeconds)/((float)bonusPeriodSeconds);

			if (val < 0.005f) {
				val = 0.005f;
			} else if (val > 1.0f) {
				val = 1.0f;
			}

			bar.fillAmount = val;

			DOVirtual.DelayedCall(1f, rebuild).SetId("TBMTween");
		}
	}

	void OnDestroy()
	{
		OverlayDailyBonusController.onDailyBonusRevealed -= onDailyBonusRevealed;

		Particle.GetComponent<ParticleSystem>().Stop();

		DOTween.Kill("TBMTween");
	}
}
