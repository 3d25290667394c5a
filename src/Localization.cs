/*
 * Holds the active language's strings and an English fallback, both parsed from Languages
 * resources; init must run before set, and set must run before get.
 */
using UnityEngine;
using System.Collections.Generic;


public class Localization : MonoBehaviour {

	public static JSONObject pack=null;
	public static JSONObject defaultpack=null;

	private static Dictionary<string,string> languages;
	private static TextAsset languageTextAsset;

	private static string selectedLangType;
	public static void init(){
		
		languages=new Dictionary<string, string>();

		languages.Add("English","en");
		languages.Add("Turkish","tr");
		languages.Add("German","de");
		languages.Add("French","fr");
		languages.Add("Italian","it");
		languages.Add("Spanish","es");

		defaultpack=new JSONObject((Resources.Load("Languages/"+languages["English"]) as TextAsset).text);
	}


	public static void set(string langType){
		
		// This returns early only when the same language is already loaded; otherwise the old pack
		// is cleared and replaced.
		if(selectedLangType==langType && pack!=null)return;
		if(pack!=null){
			pack.Clear();
			pack=null;
		}
		selectedLangType=langType;

		if(!languages.ContainsKey(langType)){
			print("cant find the language file for "+langType);
			// Unknown names load English instead, but selectedLangType still keeps the requested
			// name.
			langType="English";

		}
		languageTextAsset=Resources.Load("Languages/"+languages[langType]) as TextAsset;
		pack=new JSONObject(languageTextAsset.text);
	}
	
	public static string get(string key){

		string val=string.Empty;

		// A key missing from the active pack is looked up in the English pack, and an empty string
		// is returned if both lack it.
		if(pack.HasField(key)){
			val=pack.GetField(key).str;
		}else if(defaultpack.HasField(key)){
			val=defaultpack.GetField(key).str;
		}


		return val;
	}
}
