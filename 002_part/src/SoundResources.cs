/*
 * Holds a named list of sound clips with call names, plus a volume that defaults to 0.7.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundResources : MonoBehaviour {
	public string name;
	public float vol=0.7f;
	public List<SoundBlock> SE = new List<SoundBlock>();
	
	// Use this for initialization
	void Start () {
	
	}
	
}
