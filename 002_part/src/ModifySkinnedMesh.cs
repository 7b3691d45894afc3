using UnityEngine;

public class ModifySkinnedMesh : MonoBehaviour {

	//# SkinnedMeshRenderer
	public SkinnedMeshRenderer meshRenderer;

	//# mesh
	public Mesh mesh;

	/// <summary>
	/// Start snapshot. Each frame rebuilds from it, so the inflation never accumulates.
	/// </summary>
	private Vector3[] baseVerts;
	public float fat = 1.0f;

	// Use this for initialization
	void Start () {
		//メッシュを呼び出し
		//Calling the mesh
		mesh = (Mesh)Instantiate (meshRenderer.sharedMesh);

		//メッシュを割り当て
		//Allocate the mesh
		meshRenderer.sharedMesh = mesh;

		//メッシュの頂点取得
		//Get the vertex mesh
		baseVerts = mesh.vertices;
	}

	// Update is called once per frame
	void Update () {
		// メッシュ変形
		UpdateSkinnedMesh ();
	}
	void UpdateSkinnedMesh()
	{
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		
		for(int k = 0; k < vertices.Length; k++)
		{

			// Base vertex pushed along its normal by fat. Normal (0,1,0) with fat 1 moves y up by
			// 1; fat 0 restores the original.
			vertices[k] = baseVerts[k]+(new Vector3(normals[k].x*fat,normals[k].y*fat,normals[k].z*fat));
		}
		
		// Normals are not recomputed after the write.
		mesh.vertices = vertices;
		
	}
}
