using UnityEngine;

public class destroyObj : MonoBehaviour
{
    public float killTime = 2f;
	// Use this for initialization
	void Start ()
	{
		// Scheduled once at Start; later changes to killTime have no effect.
		Destroy(gameObject, killTime );
	}
	
}
