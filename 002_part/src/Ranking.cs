/*
 * Saves generic lists in PlayerPrefs as Base64 text of BinaryFormatter output under a key. Loading
 * a missing key returns an empty list. Every member is static, so instances carry no data.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Ranking : MonoBehaviour {
	public static void DeletePref(string key){
		PlayerPrefs.DeleteKey(key);
	}
	
	public static List<T> LoadListValueWithKey<T>(string key) {
		List<T> list = new List<T>();
		// Without this check, an absent key would reach Base64 decoding.
		if ( PlayerPrefs.HasKey(key) == true ) {
			string str = PlayerPrefs.GetString(key);
			list = Deserialize<List<T>>(str);
		}
		return list;
	}

	public static void SaveListValueWithKey<T>(string key, List<T> value) {
		string str = Serialize(value);
		PlayerPrefs.SetString(key, str);
		PlayerPrefs.Save();
	}
	
	static string Serialize<T>(T obj) {
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();
		bf.Serialize(ms, obj);
		return Convert.ToBase64String (ms.GetBuffer ());
	}
	
	static T Deserialize<T>(string str) {
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream(Convert.FromBase64String(str));
		return (T)bf.Deserialize(ms);
	}
}
