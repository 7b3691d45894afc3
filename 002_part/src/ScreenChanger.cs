using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows one screen of the list at a time, with at most one screen over it.
/// </summary>
public class ScreenChanger : MonoBehaviour {
	public GameObject[] screens;
	public static Dictionary<string,int> index = new Dictionary<string,int>();
	static ScreenChanger sc;
	static int overNo = -1;

	void Awake(){
		sc = this;
		index.Clear();
		for(int i = 0; i < screens.Length; i++){
			index[screens[i].name] = i;
		}
	}

	public static void Change(int no){
		overNo = -1;
		for(int i = 0; i < sc.screens.Length; i++){
			if(i != no){
				sc.screens[i].SetActive(false);
			}
		}
		sc.screens[no].SetActive(true);
	}

	public static void OverRide(int no){
		overNo = no;
		sc.screens[no].SetActive(true);
	}

	public static void OverRideOFF(){
		if(overNo > -1){
			sc.screens[overNo].SetActive(false);
		}
		overNo = -1;
	}
}
