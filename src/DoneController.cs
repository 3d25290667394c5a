/*
 * Shows and hides a tappable sprite button, and forwards its taps to the CheckersManager only
 * while it is shown. build must run first: it hides the sprite at zero scale, saves its resting
 * position for show() to restore, and subscribes to global touch-up events, which OnDestroy
 * unsubscribes.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;
using DG.Tweening;

public class DoneController : MonoBehaviour
{
    private CheckersManager cm;

    private Vector3 pos;

    private BoxCollider2D box;

    /// <summary>
    /// True means hidden; show() and hide() return early when already in their target state, so
    /// repeated calls restart no tweens.
    /// </summary>
    private bool isDisabled = true;

    public void build(CheckersManager cm){
        this.cm = cm;

        transform.localScale = new Vector3(0,0);

        box=GetComponent<BoxCollider2D>();
        pos = transform.localPosition;

        EasyTouch.On_TouchUp += onTap;
        box.enabled = false;
    }

    public void onTap(Gesture gesture)
    {
        // Every touch-up in the scene reaches this handler, so the picked object must be this
        // button.
        if (gameObject == gesture.pickedObject && !isDisabled)
        {
            cm.doneTapped();
        }
    }

    public void show(){
        if(!isDisabled)
            return;

        isDisabled = false;

        // Stop a hide() still running, then restore what it changed (position, alpha, tilt); zero
        // durations apply at once.
        transform.DOKill();
        gameObject.GetComponent<SpriteRenderer>().DOKill();
        transform.localPosition = pos;
        gameObject.GetComponent<SpriteRenderer>().DOFade(1f,0f);
        transform.localScale = new Vector3(0, 0);
        transform.DOLocalRotate(new Vector3(0, 0, 0), 0f, RotateMode.Fast);

        transform.DOScale(1, 1).SetEase(Ease.OutElastic,1.4f,1.4f).SetId("bac");

        box.enabled = true;
    }

    public void hide(){
        if(isDisabled)
            return;

        isDisabled = true;

        // Scale is left at 1 here; show() resets it to 0 before growing it again.
        transform.DOLocalMoveY(-2.45f,0.5f).SetEase(Ease.InCubic).SetId("bac");
        transform.DOLocalRotate(new Vector3(0,0,UnityEngine.Random.Range(-25f,25f)),0.5f).SetEase(Ease.OutCubic).SetId("bac");
        gameObject.GetComponent<SpriteRenderer>().DOFade(0f,0.5f).SetEase(Ease.OutSine).SetId("bac");

        box.enabled = false;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchUp -= onTap;

        // Stops every "bac"-tagged tween, also those of the Double and Undo buttons.
        DOTween.Kill("bac");
    }
}
