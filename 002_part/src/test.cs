using UnityEngine;

public class test : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// Snd.Start must have run first, and GAME and QUAKE must be callNames in the banks.
		Snd.PlayBGM(Snd.bgm["GAME"]);
		Snd.PlaySE(Snd.se["QUAKE"]);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
