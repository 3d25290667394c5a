/*
 * init parses the Settings text resource into the shared static pack.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {

	public static JSONObject pack;

	public static void init(){
		
		TextAsset data= Resources.Load ("Settings") as TextAsset;
		pack=new JSONObject(data.text);
	}
}
