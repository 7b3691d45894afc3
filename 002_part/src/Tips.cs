/*
 * Shows btn0 and records the first visit via FirstOn. On later visits, it shows btn1.
 */
using UnityEngine;

public class Tips : MonoBehaviour {
	public GameObject btn0;
	public GameObject btn1;
	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable () {
		if(game.g.first == 0){
			btn0.SetActive(true);
			btn1.SetActive(false);
			game.g.FirstOn();
		}else{
			btn1.SetActive(true);
			btn0.SetActive(false);
		}
	}
}
