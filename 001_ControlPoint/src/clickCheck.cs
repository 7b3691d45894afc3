using System;

using UnityEngine;

[Serializable]
public class clickCheck : MonoBehaviour
{
	public int smooth;

	private Vector3 targetPosition;

	public virtual void Start()
	{
		// Until the first click the object stays where it is.
		targetPosition = ((Component)this).transform.position;
	}

	public virtual void Update()
	{
		if (Input.GetKey(KeyCode.Mouse0))
		{
			// Clicks are projected onto a horizontal plane at the object's height, so it turns and
			// glides without changing height.
			Plane plane = new Plane(Vector3.up, ((Component)this).transform.position);
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			float distance = 0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				targetPosition = ray.GetPoint(distance);
				// Movement continues every frame toward the last clicked point; with deltaTime
				// 0.02 and smooth 5 it covers 10% of the remaining gap per frame.
				Quaternion rotation = Quaternion.LookRotation(point - ((Component)this).transform.position);
				((Component)this).transform.rotation = rotation;
			}
		}
		((Component)this).transform.position = Vector3.Lerp(((Component)this).transform.position, targetPosition, Time.deltaTime * (float)smooth);
	}
}
