/*
 * Animates a fixed pool of liquid drops that crawl over a skinned mesh. Start bakes two bone
 * influences per vertex so nowMesh can rebuild world-space vertex positions in av every frame,
 * then spawns one emittObj instance per drop. Each drop is a small state machine whose current
 * step is its Func delegate: RdmSet places it on a random triangle, SetStart grows it,
 * TraceSurface slides it downhill from triangle to triangle using the SideIndex neighbor table,
 * and Fall drops it until it passes y = 0, after which RdmSet places it again. Every state method
 * reads the shared field dNo to know which drop it acts on, so it may only run while dNo points at
 * a valid drop, as Update's loop ensures.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

	public class Liquid2 : MonoBehaviour {

	/// <summary>
	/// Per-frame state step of one drop; replacing a drop's Func switches its state, and the new
	/// step first runs on the next Update.
	/// </summary>
	public delegate void Delegater();

	/// <summary>
	/// Per-drop state; ofs is the position in the current triangle's own frame, pos is the world
	/// position, and idxNo is the triangle's offset into index (triangle number times three).
	/// </summary>
	private class liquidObj{
		public GameObject eObj;
		public Delegater Func;
		public float X; 
		public float Y;
		public int next;
		/// <summary>
		/// Positions in index (not vertex numbers) of the two ends of the edge the downward ray
		/// last crossed; they identify the edge to look for in a neighbor.
		/// </summary>
		public int oldlineP1;
		public int oldlineP2;
		/// <summary>
		/// Edge (0 to 2) the drop entered the current triangle through, skipped by the edge test; 3
		/// means no entry edge.
		/// </summary>
		public int skipP;
		public bool flug;
		public int life;
		public int idxNo;
		public Vector3 pos;
		public Vector3 axis;
		public Vector3 ofs;
		Matrix4x4 Mat;
		int count;
		/// <summary>
		/// Timer in seconds, reused by SetStart for the grow-in scale and by TraceSurface for the
		/// delay before a drop detaches.
		/// </summary>
		public float lineOut;
		public bool lineEnd;
		/// <summary>
		/// Last smoothed sliding speed, averaged with the slope-based target each frame.
		/// </summary>
		public float oldSpeed;
	}

	/// <summary>
	/// One baked influence on a vertex: the bone, its weight rescaled over the kept influences, and
	/// the vertex position in that bone's local space.
	/// </summary>
	private class Bone{
		internal Transform bone;
		internal float weight;
		internal Vector3 delta;
	}

		/// <summary>
		/// Number of drops; read once in Start to size the pool.
		/// </summary>
		public int value = 10;
		/// <summary>
		/// Current drop index shared by all state methods; loops in Start, Update and HitRdmSet set
		/// it before any lobj[dNo] access.
		/// </summary>
		private	int dNo;

		/// <summary>
		/// Results of the last GetHitPos call, read back by CheckPoly.
		/// </summary>
		private Vector3 outPos;
		private float dist;

		public GameObject emittObj;
		liquidObj[] lobj;

		/// <summary>
		/// One list per mesh vertex, in vertex order, so allBones[i] matches av[i].
		/// </summary>
		List<List<Bone>> allBones = new List<List<Bone>>();
		List<HitList> phitList;

		/// <summary>
		/// One ray hit: pos holds the hit point in xyz and the ray parameter in w; idxNo and tmp
		/// are the triangle's offset into triangles.
		/// </summary>
		public class HitList{
			public Vector4 pos;
			public Vector3 Normal; 
			public int idxNo; 
			public Vector3 Center;
			public Vector3 upVec;
			public int tmp;
		};

		HitList phit;

		/// <summary>
		/// Set by CheckPoly, read right after by RayHitCheck to see if that triangle was hit.
		/// </summary>
		bool rayhit;

		/// <summary>
		/// World-space skinned vertex positions, rebuilt by nowMesh each frame.
		/// </summary>
		Vector3[] av;

		/// <summary>
		/// Only x and y are used; Line2DCross converts the fields to Vector2.
		/// </summary>
		struct Segment2D{
			public Vector3 s;
			public Vector3 v;
		}

		/// <summary>
		/// Three entries per triangle, read at triangle offset + i; each is the triangle number of
		/// an adjoining face, and a negative entry means none.
		/// </summary>
		public int[] sideIndex;

		Mesh mesh;

		public GameObject MeshObj;

		private Vector3 baseScale;

		void Start () {

			SkinnedMeshRenderer smr = MeshObj.GetComponent<SkinnedMeshRenderer>();
			mesh = smr.sharedMesh;

			SideIndex cs = MeshObj.GetComponent<SideIndex>();
			sideIndex = cs.sideIndex;
			
			// Every drop starts with NoFunc so Update can call Func before any drop is placed.
			lobj = new liquidObj[value];
			for(dNo = 0;dNo < value; dNo++){
				lobj[dNo] = new liquidObj();
				lobj[dNo].Func = new Delegater(NoFunc);
			}

			baseScale = transform.localScale;

			av = new Vector3[mesh.vertices.Length];

			// Only the first two bone influences are baked, their weights scaled to sum to one.
			// delta is the vertex's world position in the bone's local space, so TransformPoint
			// later gives its bone-driven position.
			for (int i=0; i<mesh.vertexCount; i++)
			{
			    var p = mesh.vertices[i];
			    p = MeshObj.transform.TransformPoint(p);
			    
			    var weight = mesh.boneWeights[i];
			    var ids = new int[] { weight.boneIndex0, weight.boneIndex1 };
			    var ws = new float[] { weight.weight0, weight.weight1 };
			    
			    List<Bone> vertBones = new List<Bone>();
			    allBones.Add(vertBones);
			    // ボーンウェイトをベイク
			    for (int j=0; j<2; j++)
			    {
			        // A vertex whose first two weights are both zero gets no bones, so nowMesh
			        // leaves it at the world origin.
			        if (ws[j] > 0.0f) // 影響度があるなら
			        {
			            Bone bk = new Bone();
			            vertBones.Add(bk);
			            
			            bk.bone = smr.bones[ids[j]];
			            // Example: weights 0.6 and 0.2 become 0.75 and 0.25, so the kept pair
			            // still sums to one.
			            bk.weight = ws[j] / (ws[0] + ws[1]);
			            bk.delta = bk.bone.InverseTransformPoint(p);
			        }
			    }
			}

			// Triangle list, three vertex numbers per face; idxNo and sideIndex offsets point into
			// it.
			index = mesh.triangles;
			
			Debug.Log("ALLBONES" + allBones.Count + "/" + mesh.vertices.Length);
			
			// The first drops are placed on the skinned vertex positions, so av is filled first.
			nowMesh();
			for(dNo = 0;dNo < value; dNo++){
				lobj[dNo].eObj = Instantiate(emittObj,Vector3.zero,Quaternion.identity) as GameObject;
				RdmSet();
			}

		}

		void Update () {
			nowMesh();

			// Drops run in array order, each through its current state.
			for(dNo = 0;dNo < value; dNo++){
				lobj[dNo].Func();
			}

		}

		void NoFunc(){
			
		}

		int[] index;

		/// <summary>
		/// Blends each vertex's bone-driven world positions by weight; a vertex with one kept bone
		/// takes that bone's position with weight 1.
		/// </summary>
		void nowMesh(){
			
			for (int i=0; i<mesh.vertexCount; i++)
			{
			  List<Bone> vertBones = allBones[i];

			  av[i] = Vector3.zero;
			    foreach (var b in vertBones)
			    {
			        av[i] += b.bone.TransformPoint(b.delta) * b.weight;
			    }
			}
		
		}

		/// <summary>
		/// Z component of the 3D cross product; its sign tells which side of v1 the vector v2 lies
		/// on, and zero means parallel.
		/// </summary>
		float Vec2Cross(Vector2 v1,Vector2 v2){
			return (v1.x*v2.y-v1.y*v2.x);
		}

		/// <summary>
		/// Solves seg1.s + ua*seg1.v = seg2.s + ub*seg2.v. Example: seg1 from (0,0) along (2,0),
		/// seg2 from (1,1) along (0,-2): d = -4, ua = ub = 0.5, outPos = (1,0). Parallel segments
		/// (d = 0) return false even when they overlap.
		/// </summary>
		bool Line2DCross(Segment2D seg1,Segment2D seg2,ref Vector2 outPos){
			Vector2 e   = seg2.s - seg1.s;
			float d = Vec2Cross(seg1.v, seg2.v);
			
			if (d == 0.0f) {
				return false;
			}	
					
			float s = Vec2Cross(e, seg1.v);
			float t = Vec2Cross(e, seg2.v);
			
			float ua = t / d;
			float ub = s / d;
					
			// Both parameters must lie in 0..1 with a 0.00001 margin, so touching an endpoint
			// still counts as a crossing.
			if ((ua + 0.00001f) < 0.0f || (ua - 0.00001f) > 1.0f || (ub + 0.00001f) < 0.0f || (ub - 0.00001f) > 1.0f) {
				return false;
			}
			
			outPos = seg1.s + seg1.v * ua;
			return true;
		}

		/// <summary>
		/// Builds a look-at matrix whose rows are the face axes: z along the normal, x = upVec × z,
		/// y = z × x. It maps world points into a frame with center at the origin and the face in
		/// the xy plane. upVec must not be parallel to the normal, or x and y become zero. Only the
		/// upper three rows are written, so the caller's bottom row is kept.
		/// </summary>
		void FaceMatrix(ref Matrix4x4 RotMat,Vector3 center,Vector3 normal,Vector3 upVec){
			Vector3 at = center + normal;

			Vector3 zaxis = (at - center).normalized;
			Vector3 xaxis = Vector3.Cross(upVec, zaxis).normalized;
			Vector3 yaxis = Vector3.Cross(zaxis, xaxis);
			
			RotMat[0,0] = xaxis.x;RotMat[1,0] = yaxis.x;	RotMat[2,0] = zaxis.x;
			RotMat[0,1] = xaxis.y;RotMat[1,1] = yaxis.y;	RotMat[2,1] = zaxis.y;
			RotMat[0,2] = xaxis.z;RotMat[1,2] = yaxis.z;	RotMat[2,2] = zaxis.z;
			
			// Translation is the negated projection of center on each axis, so center maps to
			// (0,0,0).
			RotMat[0,3] = -Vector3.Dot(xaxis, center);
			RotMat[1,3] = -Vector3.Dot(yaxis, center);
			RotMat[2,3] = -Vector3.Dot(zaxis, center);
			
		
		
			}

		/// <summary>
		/// The normal's sign follows the vertex order; center is the centroid.
		/// </summary>
		void FaceInfo(ref Vector3 center,ref Vector3 n,Vector3 v0,Vector3 v1,Vector3 v2){
			// 外積を使用して法線求める
			Vector3 vec1 = v1-v0;
			Vector3 vec2 = v2 - v1;
			
			n = Vector3.Cross(vec1, vec2);
			n = n.normalized;
			
			center = (v0 + v1 + v2)/3;	
		
			
		}

		/// <summary>
		/// Tests a ray against every triangle of the stored, unskinned mesh, not av.
		/// </summary>
		HitList RayHitCheck(Vector4 ray_start,Vector4 ray_dir){
			
			List<HitList> hitList = new List<HitList>();
			
			for(int i = 0, len = mesh.triangles.Length;i < len;i += 3){
				HitList na = new HitList();
				na.pos  = CheckPoly(ray_start,ray_dir,mesh.vertices[mesh.triangles[i]]
				              ,mesh.vertices[mesh.triangles[i+1]]
				              ,mesh.vertices[mesh.triangles[i+2]]);
				if(rayhit == true){
					FaceInfo(ref na.Center,ref na.Normal,mesh.vertices[mesh.triangles[i]]
					         ,mesh.vertices[mesh.triangles[i+1]]
					         ,mesh.vertices[mesh.triangles[i+2]]);
					na.idxNo = i;
					na.upVec = mesh.vertices[mesh.triangles[i]];
					na.tmp = i;
					hitList.Add(na);
				}
			}

			// The first hit in triangle order is returned, not the nearest; with no hit, w = 999
			// marks the result.
			if(hitList.Count > 0){
				return hitList[0];
			}else{
				HitList none = new HitList();
				none.pos.w = 999;
				return none;
			}

		}

		/// <summary>
		/// Steps the current drop by a fixed amount per frame and counts down life.
		/// </summary>
		void FallShot(){

			lobj[dNo].X += 0.1f;
			lobj[dNo].pos.y -= 0.05f;
				
			Matrix4x4 matrix = Matrix4x4.identity;
			matrix[0,3] = (lobj[dNo].pos).x;
			matrix[1,3] = (lobj[dNo].pos).y;
			matrix[2,3] = (lobj[dNo].pos).z;
				
			lobj[dNo].eObj.transform.position = lobj[dNo].pos;
				
			lobj[dNo].life--;
			
			// Destroy(this) removes this component, which stops updates for every drop, not just
			// this one.
			if(lobj[dNo].life < 0){
				Destroy(this);
			}
							
		}

		/// <summary>
		/// One sliding step on the current triangle. Each frame ofs is moved from the triangle's
		/// own frame to world space, then into a face frame whose y axis is world up projected onto
		/// the face, where sliding down is plain -y. The new point goes back to ofs and pos. When
		/// no edge lies below, the drop moves into the neighbor that shares the crossed edge or
		/// snaps to the lowest neighbor, and may detach into Fall.
		/// </summary>
		void TraceSurface(){

			Vector3[] vt = new Vector3[3];
			float[] tm = new float[3];

			Vector3 inPos;
			int No = lobj[dNo].idxNo;


			Vector3 tcenter = Vector3.zero;
			Vector3 tnormal = Vector3.zero;
			Matrix4x4 g = Matrix4x4.identity;

			FaceInfo(ref tcenter,ref tnormal,av[index[No]],av[index[No+1]],av[index[No+2]]);
			// This frame uses the direction from the first vertex to the center as its up, so ofs
			// follows the triangle as the mesh deforms.
			FaceMatrix(ref g,tcenter,tnormal,tcenter - av[index[No]]);

			Matrix4x4 baseMat = g;

			g = g.inverse;
			
			lobj[dNo].ofs = g.MultiplyPoint3x4(lobj[dNo].ofs);
			
			// Gravity-aligned frame for the same face; g keeps it until it is inverted below.
			FaceMatrix(ref g,tcenter,tnormal,new Vector3(0f,1f,0f));
			
			
			lobj[dNo].ofs = g.MultiplyPoint3x4(lobj[dNo].ofs);
			
			inPos = lobj[dNo].ofs;

			Vector3 hitPos = new Vector3(0f,0f,0f);
				
			int count = 0;

			float yDown = 0;

			float yOld1 = 0;
			float yOld2 = 0;
			// Casts a ray from the drop straight down 100 units in the face plane against each
			// edge; count ends as the number of edges, the entry edge included, that the ray does
			// not cross.
			for(int v = 0;v < 3;v++){
				int sep = (v+1);
					if(sep > 2)sep = 0;
				// The entry edge is not tested; its world-y ends are kept for the lineEnd check
				// and the sideways direction.
				if(v == lobj[dNo].skipP){
					count++;
					yOld1 = av[index[No + v]].y;
					yOld2 = av[index[No + sep]].y;
					yDown = av[index[No + v]].y - av[index[No + sep]].y;
				}else{
					Vector3 p1 = av[index[No + v]];
					p1 = g.MultiplyPoint3x4(p1);

					Vector3 p2 = av[index[No + sep]];
					p2 = g.MultiplyPoint3x4(p2);

					Segment2D seg1;
					seg1 = new Segment2D();
					seg1.s = new Vector2(p1.x ,p1.y);
					seg1.v = new Vector2(p2.x - p1.x ,p2.y-p1.y);
					Segment2D seg2;
					seg2 = new Segment2D();
					seg2.s =  new Vector2(inPos.x ,inPos.y);
					seg2.v = new Vector2(0,-100);

					Vector2 t1 = Vector2.zero;

					if(Line2DCross(seg1,seg2,ref t1)){
						hitPos = new Vector3(t1.x,t1.y,0);
						lobj[dNo].next = v;
						lobj[dNo].flug = true;
						lobj[dNo].oldlineP1 = No + v;
						lobj[dNo].oldlineP2 = No + sep;
						
					}else{
						count++;
					}
				}

			}


				// Averages the last speed with a slope target from 0 (flat) to 0.1 (vertical). On
				// a vertical face starting from 0: 0.05, then 0.075, nearing 0.1.
				float speed = (lobj[dNo].oldSpeed + (1-Mathf.Abs(Vector3.Dot(tnormal,Vector3.up)))/10f)/2;

				lobj[dNo].oldSpeed = speed;
				
				// count < 3 means some edge other than the entry edge lies below, so the drop can
				// still move down inside this face.
				if(count < 3)
					inPos.y -= speed;

				// Until an edge is crossed, the drop also drifts along x; yDown < 0 picks -x, and
				// with skipP = 3 yDown stays 0, giving +x.
				if(lobj[dNo].flug == false && lobj[dNo].lineEnd == false){
					if(yDown < 0){
						inPos.x -= speed;
					}else{
						inPos.x += speed;
					}
				 }
				
				// Drops any normal offset so the point stays on the face plane.
				inPos.z = 0;

			g = g.inverse;
			
			inPos = g.MultiplyPoint3x4(inPos);
			
			// Only the upper 3x3 of g is read, turning the drop's z toward the face normal; the
			// Slerp by deltaTime makes it turn gradually.
			lobj[dNo].eObj.transform.rotation = Quaternion.Slerp(lobj[dNo].eObj.transform.rotation, GetRotation(g),Time.deltaTime);

			lobj[dNo].eObj.transform.position = inPos;

			// Stores the point back in the triangle's own frame, then in world space as pos.
			g = baseMat;

			inPos = g.MultiplyPoint3x4(inPos);

			
			lobj[dNo].ofs = inPos;

			g = g.inverse;

			inPos = g.MultiplyPoint3x4(inPos);
				
			lobj[dNo].pos = inPos;
					
			g[0,3] = inPos.x;
			g[1,3] = inPos.y;
			g[2,3] = inPos.z;

			if(lobj[dNo].flug == false){
				// Example: entry edge ends at y 2 and 1 and the drop at y 0.8 gives lineEnd, as it
				// has passed the edge's lower end.
				if((yOld1 > yOld2 && yOld2 > inPos.y) || (yOld1 < yOld2 && yOld1 > inPos.y)){
					lobj[dNo].lineEnd = true;
				}else{
					lobj[dNo].lineEnd = false;
				}
			}

			// No edge below: look for the neighbor that shares the last crossed edge, in either
			// vertex order.
			if(count == 3){
				lobj[dNo].flug = false;
				lobj[dNo].skipP = 3;
				for(int i = 0;i < 3;i++){
					

					// Neighbor triangle number times three; a negative entry gives a negative lian
					// and is skipped.
					int lian = sideIndex[No + i]*3;

					if(lian > -1){
					for(int v = 0;v < 3;v++){

						int sep = (v+1);
						if(sep > 2)sep = 0;
						
						Vector3 ta = av[index[lian]];
						Vector3 tb = av[index[lian + 1]];
						Vector3 tc = av[index[lian + 2]];

						// Vertices are compared by vertex number, so the two triangles must share
						// the same vertices on that edge.
						if((index[lian+v] == index[lobj[dNo].oldlineP1] && index[lian + sep] == index[lobj[dNo].oldlineP2]) ||
						   (index[lian+v] == index[lobj[dNo].oldlineP2] && index[lian + sep] == index[lobj[dNo].oldlineP1])){

							// The shared edge becomes the new entry edge, and ofs is rebuilt from
							// the world pos in the new face's frame.
							No = lian;
							lobj[dNo].skipP = v;

								FaceInfo(ref tcenter,ref tnormal,av[index[lian]],av[index[lian+1]],av[index[lian+2]]);
								FaceMatrix(ref g,tcenter,tnormal,tcenter - av[index[No]]);

								lobj[dNo].ofs = g.MultiplyPoint3x4(lobj[dNo].pos);

							break;
						}
					}
					}
					if(lobj[dNo].skipP < 3)
						break;
				}
			
			// No neighbor shares the edge, or the drop ran past the entry edge: fall back to the
			// neighbor with the lowest center.
			if(lobj[dNo].skipP == 3 || lobj[dNo].lineEnd == true){
				Vector3[] tcy = new Vector3[3];
				Vector3[] tny = new Vector3[3];
				for(int i = 0;i < 3;i++){
					tcy[i] = Vector3.zero;
					tnormal = Vector3.zero;
					
					int lian = sideIndex[No + i]*3;

					if(lian > -1){
					FaceInfo(ref tcy[i],ref tny[i],av[index[lian]],av[index[lian+1]],av[index[lian+2]]);
					}else{
						// A missing neighbor gets a very high center so it is never the lowest.
						tcy[i] = new Vector3(0,99999,0);
					}
				}

				// Picks the smallest of three; ties fall back to entry 0.
				int ma = 0;
				if(tcy[0].y > tcy[1].y && tcy[2].y > tcy[1].y){
					ma = 1;
				}else if(tcy[0].y > tcy[2].y && tcy[1].y > tcy[2].y){
					ma = 2;
				}

				No = sideIndex[No + ma]*3;

				float[] far = new float[3];

				// Same smallest-of-three rule, here choosing the corner nearest the drop, where it
				// is placed.
				for(int i = 0;i < 3;i++){
					far[i] = Vector3.Distance(av[index[No + i]],lobj[dNo].pos);
				}
				ma = 0;
				if(far[0] > far[1] && far[2] > far[1]){
					ma = 1;
				}else if(far[0] > far[2] && far[1] > far[2]){
					ma = 2;
				}

				FaceInfo(ref tcy[ma],ref tny[ma],av[index[No]]
				         ,av[index[No + 1]],av[index[No + 2]]);
				FaceMatrix(ref g,tcy[ma],tny[ma],
				           	tcy[ma] - av[index[No]]);

				lobj[dNo].ofs = g.MultiplyPoint3x4(av[index[No + ma]]);
				lobj[dNo].lineEnd = false;

				// lineOut only grows in this fallback branch, so after more than one second of
				// such jumps the drop detaches and falls.
				if(lobj[dNo].lineOut > 1f){
					lobj[dNo].lineOut = 0;
					
					lobj[dNo].axis = new Vector3(0,-1,0);
					lobj[dNo].Func = new Delegater(Fall);
				}
				lobj[dNo].lineOut += Time.deltaTime;

			}
		}
			// Stores the possibly changed triangle for the next frame.
			lobj[dNo].idxNo = No;
				
		}

		/// <summary>
		/// Moves the drop by axis every frame, not scaled by time; axis (0,-1,0) is one unit per
		/// frame.
		/// </summary>
		void Fall(){

			lobj[dNo].eObj.transform.position += (lobj[dNo].axis);

			Matrix4x4 matrix = Matrix4x4.identity;
			matrix[0,3] = transform.position.x;
			matrix[1,3] = transform.position.y;
			matrix[2,3] = transform.position.z;

			// Once below world y = 0 the drop is placed again on the next frame.
			if(lobj[dNo].eObj.transform.position.y < 0){
				lobj[dNo].Func = new Delegater(RdmSet);
			}

		}

		/// <summary>
		/// Scales the drop up from zero by elapsed time; after about one second it starts sliding
		/// with lineOut reset to 0.
		/// </summary>
		void SetStart(){
			float r = lobj[dNo].lineOut;

			lobj[dNo].eObj.transform.localScale = new Vector3(r,r,r);

			if(lobj[dNo].lineOut > 1){
				lobj[dNo].lineOut = 0;
				lobj[dNo].Func = new Delegater(TraceSurface);
			}else{
				lobj[dNo].lineOut += Time.deltaTime;
			}
		
		}

		/// <summary>
		/// Places the current drop on a random triangle's plane and starts its grow-in.
		/// </summary>
		void RdmSet(){

			Vector3 tcenter = Vector3.zero;
			Vector3 tnormal = Vector3.zero;

			lobj[dNo].axis = new Vector3(0,1,0);

			// Random.Range with ints excludes the upper bound, so this is a valid triangle number
			// times three.
			lobj[dNo].idxNo = UnityEngine.Random.Range(0,index.Length/3)*3;

			FaceInfo(ref tcenter,ref tnormal,av[index[lobj[dNo].idxNo]]
			         ,av[index[lobj[dNo].idxNo + 1]],av[index[lobj[dNo].idxNo + 2]]);
			
			lobj[dNo].axis = tnormal;
			
			lobj[dNo].pos = new Vector3(0,1,0f);
			lobj[dNo].ofs = tcenter
			                	+ new Vector3(UnityEngine.Random.Range(-5.0f,5.0f)
				              		,UnityEngine.Random.Range(-5.0f,5.0f)
				              		,UnityEngine.Random.Range(-5.0f,5.0f));

			lobj[dNo].X = 0;
			lobj[dNo].flug = false;
			lobj[dNo].next = 0;
			lobj[dNo].oldlineP1 = 0;
			lobj[dNo].oldlineP2 = 0;
			// A new face has no entry edge, and speed starts again from rest.
			lobj[dNo].skipP = 3;
			lobj[dNo].oldSpeed = 0;
			lobj[dNo].Func = new Delegater(SetStart);

			Matrix4x4 g = Matrix4x4.identity;
			FaceMatrix(ref g,tcenter,tnormal,new Vector3(0f,1f,0f));


			// The inverse of the view matrix holds the face axes as columns, giving a rotation
			// with z along the normal and y as up projected onto the face.
			lobj[dNo].eObj.transform.rotation = GetRotation(g.inverse);

			FaceMatrix(ref g,tcenter,tnormal,tcenter - av[index[lobj[dNo].idxNo]]);

			// In the face's own frame, z = 0 projects the random point onto the face plane; it may
			// still lie outside the triangle.
			lobj[dNo].ofs = g.MultiplyPoint3x4(lobj[dNo].ofs);
			
			lobj[dNo].ofs.z = 0;
			
			lobj[dNo].eObj.transform.position = g.inverse.MultiplyPoint3x4(lobj[dNo].ofs);



		}

		/// <summary>
		/// IndexList holds triangle numbers, not index offsets. This path skips the grow-in state.
		/// An empty list places none.
		/// </summary>
		void HitRdmSet(List<int> IndexList){

			// Instantiates a new emittObj for each drop; the list is not consumed, so several
			// drops may pick the same triangle.
			for(dNo = 0;dNo < value && IndexList.Count > 0; dNo++){
				lobj[dNo].eObj = Instantiate(emittObj,Vector3.zero,Quaternion.identity) as GameObject;
				
				Vector3 tcenter = Vector3.zero;
				Vector3 tnormal = Vector3.zero;
				
				lobj[dNo].axis = new Vector3(0,1,0);
				
				int rdata = UnityEngine.Random.Range(0,IndexList.Count);

				lobj[dNo].idxNo = IndexList[rdata]*3;
				
				FaceInfo(ref tcenter,ref tnormal
				         ,av[index[lobj[dNo].idxNo]],av[index[lobj[dNo].idxNo + 1]],av[index[lobj[dNo].idxNo + 2]]);
				
				lobj[dNo].axis = tnormal;
				
				lobj[dNo].pos = new Vector3(0,1,0f);
				lobj[dNo].ofs = tcenter
				                	+ new Vector3(UnityEngine.Random.Range(-5.0f,5.0f),
				              		UnityEngine.Random.Range(-5.0f,5.0f),
				              		UnityEngine.Random.Range(-5.0f,5.0f));
				
				lobj[dNo].X = 0;
				lobj[dNo].flug = false;
				lobj[dNo].next = 0;
				lobj[dNo].oldlineP1 = 0;
				lobj[dNo].oldlineP2 = 0;
				lobj[dNo].skipP = 3;
				lobj[dNo].lineEnd = false;
				lobj[dNo].oldSpeed = 0;
				lobj[dNo].lineOut = 0;
				lobj[dNo].Func = new Delegater(TraceSurface);
				
				Matrix4x4 g = Matrix4x4.identity;
				FaceMatrix(ref g,tcenter,tnormal,new Vector3(0f,1f,0f));
				
				
				lobj[dNo].eObj.transform.rotation = GetRotation(g.inverse);
				
				FaceMatrix(ref g,tcenter,tnormal,tcenter - av[index[lobj[dNo].idxNo]]);
				
				lobj[dNo].ofs = g.MultiplyPoint3x4(lobj[dNo].ofs);
				
				lobj[dNo].ofs.z = 0;
				
				lobj[dNo].eObj.transform.position = g.inverse.MultiplyPoint3x4(lobj[dNo].ofs);
			}

		}

		/// <summary>
		/// Takes a triangle offset (triangle number times three) and draws its neighbors in red and
		/// the triangle in white, using the stored, unskinned vertices as positions.
		/// </summary>
		void DrawSideIndex(int index){
			for(int i = 0;i < 3;i++){
			int plus = sideIndex[index + i];
			if(plus > -1){
				Vector3 ta = mesh.vertices[mesh.triangles[plus*3]];
				Vector3 tb = mesh.vertices[mesh.triangles[plus*3+1]];
				Vector3 tc = mesh.vertices[mesh.triangles[plus*3+2]];
					
					Debug.DrawLine(ta,tb,Color.red);
					Debug.DrawLine(tb,tc,Color.red);
					Debug.DrawLine(tc,ta,Color.red);
			}
			
			}
				Vector3 c = mesh.vertices[mesh.triangles[index]];
				Vector3 d = mesh.vertices[mesh.triangles[index+1]];
				Vector3 f = mesh.vertices[mesh.triangles[index+2]];

					Debug.DrawLine(c,d,Color.white);
					Debug.DrawLine(d,f,Color.white);
					Debug.DrawLine(f,c,Color.white);


		}

		/// <summary>
		/// Sends the current drop into Fall; since Fall moves the object by axis each frame, inaxis
		/// (0,-20,0) gives one unit per frame.
		/// </summary>
		void Shot(Vector3 inpos,Vector3 inaxis){
			
			lobj[dNo].Func = new Delegater(Fall);
			lobj[dNo].pos = inpos;
			lobj[dNo].pos.y -= 2;
			
			lobj[dNo].axis = inaxis/20;
			
			lobj[dNo].life = 20;
			
		}

		/// <summary>
		/// Packs the GetHitPos result as (hit point, ray parameter); on a miss xyz is zero, and w
		/// still holds t unless t was never reached.
		/// </summary>
		Vector4 CheckPoly(Vector4 r1, Vector4 r2, Vector3 x1, Vector3 x2, Vector3 x3) {
		
			rayhit = GetHitPos(r1,r2, x1, x2, x3);
			
			Vector4 ans = new Vector4(outPos.x, outPos.y, outPos.z, dist);
			return ans;
		
		}

		/// <summary>
		/// Ray–triangle test: intersect the ray with the triangle's plane, then check the point
		/// against each edge.
		/// </summary>
		bool GetHitPos(Vector3 x,Vector3 v, Vector3 v0, Vector3 v1, Vector3 v2) {
			dist = -1;
			Vector3 d1, d2, d3, normal;

			// 【3】
			// v0,v1,v2を xyz 空間であらわしているので
			// 2つのベクトル d1 (= v1-v0) d2(= v2-v0) を求め
			// 外積で法線ベクトルを求める
			d1     = v1 - v0;
			d2     = v2 - v0;

			// 外積
			normal = Vector3.Cross(d2, d1);
			// 値を正規化：値を小さくする
			normal = normal.normalized;

			// レイと法線ベクトル算出で衝突判定
			d1  = v0 - x;

			// d1 と normal の内積
			float d2dotnormal = Vector3.Dot(d1, normal);

			// x, vから始まるレイベクトルと normal の内積
			float vdotnormal  = Vector3.Dot(v, normal);

			// If the ray lies parallel to the plane, vdotnormal is zero.
			float t = d2dotnormal / vdotnormal;
			dist = t;

			// 【5】
			outPos.x = 0;
			outPos.y = 0;
			outPos.z = 0;

			// tが 0.0未満なら平面の裏側に交点があるので交差していない
			if (t < 0.0f) return false;
			

			// Each edge test compares against a normal built from the same vertices, so either
			// winding works, and points on an edge count as inside.
			Vector3 p  = x + t * v;

			// レイが当たった点が 三角形ポリゴンの内側にあるか判定
			// (ポリゴンとポリゴンの各辺のベクトルとの外積と
			// ポリゴンの法線ベクトルとの内積をとる)
			// 3辺各辺すべてで判定をとり、結果で負の値が一つでもあったら内側に
			// なかったと判断する

			// p,v0通る線分とv0,v1の線分の外積
			d1 = p  - v0;
			d2 = v1 - v0;
			d3 = Vector3.Cross(d1, d2);

			// 今回求めた外積と法線との内積が負の数がどうか
			if (Vector3.Dot(d3, normal) < 0.0f) return false;


			// p,v1通る線分とv1,v2の線分の外積
			d1 = p  - v1;
			d2 = v2 - v1;
			d3 = Vector3.Cross(d1, d2);

			// 今回求めた外積と法線ベクトルとの内積が負の値かどうか
			if (Vector3.Dot(d3, normal) < 0.0f) return false;
			

			// p,v2通る線分とv2,v0の線分の外積
			d1 = p  - v2;
			d2 = v0 - v2;
			d3 = Vector3.Cross(d1, d2);

			// 今回求めた外積と法線ベクトルとの内積が負の値かどうか
			if (Vector3.Dot(d3, normal) < 0.0f) return false;

			// すべてのケースで判定が負になっていないので
			// 衝突している
		
			outPos.x = p.x;
			outPos.y = p.y;
			outPos.z = p.z;

		
			return true;

		}

		/// <summary>
		/// Applies a matrix's rotation and translation to a transform; scale is ignored.
		/// </summary>
		public void FromMatrix4x4(Transform transform, Matrix4x4 matrix) {

		      transform.rotation = GetRotation(matrix);

			transform.position = GetPosition(matrix);
			
		}


		/// <summary>
		/// Converts the upper 3x3 to a quaternion using the trace; it needs 1 + trace &gt; 0, and
		/// the identity gives (0,0,0,1).
		/// </summary>
		public Quaternion GetRotation(Matrix4x4 matrix) {
			float qw = Mathf.Sqrt(1f + matrix.m00 + matrix.m11 + matrix.m22) / 2;
			float w = 4 * qw;
			float qx = (matrix.m21 - matrix.m12) / w;
			float qy = (matrix.m02 - matrix.m20) / w;
			float qz = (matrix.m10 - matrix.m01) / w;

			return new Quaternion(qx, qy, qz, qw);
		}
		
		/// <summary>
		/// Reads the translation column.
		/// </summary>
		public Vector3 GetPosition(Matrix4x4 matrix) {
			float x = matrix.m03;
			float y = matrix.m13;
			float z = matrix.m23;

			return new Vector3(x, y, z);
		}
		
		/// <summary>
		/// Returns the length of each column (basis vector) of the upper 3x3.
		/// </summary>
		public Vector3 GetScale(Matrix4x4 m) {
			var x = Mathf.Sqrt(m.m00 * m.m00 + m.m10 * m.m10 + m.m20 * m.m20);
			var y = Mathf.Sqrt(m.m01 * m.m01 + m.m11 * m.m11 + m.m21 * m.m21);
			var z = Mathf.Sqrt(m.m02 * m.m02 + m.m12 * m.m12 + m.m22 * m.m22);
			
			return new Vector3(x, y, z);
		}




}
