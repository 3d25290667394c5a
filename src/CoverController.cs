/*
 * Fades a sprite cover in or out over 0.24 seconds, activating the object first; fading out
 * deactivates it once the tween finishes.
 */
using UnityEngine;
using DG.Tweening;

public class CoverController : MonoBehaviour
{
	private SpriteRenderer sr;
	
	void Awake(){
		sr = this.gameObject.GetComponent<SpriteRenderer>();
	}
	
	public void hide(){
		gameObject.SetActive(true);
		sr.DOFade(1,0);
		sr.DOFade(0,0.24f).SetEase(Ease.OutQuad).OnComplete(()=>{
			this.hideCover();
		});
	}
	public void show(){
		gameObject.SetActive(true);
		sr.DOFade(0,0);
		sr.DOFade(1,0.24f).SetEase(Ease.OutQuad);
	}
	
	private void hideCover(){
		this.gameObject.SetActive(false);
	}

}
