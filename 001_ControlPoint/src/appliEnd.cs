/*
 * Quits the application while the Home or Escape key is held down.
 */
using System;

using UnityEngine;

[Serializable]
public class appliEnd : MonoBehaviour
{
	public virtual void Update()
	{
		if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape))
		{
			End();
		}
	}

	public virtual void End()
	{
		Application.Quit();
	}
}
