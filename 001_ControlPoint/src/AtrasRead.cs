/*
 * Scans the atlas text for each sprite's "x", "y", "w" and "h" integers and stores them in
 * atrasData. It then reads the texture size from the next "w" and "h" after the last sprite and
 * sets loadOk. Start loads only while loadOk is still false, clearing the list first.
 */
using UnityEngine;
using UnityScript.Lang;
using System;
using System.Collections.Generic;

[System.Serializable]
public class AtrasRead : MonoBehaviour
{
	public TextAsset txtDataFile;
	public List<spriteData> atrasData;
	public int atrasCount;
	public bool loadOk;
	public int TexsizeX;
	public int TexsizeY;
	
	public AtrasRead ()
	{
		atrasData = new List<spriteData>();
	}
	
	public virtual void  Start ()
	{
		if ( !loadOk )
		{
			atrasCount = 0;
			atrasData = null;
			atrasData = new List<spriteData>();
			LoadTextData();
		}
		print( "read end>スプライト個数" + atrasData.Count );
	}
	
	public virtual void  LoadTextData ()
	{
		string text = txtDataFile.text;
		int ptr = 1;
		int valueStart = 0;
		int valueEnd = 0;
		int n;
		// Start and end markers come in pairs; the three "h" pairs move ptr past two more "h"
		// values per entry, read into values[4] and values[5] but not stored.
		string[] pairs = new string[]{ "\"x\":", ",", "\"y\":", ",", "\"w\":", ",", "\"h\":", "}", "\"h\":", "}", "\"h\":", "}" };
		print( "read Start" );
		while ( ptr < text.Length )
		{
			valueStart = text.IndexOf( pairs[0], ptr + 1 );
			int[] values = new int[( pairs.Length / 2 )];
			if ( valueStart < 0 )
			{
				break;
			}
			for ( n = 0; n < ( pairs.Length / 2 ); n++ )
			{
				// The + 4 skips the four-character marker, such as "x": with its quotes and colon.
				valueStart = text.IndexOf( pairs[n * 2], ptr + 1 ) + 4;
				valueEnd = text.IndexOf( pairs[n * 2 + 1], valueStart + 1 );
				values[n] = UnityBuiltins.parseInt( text.Substring( valueStart, valueEnd - valueStart ) );
				ptr = valueEnd;
			}
			spriteData d = new spriteData();
			d.uvX0 = values[0];
			d.uvY0 = values[1];
			d.uvX1 = values[2];
			// uvX1 and uvY1 hold width and height, not right and bottom edges.
			d.uvY1 = values[3];
			d.sizeX = values[2];
			d.sizeY = values[3];
			atrasData.Add( d );
			atrasCount = atrasCount + 1;
		}
		valueStart = text.IndexOf( "\"w\":", ptr + 1 ) + 4;
		valueEnd = text.IndexOf( ",", valueStart + 1 );
		TexsizeX = UnityBuiltins.parseInt( text.Substring( valueStart, valueEnd - valueStart ) );
		ptr = valueEnd;
		valueStart = text.IndexOf( "\"h\":", ptr + 1 ) + 4;
		valueEnd = text.IndexOf( "}", valueStart + 1 );
		TexsizeY = UnityBuiltins.parseInt( text.Substring( valueStart, valueEnd - valueStart ) );
		loadOk = true;
		print( "read end>スプライト個数" + atrasCount );
	}
	
	public virtual void  Main ()
	{
	}
}
