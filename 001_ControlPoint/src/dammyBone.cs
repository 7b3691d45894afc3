/*
 * Serializable holder pairing a percent and target object with a weight map.
 */
using UnityEngine;
using System;

[System.Serializable]
public class dammyBone
{
	public float percent;
	public GameObject targetObject;
	public Texture2D weightMap;
}
