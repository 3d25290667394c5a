/*
 * Publishes the scene's SoundManager statically while this hook lives, and clears it on destroy.
 */
using UnityEngine;

public class SoundManagerHook : MonoBehaviour {

 public static SoundManager sm;

 void Awake(){
  sm =  GameObject.Find("SoundManager").GetComponent<SoundManager>();
 }

 void OnDestroy(){
  sm = null;
 }
}
