/*
 * Plays named clips as one-shot AudioSources on child objects named "Audio" plus the clip name,
 * each destroyed by a delayed call after its clip length. Clips are loaded from soundSets in
 * Awake, where a repeated name makes Dictionary.Add throw. muteFX is static, so newly played
 * sounds take the current mute state.
 */
using UnityEngine;
using System.Collections.Generic ;

public class SoundManager : MonoBehaviour {
	public static bool muteFX = false;
	private Dictionary<string, AudioClip> sounds ;
	public List<SoundSet> soundSets ;
	private List<GameObject> fxList ;

	void Awake () {
		fxList = new List<GameObject>() ;

		sounds = new Dictionary<string, AudioClip>() ;
		foreach(SoundSet ss in soundSets){
			sounds.Add(ss.name,ss.sound) ;
		}
	}
	public void play(string name, float volume = 1f){
		// An unknown name only logs and returns.
		if(!sounds.ContainsKey(name)){
			print(name + " notfound.") ;
			return ;
		}
		GameObject go = new GameObject("Audio"+name) ;
		go.transform.SetParent(this.transform) ;
		AudioSource a = go.AddComponent<AudioSource>() ;
		a.clip = sounds[name] ;
		a.volume = volume ;
		a.Play() ;
		a.mute = muteFX ;

		fxList.Add(go) ;

		DG.Tweening.DOVirtual.DelayedCall(a.clip.length,()=>{fxDone(go);}) ;
	}
	public void play(string name){
		play(name,1f) ;
	}
	public void pause(string name){
		// A lookup by name finds one matching child, so when the same sound overlaps only one copy
		// is paused, resumed or removed.
		Transform namedau = transform.FindChild("Audio"+name) ;
		if(namedau != null){
			namedau.gameObject.GetComponent<AudioSource>().Pause();
		}
	}
	public void resume(string name){
		Transform namedau = transform.FindChild("Audio"+name) ;
		if(namedau != null){
			namedau.gameObject.GetComponent<AudioSource>().UnPause();
		}
	}
	public void remove(string name){
		if(transform.FindChild("Audio"+name) != null){
			GameObject namedau = transform.FindChild("Audio"+name).gameObject ;
			fxList.Remove(namedau) ;
			Destroy(namedau) ;
		}
	}
	public void muteAllFX(bool state){
		muteFX = state ;
		foreach(GameObject g in fxList){
			g.GetComponent<AudioSource>().mute = state ;
		}
	}
	private void fxDone(GameObject go){
		fxList.Remove(go) ;
		Destroy(go) ;
	}
}
