/*
 * A named audio clip, serializable so Unity can store it inside other objects.
 */
using UnityEngine;

[System.Serializable]
public class SoundSet {
	public string name;
	public AudioClip sound;
}
