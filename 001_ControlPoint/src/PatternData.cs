/*
 * One animation frame: atlas number, duration, blend flag (0 blends) and offsets.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PatternData
{
	public float no;
	public float time;
	public float hold;
	public float ofsX;
	public float ofsY;
}
