/*
 * Atlas rectangle in pixels; AtrasRead fills uvX1 and uvY1 with width and height.
 */
using UnityEngine;
using System;

[System.Serializable]
public class spriteData
{
	public int uvX0;
	public int uvY0;
	public int uvX1;
	public int uvY1;
	public int sizeX;
	public int sizeY;
	public int offsetX;
	public int offsetY;
}
