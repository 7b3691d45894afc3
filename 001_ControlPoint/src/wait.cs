/*
 * A count plus two lists, bone numbers and m values, created empty.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class wait
{
	public int count;
	public List<int> bone;
	public List<float> m;
	
	public wait ()
	{
		bone = new List<int>();
		m = new List<float>();
	}
}
