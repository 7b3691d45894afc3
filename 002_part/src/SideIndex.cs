using UnityEngine;

/// <summary>
/// For each triangle corner i, the triangle that shares the edge from corner i to the next corner,
/// or -1.
/// </summary>
public class SideIndex : MonoBehaviour {
	public int[] sideIndex;

	void Awake(){
		int[] t = GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles;
		sideIndex = new int[t.Length];
		for(int i = 0; i < t.Length; i++){
			int a = t[i];
			int b = t[i / 3 * 3 + (i + 1) % 3];
			sideIndex[i] = -1;
			for(int j = 0; j < t.Length; j++){
				int c = t[j];
				int d = t[j / 3 * 3 + (j + 1) % 3];
				if(j / 3 != i / 3 && ((a == c && b == d) || (a == d && b == c))){
					sideIndex[i] = j / 3;
					break;
				}
			}
		}
	}
}
