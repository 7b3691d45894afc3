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
		// Parsing is skipped if loadOk is already set, so data already loaded is kept.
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
		string num = txtDataFile.text;
		int ptr = 1;
		int num2 = 0;
		int num3 = 0;
		int n;
		// Each pair is a key and the delimiter that follows its value. Only the x, y, w and h
		// pairs fall within the loop count of six pairs.
		string[] str = new string[]{ "\"x\":", ",", "\"y\":", ",", "\"w\":", ",", "\"h\":", "}", "\"h\":", "}", "\"h\":", "}" };
		print( "read Start" );
		while ( ptr < num.Length )
		{
			num2 = num.IndexOf( str[0], ptr + 1 );
			int[] ret = new int[( ( ( System.Array )str ).Length / 2 )];
			if ( num2 < 0 )
			{
				break;
			}
			for ( n = 0; n < ( ( ( System.Array )str ).Length / 2 ); n++ )
			{
				// The +4 skips the four-character keys such as "x": to reach the digits.
				num2 = num.IndexOf( str[n * 2], ptr + 1 ) + 4;
				num3 = num.IndexOf( str[n * 2 + 1], num2 + 1 );
				ret[n] = UnityBuiltins.parseInt( num.Substring( num2, num3 - num2 ) );
				ptr = num3;
			}
			spriteData d = new spriteData();
			d.uvX0 = ret[0];
			d.uvY0 = ret[1];
			d.uvX1 = ret[2];
			d.uvY1 = ret[3];
			// The w and h values are used as the size and also as uvX1 and uvY1.
			d.sizeX = ret[2];
			d.sizeY = ret[3];
			atrasData.Add( d );
			atrasCount = ( int )( atrasCount + 1 );
		}
		// After the last frame, the next w and h give the full texture size.
		num2 = num.IndexOf( "\"w\":", ptr + 1 ) + 4;
		num3 = num.IndexOf( ",", num2 + 1 );
		TexsizeX = UnityBuiltins.parseInt( num.Substring( num2, num3 - num2 ) );
		ptr = num3;
		num2 = num.IndexOf( "\"h\":", ptr + 1 ) + 4;
		num3 = num.IndexOf( "}", num2 + 1 );
		TexsizeY = UnityBuiltins.parseInt( num.Substring( num2, num3 - num2 ) );
		loadOk = true;
		print( "read end>スプライト個数" + atrasCount );
	}
	
	public virtual void  Main ()
	{
	}
}
