using Boo.Lang.Runtime;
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
	
	/// <summary>
	/// The format is expected as "[no,name,type,nextAct]" followed by comma-separated groups of
	/// five numbers, ending with "-----".
	/// </summary>
	public virtual void  PatternReading ()
	{
		string num = txtDataFile.text;
		string data = string.Empty;
		int start = 0;
		int end = 0;
		int ii = - 1;
		do
		{
			// The search starts at ii + 1 from - 1, so a "[" at index 0 is counted too. The second
			// pass starts from the same - 1, so the two passes stay consistent.
			ii = num.IndexOf( "[", ii + 1 );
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
			start = num.IndexOf( "[", start + 1 ) + 1;
			end = num.IndexOf( "]", start + 1 );
			data = num.Substring( start, end - start );
			string[] bdata = data.Split( new char[]{ ","[0] } );
			print( RuntimeServices.op_Addition( RuntimeServices.op_Addition( i, "__" ), bdata[0] ) );
			tAct.no = ( int )UnityBuiltins.parseFloat( bdata[0] );
			tAct.name = bdata[1];
			tAct.type = bdata[2];
			tAct.nextAct = ( int )UnityBuiltins.parseFloat( bdata[3] );
			start = end + 1;
			end = num.IndexOf( "-----", start + 1 );
			data = num.Substring( start, end - start );
			string[] pdata = data.Split( new char[]{ ","[0] } );
			// The text ends with a trailing entry after the last comma, hence the -1. For example,
			// 11 fields give 2 frames.
			int pc = ( ( ( ( System.Array )pdata ).Length - 1 ) / 5 );
			print( RuntimeServices.op_Addition( RuntimeServices.op_Addition( i, "/" ), pc ) );
			tAct.pattern = new PatternData[pc];
			for ( int ii2 = 0; ii2 < pc; ii2++ )
			{
				PatternData P = new PatternData();
				// Field order in each group: no, time, hold, ofsX, ofsY.
				P.no = UnityBuiltins.parseFloat( pdata[ii2 * 5] );
				P.time = UnityBuiltins.parseFloat( pdata[ii2 * 5 + 1] );
				P.hold = UnityBuiltins.parseFloat( pdata[ii2 * 5 + 2] );
				P.ofsX = UnityBuiltins.parseFloat( pdata[ii2 * 5 + 3] );
				P.ofsY = UnityBuiltins.parseFloat( pdata[ii2 * 5 + 4] );
				tAct.pattern[ii2] = P;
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
