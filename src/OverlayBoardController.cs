/*
 * Spawns modal overlays for the board. Each open method plays a sound, instantiates a prefab from
 * Resources under area, and hands it the board controller from build plus p0, p3 and p4, so build
 * must run first. The awaiting overlay is given a name so closeAwaiting can find it again.
 */
using UnityEngine;

public class OverlayBoardController : MonoBehaviour {

	public GameObject area;
	public GameObject p0;
	public GameObject p3;
	public GameObject p4;

	private BoardController bc;

	public OverlayBoardController()
	{

	}

	public void build(BoardController bc)
	{
		this.bc = bc;
	}

	public void openExit()
	{
		SoundManagerHook.sm.play("overlay_pops", 1f);
		GameObject tmp = Instantiate(Resources.Load("Prefabs/OverlayExitPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		// Passing false keeps the prefab's local layout relative to area rather than its world
		// position.
		tmp.transform.SetParent(this.area.transform, false);

		tmp.GetComponent<OverlayExitController>().build(this.bc, this.p0, this.p3, this.p4);
	}
	

	public void openRaise()
	{
		SoundManagerHook.sm.play("raisebet", 1f);
		GameObject tmp = Instantiate(Resources.Load("Prefabs/OverlayRaisePrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		tmp.transform.SetParent(this.area.transform, false);
		tmp.GetComponent<OverlayRaiseController>().build(this.bc, this.p0, this.p3, this.p4);
	}

	public void openAwaiting()
	{
		SoundManagerHook.sm.play("awaiting", 1f);
		GameObject tmp = Instantiate(Resources.Load("Prefabs/OverlayAwaitingPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		tmp.transform.SetParent(this.area.transform, false);
		// closeAwaiting looks up this name; if several awaiting overlays are open, Find returns
		// only one of them.
		tmp.name = "Awaiting";
		tmp.GetComponent<OverlayAwaitingController>().build(this.bc, this.p0, this.p3, this.p4);
	}

	public void closeAwaiting()
	{
		// Does nothing when no awaiting overlay is open.
		Transform awaiting = this.area.transform.Find("Awaiting");
		if (awaiting != null)
		{
			awaiting.gameObject.GetComponent<OverlayAwaitingController>().close();
		}

	}

	public void openRaiseResponse()
	{
		SoundManagerHook.sm.play("raisebet", 1f);
		GameObject tmp = Instantiate(Resources.Load("Prefabs/OverlayRaiseResponsePrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		tmp.transform.SetParent(this.area.transform, false);
		tmp.GetComponent<OverlayRaiseResponseController>().build(this.bc, this.p0, this.p3, this.p4);
	}

	void OnDestroy()
	{
		// Kills any tweens tagged "obc" so none outlive this object.
		DG.Tweening.DOTween.Kill("obc");
	}
}
