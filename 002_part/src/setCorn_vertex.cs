using UnityEngine;

/// <summary>
/// A stage's corn base: one map digit per vertex of its mesh, a corn for each non-zero digit.
/// </summary>
public class setCorn_vertex : MonoBehaviour {
	public GameObject corn;
	public int[] map;
	public bool AdsMode;
	public float jumpSpeed = 5f;

	public void SetCorn(){
		Vector3[] v = GetComponent<MeshFilter>().sharedMesh.vertices;
		for(int i = 0; i < map.Length; i++){
			if(map[i] != 0){
				GameObject c = Instantiate(corn) as GameObject;
				c.transform.parent = transform;
				c.transform.localPosition = v[i];
			}
		}
	}

	/// <summary>
	/// Sent by TouchCorn: every corn moved to layer "sin" jumps.
	/// </summary>
	void cornJump(){
		int sin = LayerMask.NameToLayer("sin");
		foreach(Transform child in transform){
			if(child.gameObject.layer == sin){
				child.GetComponent<Rigidbody>().velocity = Vector3.up * jumpSpeed;
			}
		}
	}
}
