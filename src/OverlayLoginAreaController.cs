/*
 * Creates login-screen overlays by loading prefabs from Resources, parenting them under area and
 * passing them the anchor objects p0, p3 and p4. build must run before openErrNoAnswer, because
 * the stored LoginController is handed on to the message overlay; openUpdate does not use it.
 */
using UnityEngine;

public class OverlayLoginAreaController : MonoBehaviour {

	public GameObject area;

	public GameObject p0;
	public GameObject p3;
	public GameObject p4;

	LoginController lc;
	
	public void build(LoginController lc) {
		this.lc = lc;

	}


	public void openErrNoAnswer(string title, string content) {
		SoundManagerHook.sm.play("overlay_pops", 1f);
		GameObject item = Instantiate(Resources.Load("Prefabs/OverlayMessageForLoginPrefab", typeof(GameObject)),Vector3.zero,Quaternion.identity) as GameObject;
		// Passing false keeps the prefab's local layout instead of its world position.
		item.transform.SetParent(area.transform, false);
		item.GetComponent<OverlayMessageForLoginController> ().build (lc, p0, p3, p4, "err_noanswer", title, content);
	}

	public void openUpdate() {
		SoundManagerHook.sm.play("overlay_pops", 1f);
		GameObject item = Instantiate(Resources.Load("Prefabs/OverlayUpdatePrefab", typeof(GameObject)),Vector3.zero,Quaternion.identity) as GameObject;
		item.transform.SetParent(area.transform, false);
		item.GetComponent<OverlayUpdateController> ().build(p0, p3);
	}

	
	void OnDestroy() {
		DG.Tweening.DOTween.Kill("orc", false);
	}

}
