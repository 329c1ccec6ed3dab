/*
 * Extension methods that pass Hashtables and string dictionaries to MiniJSON for encoding, and
 * decode JSON strings into an ArrayList or Hashtable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class MiniJsonExtensions {

	public static string toJson( this Hashtable obj ) {
		return MiniJSON.jsonEncode( obj );
	}
	
	
	public static string toJson( this Dictionary<string,string> obj ) {
		return MiniJSON.jsonEncode( obj );
	}


	/// <summary>
	/// The as cast returns null whenever the decoded value is not an ArrayList, for example when
	/// the JSON is an object.
	/// </summary>
	public static ArrayList arrayListFromJson( this string json ) {
		return MiniJSON.jsonDecode( json ) as ArrayList;
	}
	

	public static Hashtable hashtableFromJson( this string json ) {
		return MiniJSON.jsonDecode( json ) as Hashtable;
	}

}
