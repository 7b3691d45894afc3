/*
 * Pins edge markers to the screen borders and reruns the layout whenever the window size differs
 * from the cached width and height. The layout widens the view and raises the camera in step with
 * the height-to-width ratio.
 */
using System;

using UnityEngine;

using UnityScript.Lang;

[Serializable]
public class sideScrollSet : MonoBehaviour
{
	public GameObject L_allow;

	public GameObject R_allow;

	public GameObject L_reset;

	public GameObject R_reset;

	public float aspect;

	public int width;

	public int height;

	public float camPos;

	public virtual void Start()
	{
		// Keeping the starting height means each resize sets y from it instead of adding to the
		// current y.
		camPos = Camera.main.transform.position.y;
		changePosition();
	}

	public virtual void Update()
	{
		if (width != Screen.width || height != Screen.height)
		{
			changePosition();
		}
	}

	public virtual void changePosition()
	{
		width = Screen.width;
		height = Screen.height;
		aspect = UnityBuiltins.parseFloat(Screen.height) / UnityBuiltins.parseFloat(Screen.width);
		// A 1920x1080 window gives aspect 0.5625, a field of view of about 22.8, and a camera
		// 0.5625 above camPos.
		Camera.main.fieldOfView = 20f + 5f * aspect;
		Vector3 camPosition = Camera.main.transform.position;
		camPosition.y = camPos + 1f * aspect;
		Camera.main.transform.position = camPosition;
		float z = Camera.main.transform.position.z;
		Vector3 rightBottom = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, z));
		Vector3 leftTop = Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f, z));
		transform.position = new Vector3((rightBottom.x + leftTop.x) / 2f, rightBottom.y, 0f);
		L_allow.transform.position = new Vector3(leftTop.x, rightBottom.y, 0f);
		R_allow.transform.position = new Vector3(rightBottom.x, rightBottom.y, 0f);
		// A viewport y of (height - 100) / height places the reset markers 100 pixels below the
		// top edge.
		Vector3 rightReset = Camera.main.ViewportToWorldPoint(new Vector3(1f, (UnityBuiltins.parseFloat(Screen.height) - 100f) / UnityBuiltins.parseFloat(Screen.height), z - R_reset.transform.position.z));
		Vector3 leftReset = Camera.main.ViewportToWorldPoint(new Vector3(0f, (UnityBuiltins.parseFloat(Screen.height) - 100f) / UnityBuiltins.parseFloat(Screen.height), z - L_reset.transform.position.z));
		L_reset.transform.position = new Vector3(leftReset.x, leftReset.y, L_reset.transform.position.z);
		R_reset.transform.position = new Vector3(rightReset.x, rightReset.y, R_reset.transform.position.z);
	}
}
