/*
 * Shows the same fly-in and fly-out message panel as the result overlay, with a lighter background
 * fade, but also keeps the RouterController and a type string. Closing a message of type
 * "err_already" asks the router to wait and reconnect as soon as the exit animation starts, not
 * after it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class OverlayMessageForRouterController : MonoBehaviour {

	public GameObject wrapper;
	public GameObject background;
	public GameObject cover;

	public GameObject closeButton;
	
	public TextMeshProUGUI title;
	public TextMeshProUGUI content;

	GameObject p4;

	string id;

	RouterController rc;

	/// <summary>
	/// Only "err_already" changes what close does; any other value, including null, just closes.
	/// </summary>
	string type;


	void Awake () {
		// Awake runs before build, so the id exists before any tween is tagged with it.
		id = "om"+GameUtils.getRandomString(9, 10);
	}
	
	public void build(RouterController rc, GameObject p0, GameObject p3, GameObject p4, string type, string _title, string _content) {

		this.type = type;

		this.rc = rc;
		this.p4 = p4;
		
		title.text = _title;
		content.text = _content;

		
		cover.SetActive (true);

		background.GetComponent<Image> ().DOFade (0.4f, 0.5f);

		wrapper.transform.position = new Vector3 (p3.transform.position.x, p3.transform.position.y, 0);
		wrapper.transform.DOMove (new Vector3 (p0.transform.position.x, p0.transform.position.y, 0), 0.5f).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0);
		wrapper.transform.DORotate (new Vector3 (0, 0, 0), 0.7f).SetEase(Ease.OutBack).SetId(id);

		closeButton.transform.DOScale (2, 0);
		closeButton.transform.DOScale (1, 0.7f).SetEase(Ease.OutBack).SetId(id);
		
	}


	void enable() {
		cover.SetActive (false);
	}
	
	void disable() {
		cover.SetActive (true);
	}
	
	public void close() {
		disable ();
		// Only this move carries the id, and destroyMe runs when it completes.
		wrapper.transform.DOMove (p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0.5f).SetEase(Ease.OutQuart);
		closeButton.transform.DOScale (0, 0.5f).SetEase(Ease.OutQuart);
		background.GetComponent<Image> ().DOFade (0, 0.5f);


		if (type == "err_already") {
			rc.waitAndReconnect ();
		}

	}
	
	void destroyMe() {
		Destroy(this.gameObject);
	}

	
	void OnDestroy() {
		DOTween.Kill(id, false);
	}

}
