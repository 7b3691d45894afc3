/*
 * Parses the text asset into the act array and sets loadOk when done, which ActPattern2D polls. A
 * first pass counts "[" to size the array. A second pass reads each act's header between "[" and
 * "]" as no, name, type and nextAct. It then reads the act's frames from "]" up to the next
 * "-----" as a flat comma list of five values per frame: no, time, hold, ofsX, ofsY.
 */
using UnityEngine;
using UnityScript.Lang;
using System;

[System.Serializable]
[ExecuteInEditMode()]
public class ActPatternRead : MonoBehaviour
{
	string _data;
	int actCount;
	public bool loadOk;
	public TextAsset txtDataFile;
	public actPatternData[] act;
	
	public virtual void  Start ()
	{
		PatternReading();
	}
	
	public virtual void  Update ()
	{
	}
	
	public virtual void  PatternReading ()
	{
		string text = txtDataFile.text;
		string data = string.Empty;
		int start = 0;
		int end = 0;
		int ii = - 1;
		do
		{
			// The search starts at ii + 1 from - 1, so a "[" at index 0 is counted too. The second
			// pass starts from the same - 1, so the two passes stay consistent.
			ii = text.IndexOf( "[", ii + 1 );
			if ( ii != - 1 )
				actCount++;
		}
		while ( ii != - 1 );
		print( "Action 数>" + actCount );
		act = new actPatternData[actCount];
		start = - 1;
		end = 0;
		for ( int i = 0; i < actCount; i++ )
		{
			actPatternData tAct = new actPatternData();
			// The + 1 skips the "[" itself, so the header starts at its first value.
			start = text.IndexOf( "[", start + 1 ) + 1;
			end = text.IndexOf( "]", start + 1 );
			data = text.Substring( start, end - start );
			string[] bdata = data.Split( ',' );
			print( i + "__" + bdata[0] );
			tAct.no = ( int )UnityBuiltins.parseFloat( bdata[0] );
			tAct.name = bdata[1];
			tAct.type = bdata[2];
			tAct.nextAct = ( int )UnityBuiltins.parseFloat( bdata[3] );
			start = end + 1;
			end = text.IndexOf( "-----", start + 1 );
			data = text.Substring( start, end - start );
			string[] pdata = data.Split( ',' );
			// The piece after the last comma is dropped: "1,0.1,0,0,0,2,0.1,0,0,0," splits into 11
			// pieces, giving 2 frames.
			int frameCount = ( pdata.Length - 1 ) / 5;
			print( i + "/" + frameCount );
			tAct.pattern = new PatternData[frameCount];
			for ( int f = 0; f < frameCount; f++ )
			{
				PatternData frame = new PatternData();
				frame.no = UnityBuiltins.parseFloat( pdata[f * 5] );
				frame.time = UnityBuiltins.parseFloat( pdata[f * 5 + 1] );
				frame.hold = UnityBuiltins.parseFloat( pdata[f * 5 + 2] );
				frame.ofsX = UnityBuiltins.parseFloat( pdata[f * 5 + 3] );
				frame.ofsY = UnityBuiltins.parseFloat( pdata[f * 5 + 4] );
				tAct.pattern[f] = frame;
			}
			act[i] = tAct;
			tAct = null;
		}
		loadOk = true;
		print( "tra load ok" );
	}
	
	public virtual void  Main ()
	{
	}
}
