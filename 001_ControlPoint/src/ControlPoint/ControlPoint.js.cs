/*
 * Draws a scene-view gizmo marking the object's pose: an optional faint sphere and three arrows
 * along its local forward (blue), up (green) and right (red) axes, each gizmoSize long. Each arrow
 * has four head strokes running from the tip back to points at 80% of its length, pushed 20% of
 * gizmoSize either way along the two other axes.
 */
using UnityEngine;

namespace ControlPoint
{
	[System.Serializable]
	public class js : MonoBehaviour
	{
		/// <summary>
		/// Scales every line and the sphere.
		/// </summary>
		public float gizmoSize;
		public bool spherePoint;
		/// <summary>
		/// Black at alpha 0.1, set only in the constructor.
		/// </summary>
		Color sphereColor;
		public float sphereScale;
		
		public js ()
		{
			gizmoSize = 0.5f;
			spherePoint = true;
			sphereColor = new Color( 0f, 0f, 0f, 0.1f );
			sphereScale = 0.1f;
		}
		
		public virtual void  OnDrawGizmos ()
		{
			// A disabled component draws nothing.
			if ( !enabled )
				return;
			if ( spherePoint )
			{
				Gizmos.color = sphereColor;
				// The radius is sphereScale times gizmoSize, 0.1 × 0.5 = 0.05 by default.
				Gizmos.DrawSphere( transform.position, sphereScale * gizmoSize );
			}
			Gizmos.color = Color.blue;
			Gizmos.DrawLine( transform.position, transform.position + transform.forward * gizmoSize * 1 );
			// With gizmoSize 0.5, the tip lies 0.5 out and each head stroke ends 0.4 out and 0.1
			// to the side.
			Gizmos.DrawLine( transform.position + transform.forward * gizmoSize * 1, transform.position + transform.forward * gizmoSize * 0.8f + transform.up * gizmoSize * 0.2f );
			Gizmos.DrawLine( transform.position + transform.forward * gizmoSize * 1, transform.position + transform.forward * gizmoSize * 0.8f + transform.up * gizmoSize * - 0.2f );
			Gizmos.DrawLine( transform.position + transform.forward * gizmoSize * 1, transform.position + transform.forward * gizmoSize * 0.8f + transform.right * gizmoSize * 0.2f );
			Gizmos.DrawLine( transform.position + transform.forward * gizmoSize * 1, transform.position + transform.forward * gizmoSize * 0.8f + transform.right * gizmoSize * - 0.2f );
			Gizmos.color = Color.green;
			Gizmos.DrawLine( transform.position, transform.position + transform.up * gizmoSize );
			Gizmos.DrawLine( transform.position + transform.up * gizmoSize * 1, transform.position + transform.up * gizmoSize * 0.8f + transform.forward * gizmoSize * 0.2f );
			Gizmos.DrawLine( transform.position + transform.up * gizmoSize * 1, transform.position + transform.up * gizmoSize * 0.8f + transform.forward * gizmoSize * - 0.2f );
			Gizmos.DrawLine( transform.position + transform.up * gizmoSize * 1, transform.position + transform.up * gizmoSize * 0.8f + transform.right * gizmoSize * 0.2f );
			Gizmos.DrawLine( transform.position + transform.up * gizmoSize * 1, transform.position + transform.up * gizmoSize * 0.8f + transform.right * gizmoSize * - 0.2f );
			Gizmos.color = Color.red;
			Gizmos.DrawLine( transform.position, transform.position + transform.right * gizmoSize );
			Gizmos.DrawLine( transform.position + transform.right * gizmoSize * 1, transform.position + transform.right * gizmoSize * 0.8f + transform.up * gizmoSize * 0.2f );
			Gizmos.DrawLine( transform.position + transform.right * gizmoSize * 1, transform.position + transform.right * gizmoSize * 0.8f + transform.up * gizmoSize * - 0.2f );
			Gizmos.DrawLine( transform.position + transform.right * gizmoSize * 1, transform.position + transform.right * gizmoSize * 0.8f + transform.forward * gizmoSize * 0.2f );
			Gizmos.DrawLine( transform.position + transform.right * gizmoSize * 1, transform.position + transform.right * gizmoSize * 0.8f + transform.forward * gizmoSize * - 0.2f );
		}
		
		public virtual void  Main ()
		{
		}
	}
}
