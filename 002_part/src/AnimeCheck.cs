/*
 * Walks the object right at a fixed random speed until its local x reaches 0, then lets
 * TouchPosition open a one-second window that Update counts down before clearing the walk flag.
 */
using UnityEngine;

public class AnimeCheck : MonoBehaviour {

	public Animator animator;
	float btime = 0;
	int rnd;

	float spd;
	// Use this for initialization
	void Start ()
	{
		transform.localPosition -= new Vector3(3,0,0);
		// The integer overload excludes the maximum, so spd is 4 or 5.
		spd = Random.Range(4,6);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(transform.localPosition.x < 0)
		{
			animator.SetBool("walk", true);
			transform.localPosition += new Vector3(spd,0,0 ) * Time.deltaTime;
		}
		else if( btime > 0)
		{
			btime -= Time.deltaTime;
			if(rnd > 0)
			{
				animator.SetBool("walk", true);
			}
		}
		else
		{
			btime = 0;
			animator.SetBool("walk", false);
		}
	}

	void TouchPosition()
	{
		if(animator && btime == 0)
		{
			rnd = Random.Range(0,2);
			if(rnd == 0)
			{
				animator.SetBool("attack", true);
			}
			btime = 1;
		}
	}

	void dClick()
	{
		
	}
}
