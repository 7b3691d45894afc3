/*
 * Shakes the object about its Start position along x or y for stime seconds, flipping the offset's
 * sign every blink seconds and shrinking it by 0.7 each frame in the second half; QuakeOn restarts
 * it, and expiry restores position and width.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Quake : MonoBehaviour
{
	public float stime;
	float sstime;
	float f = 0;	float ssWidth;
	Vector3 pos;
	public bool Xaxis;

	float blink = 0.05f;
	float sWidth = 0.1f;


	// Use this for initialization
	void Start ()
	{
		pos = transform.position;
		sstime = stime;
		ssWidth = sWidth;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(stime > 0)
		{
			stime -= Time.deltaTime;
			f += Time.deltaTime;
			if(stime / sstime < 0.5f)
			{
				sWidth *= 0.7f;
			}
			if(f>blink )
			{
				sWidth *= -1;
				f= 0;
			}
			if( stime <= 0)
			{
			    transform.position = pos;
			    sWidth = ssWidth;
			    stime = 0;
			}
			else
			{
				Vector3 p = pos;
				if(Xaxis)
				    p.x = pos.x + sWidth;
				else
				    p.y = pos.y + sWidth;
				transform.position = p;
			}
		}
	}

	void QuakeOn(float time)
	{
		stime = time;
		sstime = time;
	}

}
