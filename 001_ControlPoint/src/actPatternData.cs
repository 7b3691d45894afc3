/*
 * One act: id, name, end type, follow-up act and its frames.
 */
using UnityEngine;
using System;

[System.Serializable]
public class actPatternData
{
	public int no;
	public string name;
	public string type;
	public int nextAct;
	public PatternData[] pattern;
}
