/*
 * Moves one drop over a triangle mesh: av holds world vertices, index holds three vertex numbers
 * per triangle, and sideIndex holds, for each of those slots, the neighbouring triangle number
 * across that edge or a negative value for none. Update runs whatever step Func holds. RdmSet and
 * HitRdmSet place the drop and select TraceSurface, SetStart grows it before tracing, and
 * TraceSurface and Shot can switch to Fall. TraceSurface keeps the drop in a per-face frame from
 * FaceMatrix, slides it downhill and walks to neighbours through shared edges, carrying idxNo,
 * skipP, ofs, pos and lineOut between frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiquidObj : MonoBehaviour
{
	// デリゲートの定義
	public delegate void Delegater();

	// 関数の保存用
	public Delegater Func;



	public class HitList
	{
		public Vector4 pos;
		public Vector3 Normal;
		public int idxNo;
		public Vector3 Center;
		public Vector3 upVec;
		public int tmp;
	}


	/// <summary>
	/// A segment from s along v, ending at s + v; only x and y are read, because Line2DCross casts
	/// both to Vector2.
	/// </summary>
	struct Segment2D
	{
		public Vector3 s, v;
	}
	/// <summary>
	/// Results of GetHitPos: the hit point (zero on a miss) and the ray parameter t, which stays
	/// set even when the point lies outside the triangle.
	/// </summary>
	Vector3 outPos;
	float dist;
	float X=0;
	float Y;
	int next=0;
	/// <summary>
	/// Slots in index of the endpoints of the last edge found below the drop; TraceSurface matches
	/// them by vertex number to find the neighbour sharing that edge.
	/// </summary>
	int oldlineP1=0;
	int oldlineP2=0;
	/// <summary>
	/// Edge (0-2) the drop entered the current triangle through, which TraceSurface does not probe;
	/// 3 means none.
	/// </summary>
	int skipP=0;
	/// <summary>
	/// Offset of the current triangle's first slot in index; every assignment shown multiplies by
	/// 3, and slot idxNo + i starts edge i, which runs to vertex i + 1 with 2 wrapping to 0.
	/// </summary>
	public int idxNo=0;
	int life=0;
	/// <summary>
	/// Set when a probed edge lies below the drop; it then suppresses sideways drift and the
	/// lineEnd update until the cnt == 3 branch clears it.
	/// </summary>
	bool flug=false;
	Vector3 pos;
	Vector3 axis;
	/// <summary>
	/// Drop position in the face frame built with up vector centre minus first vertex; z is 0 on
	/// the face plane.
	/// </summary>
	Vector3 ofs;
	Matrix4x4 Mat;
	int count = 0;
	/// <summary>
	/// Seconds counter shared by SetStart (growth) and TraceSurface (time spent at an edge before
	/// falling).
	/// </summary>
	float lineOut;
	float oldSpeed;
	bool lineEnd;

	/// <summary>
	/// Liquid_Manager hands over its own av, which its nowMesh refills each frame, so the drop
	/// follows the skinned pose.
	/// </summary>
	public Vector3[] av;
	public int[] index;
	public int[] sideIndex;


	void Start ()
	{
	}
	/// <summary>
	/// Func has no default, so RdmSet, HitRdmSet, SetStart or Shot must assign it before the first
	/// Update.
	/// </summary>
	void Update (){
		Func();
	}

	void NoFunc () {}

	float Vec2Cross(Vector2 v1,Vector2 v2)
	{
		return (v1.x*v2.y - v1.y*v2.x);
	}

	/// <summary>
	/// Solves seg1.s + seg1.v*ua = seg2.s + seg2.v*ub; both parameters must be in [0,1] within
	/// 0.00001. Example: seg1 (0,0)+(2,0), seg2 (1,1)+(0,-2): d1 = -4, ua = ub = 0.5, so outPos =
	/// (1,0). Parallel segments return false.
	/// </summary>
	bool Line2DCross(Segment2D seg1,Segment2D seg2,ref Vector2 outPos)
	{
		Vector2 d = (Vector2)(seg2.s-seg1.s);
		float d1 = Vec2Cross((Vector2)seg1.v,(Vector2)seg2.v);

		if(d1==0)return false;  

		float d2 = Vec2Cross(d,(Vector2)seg1.v);
		float d3 = Vec2Cross(d,(Vector2)seg2.v);
		float ua = d3 / d1;
		float ub = d2 / d1;

		if( ua + 0.00001f < 0 || ua-0.00001f > 1 || ub + 0.00001f < 0 || ub - 0.00001f > 1 )return false;
		outPos = (Vector2)(seg1.s+seg1.v*ua);

		return true;
	}

	/// <summary>
	/// Fills the upper 3x4 with rows x, y, z and translation -axis·center, mapping world points
	/// into a frame with center at the origin and z along normal. upVec must not be parallel to
	/// normal, or xaxis normalizes to zero.
	/// </summary>
	void FaceMatrix(ref Matrix4x4 RotMat,Vector3 center,Vector3 normal,Vector3 upVec)
	{
		Vector3 at = center + normal;

		Vector3 zaxis = (at - center).normalized;
		Vector3 xaxis = Vector3.Cross(upVec, zaxis).normalized;
		Vector3 yaxis = Vector3.Cross(zaxis, xaxis);

		RotMat[0, 0] = xaxis.x; RotMat[1, 0] = yaxis.x; RotMat[2, 0] = zaxis.x;
		RotMat[0, 1] = xaxis.y; RotMat[1, 1] = yaxis.y; RotMat[2, 1] = zaxis.y;
		RotMat[0, 2] = xaxis.z; RotMat[1, 2] = yaxis.z; RotMat[2, 2] = zaxis.z;
		RotMat[0, 3] = -Vector3.Dot(xaxis, center);
		RotMat[1, 3] = -Vector3.Dot(yaxis, center);
		RotMat[2, 3] = -Vector3.Dot(zaxis, center);
	}

	/// <summary>
	/// Example: v0 (0,0,0), v1 (1,0,0), v2 (0,1,0) give n = (0,0,1) and center (1/3,1/3,0).
	/// </summary>
	void FaceInfo(ref Vector3 center,ref Vector3 n,Vector3 v0,Vector3 v1,Vector3 v2)
	{
		Vector3 orientation1 = v1 - v0;
		Vector3 orientation2 = v2 - v1;
		n = Vector3.Cross(orientation1,orientation2);
		n = n.normalized;
		center = (v0 + v1 + v2) / 3f;
	}
	void TraceSurface ()
	{
		GameObject.Find ("GUI Text").GetComponent<GUIText> ().text = "TraceSurface";
		Vector3[] vp = new Vector3[3];
		float[] dist = new float[3];
		Vector3 center = Vector3.zero;
		Vector3 n = Vector3.zero;

		Matrix4x4 NorMat = Matrix4x4.identity;
		FaceInfo(ref center,ref n,av[index[idxNo+0]],av[index[idxNo + 1]],av[index[idxNo+2]]);
		// First frame, oriented by the first vertex, is the one ofs is stored in; tmpMat keeps it
		// for converting back later.
		FaceMatrix(ref NorMat,center,n,center-av[index[idxNo+0]]);

		Matrix4x4 tmpMat = NorMat;
		NorMat = NorMat.inverse;

		ofs = NorMat.MultiplyPoint3x4(ofs);
		// Re-expressing ofs in a frame oriented by world up makes local -y the downhill direction
		// on the face.
		FaceMatrix(ref NorMat,center,n,new Vector3(0,1,0));
		ofs = NorMat.MultiplyPoint3x4(ofs);
		Vector3 tmp = ofs;
		Vector3 outPos = new Vector3(0,0,0);
		int cnt = 0;
		float dst = 0;
		float tmp2 = 0;
		float tmp3 = 0;

		// Casts a 100-unit ray straight down (local -y) from the drop against each edge; cnt
		// counts edges that are skipped or missed.
		for(int i=0;i<3;i++)
		{
			int j = i + 1;
			if(j>2)j=0;
			if(i == skipP)
			{
				cnt++;
				tmp2 = av[index[idxNo + i ]].y;
				tmp3 = av[index[idxNo + j ]].y;
				dst = (av[index[idxNo + i ]].y - av[index[idxNo + j ]].y);
				continue;
			}

			Vector3 V1 = av[index[idxNo + i ]];
			V1 = NorMat.MultiplyPoint3x4(V1);

			Vector3 V2 = av[index[idxNo + j ]];
			V2 = NorMat.MultiplyPoint3x4(V2);

			Segment2D s1;
			s1 = new Segment2D ();
			s1.s = new Vector2 (V1.x, V1.y);
			s1.v = new Vector2 (V2.x - V1.x, V2.y - V1.y);

			Segment2D s2;
			s2 = new Segment2D ();
			s2.s = new Vector2 (tmp.x, tmp.y);
			s2.v = new Vector2 (0, -100);
			Vector2 outp = Vector2.zero;

			if (Line2DCross (s1, s2, ref outp)) {
				outPos = new Vector3 (outp.x, outp.y, 0);
				next = i;
				flug = true;
				oldlineP1 = (idxNo + i);
				oldlineP2 = (idxNo + j );
			} else {
				cnt++;
			}
		}
		// Averages the last speed with (1 - |n·up|)/5, which is 0 on a flat face and 0.2 on a
		// vertical one; from 0 on a vertical face it goes 0.1, 0.15, 0.175 toward 0.2.
		float speed = (oldSpeed + (1f - Mathf.Abs(Vector3.Dot(n, Vector3.up)))/5f)/2f;
		oldSpeed = speed;
				if (cnt < 3) {
					tmp.y -= speed;
				}

				// With no edge below, drift along the entry edge toward its lower end, chosen by
				// the sign of dst.
				if (!flug && !lineEnd) {
					if (dst < 0) {
						tmp.x -= speed;
					} else {
						tmp.x += speed;
					}
				}
		// Zeroing z keeps the drop on the face plane before converting it back to world space.
		tmp.z = 0;
				NorMat = NorMat.inverse;
				tmp = NorMat.MultiplyPoint3x4 (tmp);
				transform.rotation =Quaternion.Slerp(transform.rotation, GetRotation(NorMat),Time.deltaTime);
				transform.position = tmp;
				NorMat = tmpMat;
		// Stores the new position in the first frame so the next call starts from it.
		tmp = NorMat.MultiplyPoint3x4(tmp);
		ofs = tmp;
				NorMat = NorMat.inverse;
				tmp = NorMat.MultiplyPoint3x4 (tmp);
				pos = tmp;
				NorMat [0, 3] = tmp.x;
				NorMat [1, 3] = tmp.y;
				NorMat [2, 3] = tmp.z;
		DrawSideIndex (idxNo);
		// Marks lineEnd when the world y has passed below the lower endpoint of the entry edge
		// (tmp2, tmp3).
		if (!flug) {
			if ((tmp2 > tmp3 && tmp3 > tmp.y) || (tmp2 < tmp3 && tmp2 > tmp.y)) {
				lineEnd = true;
			} else {
				lineEnd = false;
			}
		}
				// No edge below: look for the neighbour that shares the last crossed edge in
				// either direction; on a match that edge becomes its skipP and the search stops.
				if (cnt == 3) {
					flug = false;
					skipP = 3;
					for (int i = 0; i < 3; i++) {
						int noIdx = sideIndex [idxNo + i] * 3;

						if (noIdx > -1) {
							for (int ii = 0; ii < 3; ii++) {
								int jj = ii + 1;
								if (jj > 2)
									jj = 0;
								Vector3 tmp_p1 = av [index [noIdx]];
								Vector3 tmp_p2 = av [index [noIdx + 1]];
								Vector3 tmp_p3 = av [index [noIdx + 2]];
								if ((index [noIdx + ii] == index [oldlineP1] && index [noIdx + jj] == index [oldlineP2]) || (index [noIdx + ii] == index [oldlineP2] && index [noIdx + jj] == index [oldlineP1])) {

									idxNo = noIdx;
									skipP = ii;
									FaceInfo(ref center,ref n,av[index[noIdx+0]],av[index[noIdx + 1]],av[index[noIdx+2]]);
									FaceMatrix(ref NorMat,center,n,center-av[index[idxNo+0]]);
									ofs = NorMat.MultiplyPoint3x4(pos);
									break;
								}
							}
						}
						if (skipP < 3)
							break;
					}
					// Stuck: gather neighbour centroids, using y = 99999 to mark a missing
					// neighbour, and move only if all three exist.
					if (skipP == 3 || lineEnd) {
						Debug.Log ("lineEnd");
						Vector3[] cp = new Vector3[3];
						Vector3[] cn = new Vector3[3];
						for (int j = 0; j < 3; j++) {
							cp [j] = Vector3.zero;
							n = Vector3.zero;
							int nno = sideIndex [idxNo + j] * 3;
							if (nno > -1) {
								FaceInfo (ref cp [j], ref cn [j], av [index [nno]], av [index [nno + 1]], av [index [nno + 2]]);
							} else {
								cp [j] = new Vector3 (0, 99999, 0);
							}
						}
						Debug.Log (">>>" + cp [0].y + "," + cp [1].y + "," + cp [2].y);
						if(cp[0].y == 99999 || cp[1].y == 99999 || cp[2].y == 99999)
						{
							Debug.Log ("端");
						}
						else
						{
							// Picks the lowest centroid, index 0 on ties; y = (2,1,3) gives 1, and
							// (1,1,3) gives 0.
							int saikouCno = 0;
							if (cp [0].y > cp [1].y && cp [2].y > cp [1].y)
							{
								saikouCno = 1;
							}
							else if (cp [0].y > cp [2].y && cp [1].y > cp [2].y)
							{
								saikouCno = 2;
							}
							idxNo = (sideIndex [idxNo + saikouCno]) * 3;
							float[] dists = new float[3];
							for(int i=0;i<3;i++)
							{
								dists [i] = Vector3.Distance (av [index [idxNo+i]], pos);
							}
							// Same rule picks the new triangle's vertex nearest the drop, and ofs
							// restarts at that vertex.
							saikouCno = 0;
							if (dists [0] > dists [1] && dists [2] > dists [1])
							{
								saikouCno = 1;
							}
							else if (dists [0] > dists [2] && dists [1] > dists [2])
							{
								saikouCno = 2;
							}
							FaceInfo(ref cp[saikouCno],ref cn[saikouCno] ,av[index[idxNo]],av[index[idxNo + 1]],av[index[idxNo+2]]);
							FaceMatrix(ref NorMat,cp[saikouCno],cn[saikouCno],cp[saikouCno]-av[index[idxNo+0]]);
							ofs = NorMat.MultiplyPoint3x4(av[index[idxNo+saikouCno]]);
							lineEnd = false;
						}

						// After more than 5 seconds in this branch the drop switches to falling
						// straight down.
						if (lineOut > 5) {
							lineOut = 0;
							axis = new Vector3 (0, -1, 0);
							lineOut = 0;
							lineEnd = false;
							Func = Fall;
						}
						lineOut += Time.deltaTime;

					}
		} 

	}




	/// <summary>
	/// Moves by axis once per frame, not scaled by time, and destroys the object once y drops below
	/// 0.
	/// </summary>
	void Fall ()
	{
		transform.position += axis;

		Matrix4x4 rotMat = Matrix4x4.identity;
		rotMat [0, 3] = transform.position.x;
		rotMat [1, 3] = transform.position.y;
		rotMat [2, 3] = transform.position.z;
		Mat = rotMat;

		if (transform.position.y < 0) {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Scale equals lineOut, so it starts at 0 and grows for about one second before tracing
	/// begins.
	/// </summary>
	void SetStart ()
	{
		float scale = lineOut;
		transform.localScale = new Vector3 (scale, scale, scale);
		if (lineOut > 1) {
			lineOut = 0;
			Func = TraceSurface;
		} else {
			lineOut += Time.deltaTime;
		}
	}
	/// <summary>
	/// Replaces any idxNo set by the caller with a random triangle and places the drop within ±5 of
	/// its centroid, projected onto the face.
	/// </summary>
	void RdmSet()
	{
		Vector3 center = Vector3.zero;
		Vector3 n = Vector3.zero;
		axis = new Vector3 (0, 1, 0);
		idxNo = Random.Range (0, index.Length / 3)*3;
		FaceInfo(ref center,ref n,av[index[idxNo]],av[index[idxNo + 1]],av[index[idxNo+2]]);
		axis = n;
		pos = new Vector3 (0, 1, 0);
		ofs = center + new Vector3 (Random.Range (-5f, 5f), Random.Range (-5f, 5f), Random.Range (-5f, 5f));
		X = 0;
		flug = false;
		next = 0;
		oldlineP1 = 0;
		oldlineP2 = 0;
		// A fresh placement has no entry edge, so all three edges are probed.
		skipP = 3;
		Func = TraceSurface;



		Matrix4x4 rotMat = Matrix4x4.identity;
		FaceMatrix(ref rotMat,center,n,new Vector3(0,1,0));
		// The rotation comes from the world-up frame, while ofs is kept in the vertex-oriented
		// frame that TraceSurface expects.
		transform.rotation = GetRotation(rotMat.inverse);
		FaceMatrix(ref rotMat,center,n,center-av[index[idxNo+0]]);
		ofs = rotMat.MultiplyPoint3x4 (ofs);
		ofs.z=0;
		transform.position = rotMat.inverse.MultiplyPoint3x4 (ofs);

	}
	/// <summary>
	/// Keeps the caller's idxNo; the offset per axis is bounded by the centroid-to-first-vertex
	/// vector, and scale comes from the message argument.
	/// </summary>
	void HitRdmSet(float scale)
	{
		GameObject.Find ("GUI Text").GetComponent<GUIText> ().text = "HitRdmSet";
		Vector3 center = Vector3.zero;
		Vector3 n = Vector3.zero;
		axis = new Vector3 (0, 1, 0);
		FaceInfo(ref center,ref n,av[index[idxNo]],av[index[idxNo + 1]],av[index[idxNo+2]]);
		axis = n;
		pos = new Vector3 (0, 1, 0);
		Vector3 Max = av[index[idxNo+0]] - center;
		ofs = center + new Vector3 (Random.Range (-Max.x, Max.x), Random.Range (-Max.y, Max.y), Random.Range (-Max.z, Max.z));
		X = 0;
		flug = false;
		next = 0;
		oldlineP1 = 0;
		oldlineP2 = 0;
		skipP = 3;
		Func = TraceSurface;



		Matrix4x4 rotMat = Matrix4x4.identity;
		FaceMatrix(ref rotMat,center,n,new Vector3(0,1,0));
		transform.rotation = GetRotation(rotMat.inverse);
		FaceMatrix(ref rotMat,center,n,center-av[index[idxNo+0]]);
		ofs = rotMat.MultiplyPoint3x4 (ofs);
		ofs.z=0;
		transform.position = rotMat.inverse.MultiplyPoint3x4 (ofs);
		transform.localScale = new Vector3 (scale, scale, scale);
	}

	/// <summary>
	/// Draws neighbour triangles in red and the current one in white; indexNo must be a triangle's
	/// first slot.
	/// </summary>
	void DrawSideIndex (int indexNo)
	{
		for (int i = 0; i < 3; i++) {
			int no = sideIndex [indexNo + i];
			if (no > -1) {
				Vector3 tmp_p1 = av [index [no * 3 + 0]];
				Vector3 tmp_p2 = av [index [no * 3 + 1]];
				Vector3 tmp_p3 = av [index [no * 3 + 2]];
				Debug.DrawLine (tmp_p1, tmp_p2,Color.red);
				Debug.DrawLine (tmp_p2, tmp_p3,Color.red);
				Debug.DrawLine (tmp_p3, tmp_p1,Color.red);
			}
		}
				Vector3 p1 = av [index [indexNo]];
				Vector3 p2 = av [index [indexNo + 1]];
				Vector3 p3 = av [index [indexNo + 2]];
				Debug.DrawLine (p1, p2,Color.white);
				Debug.DrawLine (p2, p3,Color.white);
				Debug.DrawLine (p3, p1,Color.white);
	}

	/// <summary>
	/// Dividing by 20 sets the per-frame step, so inaxis (0,0,20) moves the drop 1 unit per frame
	/// once Fall runs.
	/// </summary>
	void Shot (Vector3 inpos,Vector3 inaxis)
	{
		Func = Fall;
		pos = inpos;
		pos.y -= 2;
		axis = inaxis/20;
		life = 20;
	}

	/// <summary>
	/// The Vector4 arguments convert to Vector3, dropping w; the result packs the hit point with t
	/// in w, and rayhit records success.
	/// </summary>
	Vector4 CheckPoly(Vector4 r1,Vector4 r2,Vector3 x1,Vector3 x2,Vector3 x3)
	{
		rayhit = GetHitPos(r1,r2,x1,x2,x3);
			Vector4 tmp = new Vector4(outPos.x,outPos.y,outPos.z,dist);
		return tmp;
	}

	bool 	rayhit;
	private List<HitList> phitList;
	HitList phit;

	/// <summary>
	/// Ray-plane distance t, then three edge tests requiring (p - vi) × edge to face along n;
	/// points on an edge pass.
	/// </summary>
	private bool GetHitPos(Vector3 x,Vector3 v,Vector3 v0, Vector3 v1 ,Vector3 v2){
		dist = -1.0f;
		Vector3 p, n;
		Vector3 a, b, c;
		Vector3 v0_v1 = v1 - v0;

		Vector3 v0_v2 = v2 - v0;
		n = Vector3.Cross (v0_v2, v0_v1);
		n = n.normalized;


		Vector3 x_v0 = v0 - x;

		float dot_x_v0 = Vector3.Dot (x_v0, n);
		float dot_v_n = Vector3.Dot (v, n);



		float t = dot_x_v0 / dot_v_n;
		dist = t;
		outPos.x = 0;
		outPos.y = 0;
		outPos.z = 0;
		if (t < 0.0f) {
			return false;
		}


		p = x + (t * v);

		a = p - v0;
		b = v1 - v0;
		c = Vector3.Cross (a, b);
		if (Vector3.Dot (c, n) < 0)
			return false;

		a = p - v1;
		b = v2 - v1;
		c = Vector3.Cross (a, b);
		if (Vector3.Dot (c, n) < 0)
			return false;

		a = p - v2;
		b = v0 - v2;
		c = Vector3.Cross (a, b);
		if (Vector3.Dot (c, n) < 0)
			return false;

		outPos.x = p.x;
		outPos.y = p.y;
		outPos.z = p.z;
		return true;
	}

	public void FromMatrix4x4(Transform transform, Matrix4x4 matrix)
	{
		transform.rotation = GetRotation(matrix);
		transform.position = GetPosition(matrix);
	}

	/// <summary>
	/// Trace-based conversion of the rotation part; it needs 1 + m00 + m11 + m22 &gt; 0. The
	/// identity gives (0,0,0,1).
	/// </summary>
	public Quaternion GetRotation( Matrix4x4 matrix )
	{
		float w = Mathf.Sqrt( 1.0F + matrix.m00 + matrix.m11 + matrix.m22 ) / 2.0F; 
		float w4 = ( 4.0F * w );
		float x = ( matrix.m21 - matrix.m12 ) / w4 ;
		float y = ( matrix.m02 - matrix.m20 ) / w4 ;
		float z = ( matrix.m10 - matrix.m01 ) / w4 ;
		return new Quaternion( x, y, z, w );
	}

	public Vector3 GetPosition( Matrix4x4 matrix )
	{
		float x = matrix.m03;
		float y = matrix.m13;
		float z = matrix.m23; 
		return new Vector3( x, y, z );
	}

	public Vector3 GetScale(Matrix4x4 m)
	{
		// Assuming the bottom row of the matrix is (0, 0, 0, 1)

		// Scale on x-axis is x-basis vector's magnitude. (Pythagorean theorem.)
		float sX = Mathf.Sqrt(m.m00 * m.m00 + m.m10 * m.m10 + m.m20 * m.m20);

		// Scale on y-axis is y-basis vector's magnitude. (Pythagorean theorem.)
		float sY = Mathf.Sqrt(m.m01 * m.m01 + m.m11 * m.m11 + m.m21 * m.m21);

		// Scale on z-axis is z-basis vector's magnitude. (Pythagorean theorem.)
		float sZ = Mathf.Sqrt(m.m02 * m.m02 + m.m12 * m.m12 + m.m22 * m.m22);

		return new Vector3(sX, sY, sZ);
	}
}
