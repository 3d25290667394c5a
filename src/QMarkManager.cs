/*
 * Drives a question mark that pops in with an elastic scale and then spins around its Y axis
 * forever, one turn per 3 s, or per 0.8 s when fast, while hide shrinks it and then deactivates
 * it. Its tweens share the id "qmark", so show can kill earlier ones before starting again.
 */
using UnityEngine;
using DG.Tweening ;

public class QMarkManager : MonoBehaviour {
	void Start () {
		gameObject.SetActive(false) ;
	}
	public void show(bool fast=false){
		gameObject.SetActive(true) ;
		DOTween.Kill("qmark",false) ;
		transform.localEulerAngles = new Vector3(0,0,0) ;
		transform.localScale = new Vector3(0.05f,0.05f,1f) ;
		transform.DOScale(new Vector3(1f,1f,1f),2f).SetEase(Ease.OutElastic).SetId("qmark") ;
		float dur = 3f ;
		if(fast) dur = 0.8f ;
		DOTween.To(()=> transform.localEulerAngles, ea=> transform.localEulerAngles = ea, new Vector3(0,360,0), dur).SetEase(Ease.Linear).SetId("qmark").SetLoops(-1, LoopType.Incremental) ;
	}
	public void hide(){
		transform.DOScale(new Vector3(0f,0f,0f),0.5f).SetEase(Ease.InBack).SetId("qmark").OnComplete(InstantHide) ;
	}
	public void InstantHide(){
		DOTween.Kill("qmark",false) ;
		gameObject.SetActive(false) ;
	}
	void OnDestroy(){
		DOTween.Kill("qmark",false) ;
	}
}
