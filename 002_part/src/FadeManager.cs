/*
 * Fades the cover out: FadeOut shows it at full alpha and starts the timer, then each frame Update
 * sets alpha to the time left over the whole time and deactivates the cover at zero.
 */
using UnityEngine;

/// <summary>
/// Fades the cover that hides a screen change.
/// </summary>
public class FadeManager : MonoBehaviour {
	public static FadeManager Instance;
	public GameObject cover;
	float fadeTime;
	float time;

	void Awake(){
		Instance = this;
	}

	public void FadeOut(float seconds){
		fadeTime = seconds;
		time = seconds;
		cover.SetActive(true);
		SetAlpha(1);
	}

	void Update(){
		if(time <= 0){
			return;
		}
		time -= Time.deltaTime;
		SetAlpha(Mathf.Clamp01(time / fadeTime));
		if(time <= 0){
			cover.SetActive(false);
		}
	}

	void SetAlpha(float a){
		Color col = cover.GetComponent<Renderer>().material.color;
		col.a = a;
		cover.GetComponent<Renderer>().material.color = col;
	}
}
