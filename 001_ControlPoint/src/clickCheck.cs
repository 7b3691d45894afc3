/*
 * While the left button is held, sets the target to where the mouse ray meets a horizontal plane
 * through the object and turns the object to face that point.
 */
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
		targetPosition = transform.position;
	}

	public virtual void Update()
	{
		if (Input.GetKey(KeyCode.Mouse0))
		{
			Plane plane = new Plane(Vector3.up, transform.position);
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			float distance = 0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				targetPosition = ray.GetPoint(distance);
				Quaternion rotation = Quaternion.LookRotation(point - transform.position);
				transform.rotation = rotation;
			}
		}
		// Each frame the object covers the fraction deltaTime times smooth of the remaining gap; a
		// smooth of 0 keeps it still.
		transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * smooth);
	}
}
