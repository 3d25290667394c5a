/*
 * Shows and hides an animated double button and forwards taps on it to the CheckersManager. build
 * must run first: it caches the child button, its collider and a particle effect, shrinks the
 * button to zero scale and subscribes to EasyTouch touch-up events. show and hide flip isDisabled,
 * so repeated calls do nothing. They animate the button in or out, toggle its collider and start
 * or stop the particles.
 */
using UnityEngine;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

public class DoubleController : MonoBehaviour
{
	private CheckersManager cm;
	private Vector3 pos;
	private BoxCollider2D box;
	private GameObject button;
	private ParticleSystem mc;
	/// <summary>
	/// Starts true so the first show() is not swallowed by its own guard.
	/// </summary>
	private bool isDisabled = true;

	public DoubleController ()
	{
	}

	public void build(CheckersManager cm){
		
		this.cm = cm;
		
		button = transform.Find ("Double").gameObject;
		button.transform.localScale = new Vector3(0,0);
		
		pos = button.transform.localPosition;
		
		mc = transform.Find ("Magic").GetComponent<ParticleSystem>();
		
		box = button.GetComponent<BoxCollider2D> ();
		
		EasyTouch.On_TouchUp += onTap;
		box.enabled = false;

	}

	
	/// <summary>
	/// Every touch-up anywhere reaches this handler, so it acts only when the picked object is this
	/// button and the button is shown.
	/// </summary>
	public void onTap(Gesture gesture){
		if (button == gesture.pickedObject && !isDisabled) {
			
			
			cm.doubleTapped();
		}
	}
	
	public void show(){
		if (!isDisabled)
						return;

		isDisabled = false;

		// hide() left the button moved, rotated and faded (or is still doing so), so its tweens are
		// stopped and all three are reset before scaling up.
		button.transform.DOKill ();
		button.GetComponent<SpriteRenderer>().DOKill ();
		button.transform.localPosition = pos;
		button.GetComponent<SpriteRenderer>().DOFade (1, 0);
		
		button.transform.localScale = new Vector3(0,0,0);
		button.transform.DOLocalRotate(new Vector3(0,0,0), 0);
		
		
		// Every tween here and in hide() shares the id "bac", so OnDestroy can kill them together.
		button.transform.DOScale(1, 1).SetEase(Ease.OutElastic, 1.4f, 1.4f).SetId("bac");
		
		box.enabled = true;
		
		mc.playbackSpeed = 1;
		mc.Play ();
	}

	public void hide(){

		if (isDisabled)
			return;

		isDisabled = true;

		button.transform.DOLocalMoveY (-2.45f, 0.5f).SetEase(Ease.InCubic).SetId("bac");
		button.transform.DOLocalRotate (new Vector3 (0, 0, Random.Range (-25f, 25f)), 0.5f).SetEase(Ease.OutCubic).SetId("bac");
		button.GetComponent<SpriteRenderer>().DOFade (0, 0.5f).SetEase(Ease.OutSine).SetId("bac"); 

		box.enabled = false;

		mc.playbackSpeed = 3;
		mc.Stop ();
	}

	void OnDestroy ()
	{
		// The particle object is destroyed explicitly, and the event is unsubscribed so EasyTouch
		// keeps no handler on a destroyed component.
		Destroy (mc.gameObject);
		EasyTouch.On_TouchUp -= onTap;
		DOTween.Kill ("bac", false);
	}
}
