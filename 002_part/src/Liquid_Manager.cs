using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Skins the mesh on the CPU into av every frame and spawns drops that share that array.
/// </summary>
public class Liquid_Manager : MonoBehaviour {
	public GameObject emittObj;
	private class Bone
	{
		internal Transform bone;
		internal float weight;
		internal Vector3 delta;
	}

	private List<List<Bone>> allBones = new List<List<Bone>>();
	private Vector3[] av = new Vector3[0];
	public int[] sideIndex;
	private Mesh mesh;
	public GameObject MeshObj;
	private int[] index;
	public int value = 10;
	// Use this for initialization
	void Start () {

		SkinnedMeshRenderer smr = MeshObj.GetComponent<SkinnedMeshRenderer> ();
		mesh = smr.sharedMesh;
		SideIndex si = MeshObj.GetComponent<SideIndex> ();
		sideIndex = si.sideIndex;

		av = new Vector3[mesh.vertices.Length];

		index = mesh.triangles;
		// Only the first two bone influences are kept, their weights scaled to sum to one; zero
		// weights are skipped.
		for(int noCp=0;noCp<mesh.vertexCount;noCp++)
		{
			Vector3 vectex_ = mesh.vertices[noCp];
			vectex_ = MeshObj.transform.TransformPoint(vectex_);
			BoneWeight boneweight_=mesh.boneWeights[noCp];
			int[] indexs_ = {
				boneweight_.boneIndex0,
				boneweight_.boneIndex1
			};
			float[] weights = {
				boneweight_.weight0,
				boneweight_.weight1
			};
			
			var Bones = new List<Bone>();
			allBones.Add(Bones);
			for(int noW=0;noW<2;noW++)
			{
				if(weights[noW]>0)
				{
					var bone = new Bone();
					Bones.Add(bone);
					bone.bone = smr.bones[indexs_[noW]];
					bone.weight = weights[noW] / (weights[0] + weights[1]);
					// The vertex in the bone's local space at start, so TransformPoint later
					// follows the bone's motion.
					bone.delta=bone.bone.InverseTransformPoint(vectex_);
				}
			}
		}
		Debug.Log("ALLBONES"+allBones.Count+"/"+mesh.vertices.Length);
		// The first drop is placed on the skinned vertex positions, so av is filled first.
		nowMesh ();
		RdmSet (1);
	}

	// Update is called once per frame
	void Update ()
	{
		nowMesh ();
	}

	void NoFunc () {}

	void nowMesh ()
	{
		for(int no=0;no<mesh.vertexCount;no++)
		{
			List<Bone> Bones = allBones[no];
			// Cleared before the weighted sum is accumulated.
			av[no] = Vector3.zero;
			foreach(var bone in Bones) {
				av[no] += bone.bone.TransformPoint(bone.delta) * bone.weight;
			}
		}
	}


	void RdmSet (int count)
	{
		for (int i = 0; i < count; i++) {
			GameObject testobj = Instantiate (emittObj, Vector3.zero, Quaternion.identity) as GameObject;
			LiquidObj lObj = testobj.GetComponent<LiquidObj> ();
			lObj.idxNo = UnityEngine.Random.Range (0, index.Length / 3) * 3;
			float size = UnityEngine.Random.Range (-0.5f, 1f) + 1f;
			lObj.index = mesh.triangles;
			lObj.av = av;
			lObj.sideIndex = sideIndex;
			lObj.SendMessage ("RdmSet");
		}
	}
	/// <summary>
	/// Spawns value drops on random triangles from IndexList, multiplied by 3 to get index offsets.
	/// An empty list spawns none.
	/// </summary>
	void HitRdmSet (List<int> IndexList)
	{
		for (int i = 0; i < value && IndexList.Count > 0; i++) {
			GameObject testobj = Instantiate (emittObj, Vector3.zero, Quaternion.identity) as GameObject;
			LiquidObj lObj = testobj.GetComponent<LiquidObj> ();
			int setno = UnityEngine.Random.Range (0, IndexList.Count);
			lObj.idxNo = IndexList[setno] * 3;
			float size = UnityEngine.Random.Range (-0.5f, 1f) + 1f;
			lObj.index = mesh.triangles;
			lObj.av = av;
			lObj.sideIndex = sideIndex;
			// size is in [0.5, 2).
			lObj.SendMessage ("HitRdmSet",size);
		}
	}
}
