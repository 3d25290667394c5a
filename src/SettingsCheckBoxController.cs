/*
 * Draws a two-state toggle switch. render snaps the colors, cap position and label alpha to the
 * current state. clicked flips the state, animates those same properties over half a second, and
 * reports the id and new state to the settings controller.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class SettingsCheckBoxController : MonoBehaviour {

 public TextMeshProUGUI label;
 public Image buttonBackground;
 public Image buttonCap;
 public Color colorBackgroundActive;
 public Color colorCapActive;
 public Color colorBackgroundPassive;
 public Color colorCapPassive;
 public GameObject p0;
 public GameObject p1;

 public bool state;
 public string id;
 private SettingsController sc;

 void Awake(){
  // Shows the state set in the inspector before any setState call.
  render();
 }

 private void render(){
  //Button state
  if(state==true){
   buttonBackground.color = colorBackgroundActive;
   buttonCap.color = colorCapActive;
   // p1 marks the cap's on position and p0 its off position.
   buttonCap.transform.localPosition = p1.transform.localPosition;
   label.alpha = 1.0f;
  }else{
   buttonBackground.color = colorBackgroundPassive;
   buttonCap.color = colorCapPassive;
   buttonCap.transform.localPosition = p0.transform.localPosition;
   label.alpha = 0.5f;
  } 
 }

 public void build(SettingsController sc){
  this.sc = sc;
 }

 public void setState(bool _state){
  state = _state;
  render();
 }

 public void clicked () {
  if(state==true){
   state = false;
   buttonBackground.DOColor(colorBackgroundPassive, 0.5f).SetId(id);
   buttonCap.DOColor(colorCapPassive, 0.5f).SetId(id);
   buttonCap.transform.DOLocalMove(p0.transform.localPosition, 0.5f).SetId(id).SetEase(Ease.OutBack);
   label.DOFade(0.5f, 0.5f);
  }else{
   state = true;
   buttonBackground.DOColor(colorBackgroundActive, 0.5f).SetId(id);
   buttonCap.DOColor(colorCapActive, 0.5f).SetId(id);
   buttonCap.transform.DOLocalMove(p1.transform.localPosition, 0.5f).SetId(id).SetEase(Ease.OutBack);
   label.DOFade(1.0f, 0.5f);
  }
  // State is already flipped here, so the controller receives the new value. build must have run
  // first, or sc is null.
  sc.checkBoxClicked(id, state);
 }
}
