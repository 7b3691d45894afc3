/*
 * Shows one atlas entry, atrasNo, on the object's material by setting texture offset and scale
 * from AtrasRead's sprite rectangles and texture size. Update does this on its first call after
 * the reader has loaded and again whenever atrasNo changes. With scaleFit it also sizes the object
 * to the sprite's pixels divided by 100 and moves it by offsetX and offsetY from its Awake
 * position.
 */
using UnityEngine;
using UnityScript.Lang;
using System;

[System.Serializable]
[ExecuteInEditMode()]
public class AtrasSet2D : MonoBehaviour
{
	public int atrasNo;
	public float offsetX;
	public float offsetY;
	public bool scaleFit;
	public bool GuiMesh;
	public int oldNo;
	float tex_xsize;
	float tex_ysize;
	int x0;
	int y0;
	int x1;
	int y1;
	float xsize;
	float ysize;
	float xsc;
	float ysc;
	float xoff;
	float yoff;
	Vector3 basePos;
	Vector3 baseScale;
	bool atrasSet;
	AtrasRead AtrasRead;
	public GameObject AtrasReaderObj;
	
	public AtrasSet2D ()
	{
		tex_xsize = 256;
		tex_ysize = 512;
		x0 = 1;
		y0 = 1;
		x1 = 180;
		y1 = 240;
		xsize = x1;
		ysize = y1;
		xsc = xsize / tex_xsize;
		ysc = ysize / tex_ysize;
		xoff = 1 - x0 / tex_xsize;
		yoff = 1 - y1 / tex_ysize - y0 / tex_ysize;
	}
	
	public virtual void  SetAtrasNo ( int  no )
	{
		atrasNo = no;
		// Applies the new number at once rather than on the next Update.
		Update();
	}
	
	public virtual void  Awake ()
	{
		AtrasRead = (AtrasRead)AtrasReaderObj.GetComponent( "AtrasRead" );
		oldNo = -1;
		basePos = transform.localPosition;
		baseScale = transform.localScale;
	}
	
	public virtual void  Update ()
	{
		// The UVs are recomputed on first load or whenever the atlas number changes, once the
		// reader has loaded.
		if ( AtrasRead.loadOk && ( !atrasSet || oldNo != atrasNo ) )
		{
			atrasSet = true;
			// Negative numbers clamp to 0; there is no upper clamp.
			if ( atrasNo < 0 )
				atrasNo = 0;
			float a_x = AtrasRead.atrasData[atrasNo].sizeX;
			float a_y = AtrasRead.atrasData[atrasNo].sizeY;
			float xsc = ( a_x / AtrasRead.TexsizeX );
			float ysc = ( a_y / AtrasRead.TexsizeY );
			float xoff = ( UnityBuiltins.parseFloat( AtrasRead.atrasData[atrasNo].uvX0 ) / AtrasRead.TexsizeX );
			// Texture V runs upward, so the rectangle is flipped: y0 128 and height 64 on a 512
			// texture give 1 - 0.125 - 0.25 = 0.625.
			float yoff = ( 1 - UnityBuiltins.parseFloat( AtrasRead.atrasData[atrasNo].uvY1 ) / AtrasRead.TexsizeY - UnityBuiltins.parseFloat( AtrasRead.atrasData[atrasNo].uvY0 ) / AtrasRead.TexsizeY );
			if ( scaleFit )
			{
				print( "fit" );
				if ( GuiMesh )
				{
					// A GUI mesh lies in the XZ plane, so height goes to Z and the scale the object
					// has at Awake is multiplied rather than replaced.
					transform.localScale = new Vector3( baseScale.x * a_x / 100, baseScale.y, baseScale.z * a_y / 100 );
					transform.localPosition = new Vector3( offsetX, 0, offsetY ) + basePos;
				}
				else
				{
					// Pixels become units at 100 per unit, so 180 px gives 1.8; the z scale is
					// kept.
					transform.localScale = new Vector3( a_x / 100, a_y / 100, transform.localScale.z );
					transform.localPosition = new Vector3( offsetX, offsetY, 0 ) + basePos;
				}
			}
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2( xoff, yoff );
			GetComponent<Renderer>().material.mainTextureScale = new Vector2( xsc, ysc );
		}
		oldNo = atrasNo;
	}
	
	public virtual void  Main ()
	{
	}
}
