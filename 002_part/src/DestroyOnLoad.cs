/*
 * Keeps the first instance alive across scene loads and destroys every later copy.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour {
	private static bool created = false;
	
	void Awake () {
		if(!created) {
			DontDestroyOnLoad(this.gameObject);
			created = true;
		} else {
			Destroy(this.gameObject);
		}
	}
	
}
