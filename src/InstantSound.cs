/*
 * Plays soundkey through SoundManagerHook.sm whenever a pointer presses on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InstantSound : MonoBehaviour,IPointerDownHandler
{
	public string soundkey;
	
	public void OnPointerDown(PointerEventData data)
	{
		SoundManagerHook.sm.play(soundkey, 1f);
	}
}
