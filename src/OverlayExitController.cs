/*
 * Shows an exit confirmation panel. build slides the wrapper from p3 to p0, fades in the
 * background and pops the close button, and cover blocks input until the slide-in finishes. close
 * covers again, slides the panel to p4 and destroys it when the move ends. Confirming exit first
 * starts that close and then asks the BoardController to get ready for exit.
 */
using UnityEngine;
using DG.Tweening;

public class OverlayExitController : MonoBehaviour
{
	public GameObject wrapper;
	public GameObject background;
	public GameObject cover;
	public GameObject closeButton;

	private GameObject p4;
	private BoardController bc;

	public OverlayExitController ()
	{
	}
	
	public void build (BoardController bc, GameObject p0, GameObject p3, GameObject p4)
	{

		this.bc = bc;
		this.p4 = p4;
		
		cover.SetActive (true);
		background.GetComponent<UnityEngine.UI.Image> ().DOFade (0.6f, 0.5f);
		
		wrapper.transform.position = p3.transform.position;
		wrapper.transform.DOMove (p0.transform.position, 0.5f).SetEase (Ease.OutQuart).OnComplete (enable).SetId ("overlayExit");
		
		wrapper.transform.DORotate (new Vector3 (10, 10, 10), 0);
		wrapper.transform.DORotate (new Vector3 (0,0,0), 0.7f).SetEase (Ease.OutBack);
		
		// The close button snaps to double size, then eases back to normal size.
		closeButton.transform.DOScale (2, 0);
		closeButton.transform.DOScale (1, 0.7f).SetEase (Ease.OutBack);
	}
	
	private void enable ()
	{
		cover.SetActive (false);
	}
	
	private void disable ()
	{
		cover.SetActive (true);
	}

	public void exitButtonClicked(){
		close ();
		bc.getReadyForExit ();
	}
	
	public void close ()
	{
		
		disable ();
		
		// Only this move carries the id and the OnComplete, so the panel's lifetime is bound to
		// it.
		wrapper.transform.DOMove (p4.transform.position, 0.5f).SetEase (Ease.InCubic).OnComplete (destroyMe).SetId ("overlayExit");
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
		
		DOTween.Kill ("overlayExit", false);
	}
}
