using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pool: inactive copies are handed out and taken back instead of created and destroyed.
/// </summary>
public class ObjectTask {
	public GameObject prefab;
	List<GameObject> pool = new List<GameObject>();

	public void Set(GameObject obj, int count){
		prefab = obj;
		for(int i = 0; i < count; i++){
			GameObject o = Object.Instantiate(obj) as GameObject;
			o.SetActive(false);
			pool.Add(o);
		}
	}

	public GameObject Instantiate(GameObject obj, Vector3 position, Quaternion rotation){
		GameObject o = pool.Find(p => p != null && !p.activeSelf);
		if(o == null){
			o = Object.Instantiate(obj) as GameObject;
			pool.Add(o);
		}
		o.transform.position = position;
		o.transform.rotation = rotation;
		o.SetActive(true);
		return o;
	}

	public void Destroy(GameObject obj){
		obj.SetActive(false);
	}
}
