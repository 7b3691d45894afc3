using UnityEngine;

/// <summary>
/// Shows the touch pointer where a touch or the held mouse button hits.
/// </summary>
public class InputChecker : MonoBehaviour {
	public TouchPointer pointer;

	void Update(){
		Vector3 pos;
		if(Input.touchCount > 0){
			pos = Input.GetTouch(0).position;
		}else if(Input.GetMouseButton(0)){
			pos = Input.mousePosition;
		}else{
			return;
		}
		Ray ray = Camera.main.ScreenPointToRay(pos);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit)){
			pointer.Touch(ray, hit.point);
		}
	}
}
