/*
 * Shows a coin reward and credits it. build fills in the amount and reason, slides the wrapper
 * from p3 to p0 while fading the background in, adds the amount to User.coins and raises
 * onCoinEarned so listeners refresh. The cover object stays active until the entry slide completes
 * and comes back on during close. close then slides the window to p4 and destroys it. A
 * per-instance tween id lets overlays cancel only their own tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class OverlayCoinEarnedController : MonoBehaviour
{
	public GameObject wrapper;
	public GameObject background;
	public GameObject cover;
	public GameObject closeButton;
	public GameObject coinAmount;
	public GameObject reason;

	private GameObject p4;
	private OverlayAreaController oac;
	private string id;

	public delegate void onCoinEarnedEvent();
	public static event onCoinEarnedEvent onCoinEarned;

	void Awake() {
		// The random suffix gives each overlay its own tween id, so destroying one does not kill
		// another's tweens.
		id = "oce" + GameUtils.getRandomString (9, 10);
	}

	public void build(OverlayAreaController oac, GameObject p0, GameObject p3, GameObject p4, int coinamountValue, string reasontext) {
		this.p4 = p4;
		//binding amount
		coinAmount.GetComponent<TextMeshProUGUI>().text = GameUtils.formatUserCoin(coinamountValue);
		reason.GetComponent<TextMeshProUGUI>().text = reasontext;

		cover.SetActive (true);
		background.GetComponent<Image> ().DOFade(0.7f, 0.5f).SetId(id);
		wrapper.transform.position = new Vector3 (p3.transform.position.x, p3.transform.position.y, 0.0f);
		wrapper.transform.DOMove (new Vector3 (p0.transform.position.x, p0.transform.position.y, 0.0f), 0.5f).SetEase (Ease.OutQuart).SetId(id).OnComplete(enable);
		// Zero-duration tweens set the starting tilt and scale at once, before the animated tweens
		// run.
		wrapper.transform.DORotate (new Vector3(10.0f, 10.0f, 10.0f), 0.0f);
		wrapper.transform.DORotate (new Vector3 (0.0f, 0.0f, 0.0f), 0.7f).SetEase (Ease.OutBack).SetId (id);
		closeButton.transform.DOScale (2.0f, 0.0f);
		closeButton.transform.DOScale (1.0f, 0.7f).SetEase (Ease.OutBack).SetId (id);

		// Coins are credited when the window opens, not when it closes. onCoinEarned is invoked
		// without a null check, so at least one subscriber must exist.
		User.coins += coinamountValue;

		onCoinEarned ();
	}

	private void enable () {
		cover.SetActive (false);
	}

	private void disable () {
		cover.SetActive (true);
	}

	/// <summary>
	/// Reactivating the cover first stops a second close while the exit animation runs; destroyMe
	/// fires when the slide to p4 ends.
	/// </summary>
	public void close () {
		disable ();
		wrapper.transform.DOMove (p4.transform.position, 0.5f).SetEase (Ease.InCubic).SetId(id).OnComplete(destroyMe);
		wrapper.transform.DORotate (new Vector3(10.0f, 10.0f, 10.0f), 0.5f).SetEase (Ease.OutQuart).SetId(id);
		closeButton.transform.DOScale (0.0f, 0.5f).SetEase (Ease.OutQuart).SetId (id);
		background.GetComponent<Image> ().DOFade(0.0f, 0.5f).SetId(id);
	}

	private void destroyMe () {
		Destroy(gameObject);
	}

	void OnDestroy () {
		DOTween.Kill (id);
	}
}
