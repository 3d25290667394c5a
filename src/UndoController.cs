/*
 * Shows and hides an undo button whose taps are passed to CheckersManager.undoTapped while it is
 * shown. build() must run first: it stores the manager and rest position, shrinks the button to
 * zero and subscribes to touch-up.
 */
using UnityEngine;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

public class UndoController : MonoBehaviour {
	private CheckersManager cm;
	private Vector3 pos;
	private BoxCollider2D box;

	/// <summary>
	/// This starts as true so the first show() is not skipped. show() and hide() return early when
	/// the button is already in the requested state.
	/// </summary>
	private bool isDisabled = true;

	public void build(CheckersManager cm) {
		this.cm = cm;
		this.transform.localScale = new Vector3(0,0);
		this.pos = this.transform.localPosition;
		this.box = this.GetComponent<BoxCollider2D>();
		EasyTouch.On_TouchUp += this.onTap;
		box.enabled = false;
	}

	public void onTap(Gesture gesture) {
		if(	this.gameObject == gesture.pickedObject &&
			!isDisabled) {
			this.cm.undoTapped();
		}
	}

	public void show() {
		if(!isDisabled) return;
		isDisabled = false;
		// Stops a hide() still running and restores the position and alpha that it changed.
		transform.DOKill();
		this.gameObject.GetComponent<SpriteRenderer>().DOKill();
		this.transform.localPosition = pos;
		this.gameObject.GetComponent<SpriteRenderer>().DOFade(1.0f, 0);
		transform.localScale = new Vector3(0, 0);
		transform.DOLocalRotate(new Vector3(0, 0, 0), 0);
		transform.DOScale(1, 1.0f).SetEase(Ease.OutElastic, 1.4f, 1.4f).SetId("bac");
		box.enabled = true;
	}

	public void hide() {
		if(isDisabled) return;
		isDisabled = true;
		// The collider stays enabled while hidden, so the isDisabled check in onTap is what blocks
		// taps during and after this drop, tilt and fade.
		transform.DOLocalMoveY(-2.45f, 0.5f).SetEase(Ease.InCubic).SetId("bac");
		transform.DOLocalRotate(new Vector3(0, 0, Random.Range(-25f, 25f)), 0.5f).SetEase(Ease.OutCubic).SetId("bac");
		gameObject.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.5f).SetEase(Ease.OutSine).SetId("bac");
	}

	private void OnDestroy() {
		EasyTouch.On_TouchUp -= this.onTap;		
		DG.Tweening.DOTween.Kill("bac");
	}

}
