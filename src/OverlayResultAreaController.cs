/*
 * Spawns result and message overlays from prefabs inside the area object. It plays a sound first,
 * then hands each overlay the stored controller and the p0, p3 and p4 anchors.
 */
using UnityEngine;

public class OverlayResultAreaController : MonoBehaviour {

 public GameObject area;
 public GameObject p0;
 public GameObject p3;
 public GameObject p4;

 private ResultController rc;

 /// <summary>
 /// Must run before openResult, or the overlay is passed a null rc.
 /// </summary>
 public void build(ResultController rc){
  this.rc = rc;
 }

 public void openResult(int coinamount, int expamount, bool iswin){
  if(iswin){
   SoundManagerHook.sm.play("victory", 1f);
  }else{
   SoundManagerHook.sm.play("defeat", 1f);
  } 
  GameObject p = Instantiate(Resources.Load("Prefabs/OverlayResultPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
  // Passing false keeps the prefab's local layout rather than its world position.
  p.transform.SetParent(area.transform, false);
  p.GetComponent<OverlayResultController>().build(rc, p0, p3, p4, coinamount, expamount, iswin);
 }

 public void openMessage(string title, string content){
  SoundManagerHook.sm.play("overlay_pops", 1f);
  GameObject p = Instantiate(Resources.Load("Prefabs/OverlayMessageForResultPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
  p.transform.SetParent(area.transform, false);
  p.GetComponent<OverlayMessageForResultController>().build(p0, p3, p4, title, content);
 }

 void OnDestroy(){
  // Kills tweens tagged "orc" without completing them.
  DG.Tweening.DOTween.Kill("orc", false);
 }
}
