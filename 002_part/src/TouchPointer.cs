/*
 * Shows a tap marker that shrinks from full size to nothing. Touch must be called every frame
 * while the tap is held, and only a tap absent on the previous frame restarts the shrink.
 */
using UnityEngine;

public class TouchPointer : MonoBehaviour {
	//タップした時に表示するエフェクト
	float touchTime;
	bool touch;
	bool touchKeep;
	Vector3 defaultScale;
	Ray screenPosRay;
	public InputChecker ic;
	// Use this for initialization
	void Start () {
		defaultScale = transform.localScale;
	}

	public void Touch(Ray r,Vector3 pos){
		if(!touchKeep){
			touchTime = 1;
		}
		transform.position = pos;
		touch = true;
		screenPosRay = r;
	}
	
	// Update is called once per frame
	void Update () {
		if(!touch){
			touchTime = 0;
			transform.localScale = Vector3.zero;
		}
		if(touchTime > 0){
			// Doubling the rate makes a value of 1 reach 0 in half a second.
			touchTime -= Time.deltaTime * 2;
			if(touchTime < 0){
				touchTime = 0;
			}
			transform.localScale = defaultScale * touchTime;
		}
		if(touch){
			touchKeep = true;
		}else{
			touchKeep = false;
		}
		touch = false;
	}
}
