/*
 * Adds an AudioSource in Awake and plays clip 0 at once, then plays clip 1 on every collision.
 */
using System;

using UnityEngine;

[Serializable]
public class sePlay : MonoBehaviour
{
	public AudioClip[] se_Clip;

	public sePlay()
	{
		// play indexes this array directly, so slots 0 and 1 need clips.
		se_Clip = new AudioClip[16];
	}

	public virtual void Awake()
	{
		gameObject.AddComponent<AudioSource>();
		play(0);
	}

	public virtual void Start()
	{
	}

	public virtual void OnCollisionEnter(Collision collisionInfo)
	{
		play(1);
	}

	public virtual void play(int no)
	{
		GetComponent<AudioSource>().clip = se_Clip[no];
		GetComponent<AudioSource>().Play();
	}
}
