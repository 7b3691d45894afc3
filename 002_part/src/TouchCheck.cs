/*
 * Raycasts from the first touch when it begins and sends OnMouseDown to the hit object, or
 * OnMouseDrag if a touch has already hit something, resetting once every finger lifts.
 */
using UnityEngine;

public class TouchCheck : MonoBehaviour
{
	
	/// <summary>
	/// Set to 1 after the first hit; cleared only when touchCount drops to 0.
	/// </summary>
	int drag=0;
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		CheckTouch();
	}
	
	virtual protected void CheckTouch()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
			{
				Vector2 touchPosition = touch.position;
				RaycastHit hit = new RaycastHit();
				Ray ray;
				if (Camera.main == null)
				{
					// Camera.current is used when no camera is tagged main.
					ray=Camera.current.ScreenPointToRay(touchPosition);
				}
				else
				{
					ray=Camera.main.ScreenPointToRay (touchPosition);
				}
				if (Physics.Raycast(ray, out hit))
				{
					if (drag == 0)
					{
						hit.transform.gameObject.SendMessage("OnMouseDown");
						drag = 1;
					}
					else
					{
						hit.transform.gameObject.SendMessage("OnMouseDrag");
					}
				}
			}
			
			// Shows the drag flag in the object named GUI Text.
			GameObject.Find("GUI Text").GetComponent<GUIText>().text = ">>>" + drag;
		}
		else
		{
			drag = 0;
		}
	}
}
