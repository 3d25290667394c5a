/*
 * Drives a radial glare timer around an avatar. build caches the glare image, particle system and
 * wrapper transform, and gives this instance a random tween id; every other method relies on those
 * cached references, so build must run first. activate fades the glare in and tweens its fill to
 * full while updating turns the wrapper to follow the fill edge. pause, resume and deactivate act
 * on the tween through that shared id.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AvatarManager : MonoBehaviour {

	public GameObject Glare;
	public GameObject GlareWrapper;

	private Image glareImage;
	private ParticleSystem ps;
	private RectTransform rt;
	private string id;

	public void build () {

		id = "user-timer-" + GameUtils.getRandomString (5, 10);

		glareImage = Glare.GetComponent<Image> ();
		ps = GlareWrapper.transform.Find ("GlareParticle").gameObject.GetComponent<ParticleSystem> ();
		rt = GlareWrapper.GetComponent<RectTransform> ();

		deactivate (true);
	}

	public void activate(float totalTime, float wastedTime) {
				
		glareImage.DOFade (1, 0.5f);
		ps.Play ();

		// A zero total becomes 0.1 to avoid dividing by zero. Wasted time is capped at the total,
		// so the fill never starts past full. Example: total 10, wasted 4 gives a fill starting at
		// 0.4 that tweens to 1 over 6 seconds.
		if (totalTime == 0) {
			totalTime = 0.1f;
		}

		if (wastedTime >= totalTime) {
			wastedTime = totalTime;
		}
			
		float fillBeginPoint = 0 + wastedTime / totalTime;
		float remaining = totalTime - wastedTime;

		glareImage.fillAmount = fillBeginPoint;

		DOTween.To (() => glareImage.fillAmount, x => glareImage.fillAmount = x, 1, remaining)
			.SetEase (Ease.Linear)
			.SetId (id)
			.OnUpdate (updating);
			
	}

	public void deactivate (bool instant = false) {

		DOTween.Kill (id);

		ps.Stop ();

		if (instant) {
			glareImage.DOFade (0, 0);
		} else {
			glareImage.DOFade (0, 0.5f).SetId ("glareFade");
		}
			
	}

	public void pause () {

		DOTween.Pause (id);

	}

	public void resume () {

		DOTween.Play (id);

	}

	private void updating () {

		// Rotation tracks the fill: a fill of 0.25 gives −90 degrees.
		rt.localEulerAngles = new Vector3 (0, 0, (-1 * (glareImage.fillAmount) * 360));

	}

	private void OnDestroy () {
		DOTween.Kill ("glareFade");
		DOTween.Kill (id);
		id = null;
	}

}
