/*
 * Shows a panel offering a double or an "all" raise. build fills in the formatted amounts for each
 * option and runs the usual animation: slide in from p3 to p0, background fade-in, and a cover
 * that blocks input until the slide-in ends. Either button sends a doubleRequest game message to
 * the server with the chosen type. It then pauses the player's area, closes this panel and opens
 * the awaiting overlay. close slides the panel to p4 and destroys it once that move completes.
 */
using UnityEngine;
using DG.Tweening;

public class OverlayRaiseController : MonoBehaviour
{
	public GameObject wrapper;
	public GameObject background;
	public GameObject cover;
	public GameObject closeButton;
	public GameObject doubleCoinText;
	public GameObject allCoinText;
	
	
	private GameObject p4;
	private BoardController bc;
	
	public OverlayRaiseController ()
	{
	}
	
	public void build (BoardController bc, GameObject p0, GameObject p3, GameObject p4)
	{
		
		this.bc = bc;
		this.p4 = p4;
		
		cover.SetActive (true);
		background.GetComponent<UnityEngine.UI.Image> ().DOFade (0.6f, 0.5f);
		
		wrapper.transform.position = p3.transform.position;
		wrapper.transform.DOMove (p0.transform.position, 0.5f).SetEase (Ease.OutQuart).OnComplete (enable).SetId ("overlayRaise");
		
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0);
		wrapper.transform.DORotate (new Vector3 (0,0,0), 0.7f).SetEase (Ease.OutBack);
		
		closeButton.transform.DOScale (2, 0);
		closeButton.transform.DOScale (1, 0.7f).SetEase (Ease.OutBack);

		// Both amounts are read once at build time, so later changes to Game.doubleAmount or
		// Game.allAmount are not shown.
		doubleCoinText.GetComponent<TMPro.TextMeshProUGUI> ().text = GameUtils.formatLevelCoin (Game.doubleAmount);
		allCoinText.GetComponent<TMPro.TextMeshProUGUI> ().text = GameUtils.formatLevelCoin (Game.allAmount);
	}
	
	private void enable ()
	{
		cover.SetActive (false);
	}
	
	private void disable ()
	{
		cover.SetActive (true);
	}

	public void buttonAll(){
		doubleClicked ("all");
	}

	public void buttonDouble(){
		doubleClicked ("double");
	}
	
	/// <summary>
	/// type is "double" or "all", as passed by the two button handlers, and travels as the dtype
	/// field.
	/// </summary>
	private void doubleClicked (string type)
	{
		JSONObject doubleRequest = new JSONObject(JSONObject.Type.OBJECT);
		doubleRequest.AddField("type", "game");
		doubleRequest.AddField("msg", "doubleRequest");
		doubleRequest.AddField ("dtype", type);
		NetworkManager.say(doubleRequest);	
		
		// The request is sent before the player's area is paused and the awaiting overlay opens,
		// so the wait panel appears while this one is still sliding out.
		bc.userAreaPause ();
		close ();
		bc.openAwaiting ();
	}

	public void close ()
	{
		// Turning cover back on blocks further clicks, so a second request cannot be sent during
		// the slide-out.
		disable ();
		
		wrapper.transform.DOMove (p4.transform.position, 0.5f).SetEase (Ease.InCubic).OnComplete (destroyMe).SetId ("overlayRaise");
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0.5f).SetEase (Ease.OutQuart);
		
		closeButton.transform.DOScale (0, 0.5f).SetEase (Ease.OutQuart);
		background.GetComponent<UnityEngine.UI.Image> ().DOFade (0, 0.5f);
	}
	
	void destroyMe ()
	{
		MonoBehaviour.Destroy (gameObject);
	}
	
	void onDestroy ()
	{
		
		DOTween.Kill ("overlayRaise", false);
	}
}
