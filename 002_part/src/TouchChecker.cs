/*
 * Each frame, a moving first touch or a held left mouse button casts a ray up to 100 units; a hit
 * tagged GUI gets the make message, and any other hit object is moved onto the ray.
 */
using UnityEngine;

public class TouchChecker : MonoBehaviour {

	Ray ray;
	RaycastHit hit = new RaycastHit();
	 virtual protected void CheckTouch()
	{
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					RayHitSelect();
				}
			}
		}
	}
	 void MouseDrag()
	{
		if (Input.GetMouseButton(0))
		{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RayHitSelect();
		}
	}
	 void RayHitSelect()
	{
		if (Physics.Raycast(ray, out hit, 100))
		{
			if (hit.collider.tag == "GUI")
			{
				hit.collider.SendMessage("make");
			}
			else
			{
				// Placing it 10 units along the ray keeps dragged objects at a fixed distance from
				// the camera.
				hit.collider.gameObject.transform.position = ray.GetPoint(10);
			}
		}
	}
	void Update()
	{
		CheckTouch();
		MouseDrag();
	}
}
