/*
 * Spawns the router message overlay under area, passing the stored router controller, the anchors,
 * the fixed kind "err_already", the title and the content.
 */
using UnityEngine;

public class OverlayRouterAreaController : MonoBehaviour {

  public GameObject area;
  public GameObject p0;
  public GameObject p3;
  public GameObject p4;

  private RouterController rc;

  public void build(RouterController rc){
  this.rc = rc;
 }

  public void openErrAlreadyMessage(string title, string content){
  SoundManagerHook.sm.play("overlay_pops", 1f);
  GameObject p = Instantiate(Resources.Load("Prefabs/OverlayMessageForRouterPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
  p.transform.SetParent(area.transform, false);
  p.GetComponent<OverlayMessageForRouterController>().build(rc, p0, p3, p4, "err_already", title, content);
 }

 void OnDestroy(){
  // Stops tweens tagged "orc", leaving them unfinished, when this object is destroyed.
  DG.Tweening.DOTween.Kill("orc", false);
 }
}
