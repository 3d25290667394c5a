/*
 * build fills a shared list of six product identifiers, and getPlatform always returns google.
 */
using UnityEngine;
using System.Collections.Generic;

public class Products {

	public static List<string>list;

	/// <summary>
	/// Each call creates a new list, so calling build again does not duplicate entries.
	/// </summary>
	public static void build(){
		
		list= new List<string>();
		list.Add("c101");
		list.Add("c102");
		list.Add("c103");
		list.Add("c104");
		list.Add("c105");
		list.Add("c106");
	}

	public static string getPlatform(){

		string platform="unknown";
		platform="google";


		return platform;
	}
}
