/*
 * Shows btn when enabled unless game.g.miss is true, in which case it hides it.
 */
using UnityEngine;

public class ShareButton : MonoBehaviour {
	public GameObject btn;
	
	void OnEnable()
	{
		if (game.g.miss)
		{
			btn.SetActive(false);
		}
		else
		{
			btn.SetActive(true);
		}
	}
}
