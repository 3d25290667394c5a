/*
 * Shows and hides a bar and a check-box cap with DOTween scale and fade tweens; a flag makes
 * repeated show or hide calls no-ops, and every scale tween carries the id "acbm" so OnDestroy can
 * kill it.
 */
using UnityEngine;
using DG.Tweening;

public class AddCoinBarManager : MonoBehaviour {
	GameObject barActive;
	GameObject cap;
	
	bool isShowed = false;

	// Use this for initialization
	void Awake () {
		barActive = transform.Find("BarActive").gameObject;
		cap = transform.Find("CheckBox").gameObject.transform.Find("cap").gameObject;
		// Start hidden: cap at zero scale, bar flattened to zero height.
		cap.transform.localScale = new Vector3(0,0,1);
		barActive.transform.localScale = new Vector3(1,0,1);
	}

	public void show()
	{
		if(isShowed){
			return;
		}
		
		isShowed = true;

		// Cap pops in from double size down to normal.
		cap.transform.localScale = new Vector3(2,2,1);
		cap.transform.DOScale(new Vector3(1,1,1), .5f)
		.SetEase(global::DG.Tweening.Ease.OutQuint)
		.SetId("acbm");

		// Zero-duration fade sets alpha to zero at once so the fade-in starts transparent.
		cap.GetComponent<UnityEngine.UI.Image>().DOFade(0, 0);
		
		cap.GetComponent<UnityEngine.UI.Image>().DOFade(1, .5f);
		barActive.transform.DOScale(new Vector3(1,1,1), .5f)
		.SetEase(global::DG.Tweening.Ease.OutQuint)
		.SetId("acbm");
	}

	public void hide()
	{
		if(!isShowed){
			return;
		}

		isShowed = false;

		cap.transform.DOScale(Vector3.zero, .5f)
		.SetEase(global::DG.Tweening.Ease.OutQuint)
		.SetId("acbm");

		barActive.transform.DOScale(new Vector3(1,0,1), .5f)
		.SetEase(global::DG.Tweening.Ease.OutQuint)
		.SetId("acbm");
	}

	void OnDestroy()
	{
		DG.Tweening.DOTween.Kill("acbm");
	}
}
