/*
 * Keeps key-value strings in a JSON file under the persistent data path; init creates the file if
 * it is absent and loads it, the setters change only memory, and save writes it back.
 */
using UnityEngine;
using System.IO;
using System.Text;
using DG.Tweening;

public class Storage : MonoBehaviour {

	private static JSONObject pack;

	private static string path;
	private static string dir;
	
	public static void init(){
		path=Application.persistentDataPath+ "/Resources/"+ "data.json";
		dir=Application.persistentDataPath+ "/Resources/";

		// An empty file is created so the read that follows has a file to open.
		if(!File.Exists(path)){
			Directory.CreateDirectory(dir);
			FileStream fs=File.Create(path);
			fs.Close();
			fs.Dispose();
		}


		pack = new JSONObject(File.ReadAllText(path,Encoding.UTF8));
	}
	
	public static void setdata(string key,string value){
		
		pack.SetField(key,value);
	}
	
	public static string getdata(string key){

		if(pack.HasField(key)){
			return pack.GetField(key).str;
		}
		return null;
	}
	
	public static void deletedata(string key){

		if(pack.HasField(key)){
			pack.RemoveField(key);
		}
	}
	
	public static void save(){
		
		File.WriteAllText(path,pack.Print(true),Encoding.UTF8);
		
	}
}
