/*
 * Shows an update overlay that disconnects from the network as soon as it wakes. build then slides
 * the panel from p3 to p0 while a cover blocks input, and the button opens the Android store link
 * read from the settings pack.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class OverlayUpdateController : MonoBehaviour {
 public GameObject wrapper;
 public GameObject background;
 public GameObject cover;
 public GameObject updateButton;
 public TextMeshProUGUI title;
 public TextMeshProUGUI content;
 private string id;

 void Awake(){
  // Random tag for this instance's tweens, so OnDestroy kills only its own.
  id = "ou" + GameUtils.getRandomString(9, 10);
  NetworkManager.Disconnect();
 }

 public void build(GameObject p0, GameObject p3){
  cover.SetActive(true);
  background.GetComponent<Image>().DOFade(0.6f, 0.8f).SetId(id);
  wrapper.transform.position = p3.transform.position;
  // The cover is removed only when this move finishes, through enable.
  wrapper.transform.DOMove(p0.transform.position, 0.5f).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
  // Zero-duration tweens set the starting rotation and scale that the next tweens animate back
  // from.
  wrapper.transform.DORotate(new Vector3(10f, 10f, 10f), 0f);
  wrapper.transform.DORotate(new Vector3(0f, 0f, 0f), 0.7f).SetEase(Ease.OutBack).SetId(id);
  updateButton.transform.DOScale(2f, 0f);
  updateButton.transform.DOScale(1f, 0.7f).SetEase(Ease.OutBack).SetId(id);
 
 }

 private void enable(){
  cover.SetActive(false);
 }

 private void disable(){
  cover.SetActive(true);
 }
 
 public void updateButtonClicked(){
  Application.OpenURL(GameSettings.pack["storeLinks"]["android"].str);
 } 

 void OnDestroy(){
  DG.Tweening.DOTween.Kill(id, false); 
 }
}
