/*
 * Shows the panel displayed while waiting for the opponent's reply to a double request. build
 * slides the wrapper from p3 to p0, fades in the background and fills the opponent's face,
 * countdown and localized message. It also hides the close button and the flag and star badges.
 * cover blocks input until the slide-in finishes. close restores cover, slides the panel to p4 and
 * destroys the object when that move ends. OnDestroy kills the move tweens by their shared id.
 */
using UnityEngine;
using DG.Tweening;

public class OverlayAwaitingController : MonoBehaviour
{
	public GameObject wrapper;
	public GameObject background;
	public GameObject cover;
	public GameObject closeButton;
	public GameObject opponentAvatar;
	public GameObject story;

	private GameObject p4;

	private AvatarManager opponentAvatarManager;
	
	public OverlayAwaitingController ()
	{
	}

	public void build (BoardController bc, GameObject p0, GameObject p3, GameObject p4)
	{

		this.p4 = p4;

		opponentAvatar.transform.Find("CircleMask").GetComponent<FaceManager>().init(Game.opponent.facebook_id);

		cover.SetActive (true);
		background.GetComponent<UnityEngine.UI.Image> ().DOFade (0.6f, 0.5f);

		wrapper.transform.position = p3.transform.position;
		wrapper.transform.DOMove (p0.transform.position, 0.5f).SetEase (Ease.OutQuart).OnComplete (enable).SetId ("overlayRaiseAwaiting");
		// A zero-duration rotate sets the starting tilt, and the next tween eases it back to
		// upright.
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0);
		wrapper.transform.DORotate (new Vector3 (0,0,0), 0.7f).SetEase (Ease.OutBack);
		
		closeButton.transform.DOScale (2, 0);
		closeButton.transform.DOScale (1, 0.7f).SetEase (Ease.OutBack);
		// The close button is deactivated even though its scale tweens were just started, so the
		// user cannot dismiss this panel.
		closeButton.SetActive (false);


		opponentAvatar.transform.Find ("FG").transform.Find ("Flag").gameObject.SetActive (false);
		opponentAvatar.transform.Find ("FG").transform.Find ("Star").gameObject.SetActive (false);

		opponentAvatarManager = opponentAvatar.GetComponent<AvatarManager> ();
		opponentAvatarManager.build ();
		// The countdown gets the time taken by the request and the time already wasted.
		opponentAvatarManager.activate (Game.doublingRequestTime, Game.wastedDoubleTime);

		// "__name__" in the localized text is replaced with the opponent's first name.
		story.GetComponent<TMPro.TextMeshProUGUI> ().text = Localization.get ("double_awaiting_content").Replace ("__name__", Game.opponent.first_name);
	}

	private void enable ()
	{
		cover.SetActive (false);
	}

	private void disable ()
	{
		cover.SetActive (true);
	}

	public void close ()
	{

		disable ();

		// destroyMe runs only when this move finishes, so the panel stays on screen until the
		// slide-out is done.
		wrapper.transform.DOMove (p4.transform.position, 0.5f).SetEase (Ease.InCubic).OnComplete (destroyMe).SetId ("overlayRaiseAwaiting");
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0.5f).SetEase (Ease.OutQuart);
		
		closeButton.transform.DOScale (0, 0.5f).SetEase (Ease.OutQuart);
		background.GetComponent<UnityEngine.UI.Image> ().DOFade (0, 0.5f);
	}

	void destroyMe ()
	{
		MonoBehaviour.Destroy (gameObject);
	}

	void OnDestroy ()
	{

		DOTween.Kill ("overlayRaiseAwaiting", false);
	}
}
