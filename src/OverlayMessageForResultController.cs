/*
 * Shows an animated result message. build fills the texts, flies the panel in from p3 to p0 and
 * fades the background up, and close flies it out to p4 and destroys the object when that move
 * ends. Every tagged tween shares a per-instance id, so OnDestroy stops only this overlay's
 * tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class OverlayMessageForResultController : MonoBehaviour {

	public GameObject wrapper;
	public GameObject background;
	public GameObject cover;

	public GameObject closeButton;

	public TextMeshProUGUI title;
	public TextMeshProUGUI content;

	GameObject p4;

	string id;

	void Awake () {
		id = "om"+GameUtils.getRandomString(9, 10);
	}
	
	public void build(GameObject p0, GameObject p3, GameObject p4, string _title, string _content) {

		this.p4 = p4;

		title.text = _title;
		content.text = _content;

		cover.SetActive (true);

		background.GetComponent<Image> ().DOFade (0.8f, 0.5f);

		wrapper.transform.position = new Vector3 (p3.transform.position.x, p3.transform.position.y, 0);
		// z is forced to 0, and the cover is hidden only when this move completes.
		wrapper.transform.DOMove (new Vector3 (p0.transform.position.x, p0.transform.position.y, 0), 0.5f).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
		// The zero-duration tween sets the tilt at once, so the next tween rotates back from it.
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
		wrapper.transform.DOMove (p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0.5f).SetEase(Ease.OutQuart);
		closeButton.transform.DOScale (0, 0.5f).SetEase(Ease.OutQuart);
		background.GetComponent<Image> ().DOFade (0, 0.5f);
	}

	void destroyMe() {
		Destroy(this.gameObject);
	}

	
	void OnDestroy() {
		DOTween.Kill(id, false);
	}

}
