/*
 * Plays frame animations read by ActPatternRead, turning elapsed time into an atlas number that
 * AtrasSet2D displays. Start waits until the reader reports loadOk, then PatternSet selects the
 * first act. Each Update calls PatternAction, which moves pNo by add (+1, -1 or 0) when a frame's
 * time runs out and, at the end of an act, follows its type: next, loop, stop or revloop.
 * ActPattern2D_2Plane runs the same stepper with times multiplied by ten and shows the previous
 * frame on a second plane that fades out after each change.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
using System;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode()]
public class ActPattern2D : MonoBehaviour
{
	public GameObject patternObj;
	ActPatternRead ptn;
	AtrasSet2D atras;
	int pNo;
	/// <summary>
	/// Seconds spent in the current frame, measured against nexttime, the frame's duration; in
	/// reverse play it counts down from the duration instead.
	/// </summary>
	float nowtime;
	float nexttime;
	float endNo;
	int add;
	int nowNo;
	float oldNo;
	public float value;
	public int firstActNo;
	
	public ActPattern2D ()
	{
		add = 1;
	}
	
	public virtual IEnumerator Start ()
	{
		ptn = (ActPatternRead)patternObj.GetComponent( "ActPatternRead" );
		atras = (AtrasSet2D)GetComponent( "AtrasSet2D" );
		// Polls each frame, since the act array is filled only when the reader has parsed its
		// text.
		while ( !ptn.loadOk )
			yield return null;
		print( ptn.act.Length + "///" );
		PatternSet( firstActNo );
	}
	
	public virtual void  Update ()
	{
		// Frames advance only once Start has called PatternSet.
		if ( endNo == 0 )
			return;
		PatternAction();
		atras.atrasNo = ( int )value;
		// Offsets are divided by 100 and X is negated, so ofsX 50 gives offsetX -0.5.
		atras.offsetX = ( -ptn.act[nowNo].pattern[pNo].ofsX / 100 );
		atras.offsetY = ( ptn.act[nowNo].pattern[pNo].ofsY / 100 );
	}
	
	public virtual void  PatternSet ( int  no )
	{
		pNo = 0;
		nowtime = 0;
		nexttime = ptn.act[no].pattern[pNo].time;
		nowNo = no;
		endNo = ptn.act[no].pattern.Length;
		add = 1;
	}
	
	public virtual void  PatternAction ()
	{
		nowtime = ( nowtime + ( Time.deltaTime * add ) );
		// The negative test catches reverse play running below zero; with add 0, as after stop,
		// nowtime never grows and the frame stays put.
		if ( ( nowtime > nexttime || !( nowtime >= 0 ) ) )
		{
			pNo = ( pNo + add );
			nowtime = 0;
			if ( pNo == endNo )
			{
				string type = ptn.act[nowNo].type;
				if ( type == "next" )
				{
					pNo = 0;
					PatternSet( ptn.act[nowNo].nextAct );
				}
				else
				{
					if ( type == "loop" )
					{
						pNo = 0;
					}
					else
					{
						if ( type == "stop" )
						{
							// Stop holds the last frame for good, since add 0 keeps nowtime at 0.
							pNo = ( int )( endNo - 1 );
							add = 0;
						}
						else
						{
							if ( type == "revloop" )
							{
								// Revloop turns at the end and plays back from the last frame,
								// counting down from its full time.
								pNo = ( int )( endNo - 1 );
								add = -1;
								nowtime = ptn.act[nowNo].pattern[pNo].time;
							}
							else
							{
								pNo = 0;
							}
						}
					}
				}
			}
			else
			{
				if ( add < 0 )
				{
					// Stepping past frame 0 in reverse turns forward again, so revloop plays back
					// and forth.
					if ( pNo < 0 )
					{
						pNo = 0;
						add *= -1;
					}
					else
					{
						nowtime = ptn.act[nowNo].pattern[pNo].time;
					}
				}
			}
			nexttime = ptn.act[nowNo].pattern[pNo].time;
		}
		value = ptn.act[nowNo].pattern[pNo].no;
		// A hold of 0 blends towards the adjacent frame's number, when that frame exists in the
		// direction of play.
		if ( ( ptn.act[nowNo].pattern[pNo].hold == 0 && pNo + add >= 0 && pNo + add < endNo ) )
		{
			float next = ptn.act[nowNo].pattern[pNo + add].no;
			if ( add > 0 )
			{
				// Example: no 2, next 4 and nowtime 0.25 of nexttime 0.5 give 3.
				value = ( value + ( ( next - value ) * ( nowtime / nexttime ) ) );
			}
			else
			{
				// In reverse, nowtime falls from nexttime to 0, so one minus the ratio grows from
				// 0 to 1 towards the earlier frame.
				value = ( value + ( ( next - value ) * ( 1 - (nowtime / nexttime) ) ) );
			}
		}
	}
	
	public virtual void  Main ()
	{
	}
}

[System.Serializable]
public class ActPattern2D_2Plane : MonoBehaviour
{
	/// <summary>
	/// The first plane shows the current frame and the second the previous one during a fade.
	/// </summary>
	public GameObject[] planeObj;
	public GameObject patternObj;
	ActPatternRead ptn;
	AtrasSet2D[] atras;
	int pNo;
	float nowtime;
	public float nexttime;
	float endNo;
	int add;
	int nowNo;
	float oldNo;
	public float value;
	public float oldvalue;
	public int firstActNo;
	/// <summary>
	/// Fade level, set to 1 at each frame change and lowered by 0.5 per second, so a fade lasts two
	/// seconds unless another change restarts it.
	/// </summary>
	public float pat;
	public int opat;
	public int temp;
	public ActPattern2D_2Plane ()
	{
		add = 1;
	}
	
	public virtual IEnumerator Start ()
	{
		ptn = (ActPatternRead)patternObj.GetComponent( "ActPatternRead" );
		atras = new AtrasSet2D[2]{ (AtrasSet2D)planeObj[0].GetComponent( "AtrasSet2D" ), (AtrasSet2D)planeObj[1].GetComponent( "AtrasSet2D" ) };
		Color col = planeObj[1].GetComponent<Renderer>().material.color;
		col.a = 0;
		planeObj[1].GetComponent<Renderer>().material.color = col;
		while ( !ptn.loadOk )
			yield return null;
		print( ptn.act.Length + "///" );
		PatternSet( firstActNo );
	}
	
	public virtual void  Update ()
	{
		if ( endNo == 0 )
			return;
		PatternAction();
		if ( pat > 0 )
		{
			pat = ( pat - Time.deltaTime * 0.5f );
			// AtrasSet2D sets oldNo to atrasNo at the end of its Update, so the alphas change only
			// after the second plane has taken its new number.
			if ( atras[1].atrasNo == atras[1].oldNo )
			{
				Color col = planeObj[1].GetComponent<Renderer>().material.color;
				col.a = pat;
				planeObj[1].GetComponent<Renderer>().material.color = col;
				Color tcol = planeObj[0].GetComponent<Renderer>().material.color;
				// The two alphas add to 1: pat 0.8 gives 0.8 and 0.2.
				tcol.a = 1 - pat;
				planeObj[0].GetComponent<Renderer>().material.color = tcol;
			}
		}
	}
	
	public virtual void  PatternSet ( int  no )
	{
		pNo = 0;
		nowtime = 0;
		// Frame times count as tenths here, so time 0.1 lasts one second.
		nexttime = ptn.act[no].pattern[pNo].time * 10;
		nowNo = no;
		endNo = ptn.act[no].pattern.Length;
		add = 1;
	}
	
	public virtual void  PatternAction ()
	{
		nowtime = ( nowtime + ( Time.deltaTime * add ) );
		if ( ( nowtime > nexttime || !( nowtime >= 0 ) ) )
		{
			pNo = ( pNo + add );
			nowtime = 0;
			if ( pNo == endNo )
			{
				string type = ptn.act[nowNo].type;
				if ( type == "next" )
				{
					pNo = 0;
					PatternSet( ptn.act[nowNo].nextAct );
				}
				else
				{
					if ( type == "loop" )
					{
						pNo = 0;
					}
					else
					{
						if ( type == "stop" )
						{
							pNo = ( int )( endNo - 1 );
							add = 0;
						}
						else
						{
							if ( type == "revloop" )
							{
								pNo = ( int )( endNo - 1 );
								add = -1;
								nowtime = ptn.act[nowNo].pattern[pNo].time * 10;
							}
							else
							{
								pNo = 0;
							}
						}
					}
				}
			}
			else
			{
				if ( add < 0 )
				{
					if ( pNo < 0 )
					{
						pNo = 0;
						add *= -1;
					}
					else
					{
						nowtime = ptn.act[nowNo].pattern[pNo].time * 10;
					}
				}
			}
			nexttime = ptn.act[nowNo].pattern[pNo].time * 10;
			pat = 1;
			oldvalue = value;
			atras[1].atrasNo = ( int )oldvalue;
			temp++;
			print( temp + "___" + pNo );
		}
		value = ptn.act[nowNo].pattern[pNo].no;
		// The first plane gets the frame's own number, floored before any blend; the blended value
		// reaches only the second plane, at the next change.
		atras[0].atrasNo = ( int )Math.Floor( value );
		if ( ( ptn.act[nowNo].pattern[pNo].hold == 0 && pNo + add >= 0 && pNo + add < endNo ) )
		{
			float next = ptn.act[nowNo].pattern[pNo + add].no;
			if ( add > 0 )
			{
				value = ( value + ( ( next - value ) * ( nowtime / nexttime ) ) );
			}
			else
			{
				value = ( value + ( ( next - value ) * ( 1 - (nowtime / nexttime) ) ) );
			}
		}
	}
	
	public virtual void  Main ()
	{
	}
}
