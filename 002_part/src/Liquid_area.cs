using UnityEngine;
using System.Collections.Generic; 

public class Liquid_area : MonoBehaviour {


		private Vector3[] av = new Vector3[0];
		private Mesh mesh;
		public GameObject MeshObj;
		public List<int> areaIndex;
		public GameObject LiquidManageObj;

	// Use this for initialization
	void Start () {

		SkinnedMeshRenderer smr = MeshObj.GetComponent<SkinnedMeshRenderer> ();
		mesh = smr.sharedMesh;
		av = mesh.vertices;

		// Collects triangle numbers whose centroid, taken to world space, lies within half the x
		// scale of this object's world position.
		areaIndex = new List<int>();
		int[] index = mesh.triangles;
		for (int i = 0; i < index.Length; i += 3)
        {
			Vector3 midp = (av [index [i]] + av [index [i+1]] + av [index [i+2]]) / 3;
			if (Vector3.Distance (MeshObj.transform.TransformPoint (midp), transform.position) < transform.localScale.x/2) {
				areaIndex.Add (i/3);
			}
		}
	}
	//当碰撞体进入触发器的时候执行 

	 void OnTriggerEnter(Collider other) 
	{ 
		// Sends triangle numbers, not index offsets.
		LiquidManageObj.SendMessage("HitRdmSet",areaIndex);
		//打印碰撞体进入的时间 
		Debug.Log (Time.time + "hit!"); 
	} 
}
