/*
 * Slides this section with DOTween between anchors p1 or p2 and the resting anchor p0, sends
 * lifecycle messages to its own components (whenBeforeActivated, whenActivated on show;
 * whenBeforeDeactivated, whenDeactivated on hide), and shows the Overlay child from the start of a
 * hide until a show completes.
 */
using UnityEngine;
using DG.Tweening;

public class DashboardSectionController : MonoBehaviour
{

    public GameObject p0;
    public GameObject p1;
    public GameObject p2;

    GameObject Overlay;

    void Awake() {
		Overlay = transform.Find ("Overlay").gameObject;
    }

	public void show(string from, bool now=false)
	{
		gameObject.SendMessage ("whenBeforeActivated");
		if (now) {
			transform.localPosition = p0.transform.localPosition;
			enable ();
		} else {
			// Any other value, null included, starts the slide from p2.
			if (from == "p1") {
				transform.localPosition = p1.transform.localPosition;
			} else {
				transform.localPosition = p2.transform.localPosition;
			}
			transform.DOLocalMove (p0.transform.localPosition, 0.5f).SetEase(Ease.OutQuart).SetId("dsc").OnComplete (enable);
		}
	}

    public void hide(string to)
    {
		// The Overlay turns on before the slide begins, not after it.
		disable ();
		if (to == "p1") {
			transform.DOLocalMove (p1.transform.localPosition, 0.5f).SetEase (Ease.OutQuart).SetId ("dsc").OnComplete (hidden);
		} else {
			transform.DOLocalMove (p2.transform.localPosition, 0.5f).SetEase (Ease.OutQuart).SetId ("dsc").OnComplete (hidden);
		}
    }
    public void disable() {
        Overlay.SetActive(true);
        gameObject.SendMessage("whenBeforeDeactivated");
    }
    public void enable() {
        Overlay.SetActive(false);
        gameObject.SendMessage("whenActivated");
    }
    void hidden() {
        gameObject.SendMessage("whenDeactivated");
    }

    void OnDestroy() {
        // Kills every tween tagged "dsc", including those of other instances.
        DOTween.Kill("dsc");
    }
}
