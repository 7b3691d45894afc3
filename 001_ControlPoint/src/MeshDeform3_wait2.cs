/*
 * Deforms the mesh so each vertex follows the bone objects by per-vertex weights. Awake stores the
 * rest vertex positions, hides each bone's renderer and records each bone's rest transform
 * relative to this object. It then gives every vertex the bones whose weight is above zero, taken
 * from a texture's red channel or a distance falloff, and rescales weights that sum past 1. Update
 * moves each vertex by the weighted offsets of its bones and writes the result back to the mesh.
 */
using System;

using UnityEngine;

[Serializable]
public class MeshDeform3_wait2 : MonoBehaviour
{
	private int targetCount;

	private Mesh mesh;

	private Vector3[] actvertices;

	private float[] cpx;

	private float[] cpy;

	private float[] cpz;

	private Matrix4x4[] holdMat;

	private Matrix4x4 baseMat;

	public dammyBone[] bone;

	public wait[] meshwait;

	public virtual void Awake()
	{
		mesh = GetComponent<MeshFilter>().mesh;
		actvertices = mesh.vertices;
		cpx = new float[mesh.vertices.Length];
		cpy = new float[mesh.vertices.Length];
		cpz = new float[mesh.vertices.Length];
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			cpx[i] = mesh.vertices[i].x;
			cpy[i] = mesh.vertices[i].y;
			cpz[i] = mesh.vertices[i].z;
		}
		targetCount = bone.Length;
		baseMat = transform.localToWorldMatrix;
		holdMat = new Matrix4x4[targetCount];
		for (int i = 0; i < targetCount; i++)
		{
			bone[i].targetObject.GetComponent<Renderer>().enabled = false;
			// Maps this object's local space into the bone's local space at rest; Update compares
			// this with the bone's current transform to find how far the bone has moved.
			holdMat[i] = bone[i].targetObject.transform.worldToLocalMatrix * transform.worldToLocalMatrix.inverse;
		}
		meshwait = new wait[mesh.vertices.Length];
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			meshwait[i] = new wait();
			meshwait[i].count = 0;
		}
		float dist = 0f;
		for (int j = 0; j < targetCount; j++)
		{
			for (int i = 0; i < mesh.vertices.Length; i++)
			{
				float weight = 0f;
				if (bone[j].weightMap == null)
				{
					Vector3 worldPos = new Vector3(cpx[i], cpy[i], cpz[i]);
					worldPos = baseMat.MultiplyPoint3x4(worldPos);
					dist = Vector3.Distance(worldPos, bone[j].targetObject.transform.position);
					weight = distMake(j, dist);
				}
				else
				{
					// Samples the texel at the vertex UV scaled to the last pixel index, so a UV
					// of 1 reads the last column or row.
					Color pixel = bone[j].weightMap.GetPixel((int)(mesh.uv[i].x * (bone[j].weightMap.width - 1)), (int)(mesh.uv[i].y * (bone[j].weightMap.height - 1)));
					weight = pixel.r;
					print(i + "//" + weight);
				}
				if (!(weight <= 0f))
				{
					meshwait[i].bone.Add(j);
					if (!(dist <= 1f))
					{
						dist = 1f;
					}
					meshwait[i].m.Add(weight);
					meshwait[i].count = meshwait[i].count + 1;
				}
			}
		}
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			if (meshwait[i].count <= 1)
			{
				continue;
			}
			float sum = 0f;
			for (int j = 0; j < meshwait[i].count; j++)
			{
				sum += meshwait[i].m[j];
			}
			for (int j = 0; j < meshwait[i].count; j++)
			{
				// Only sums above 1 are rescaled, e.g. 0.8 and 0.6 become about 0.57 and 0.43;
				// smaller sums are left as they are.
				if (!(sum <= 1f))
				{
					meshwait[i].m[j] = meshwait[i].m[j] / sum;
				}
			}
		}
	}

	public virtual void Update()
	{
		baseMat = transform.worldToLocalMatrix.inverse;
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			Vector3 restPos = new Vector3(cpx[i], cpy[i], cpz[i]);
			Vector3 moved = new Vector3(0f, 0f, 0f);
			for (int j = 0; j < meshwait[i].count; j++)
			{
				int index = meshwait[i].bone[j];
				Vector3 bonePoint = holdMat[index].MultiplyPoint3x4(restPos);
				Matrix4x4 boneMat = bone[index].targetObject.transform.worldToLocalMatrix * baseMat;
				// Taking the rest point through the bone's rest and current transforms gives its
				// rigidly moved position; subtracting the rest point leaves the offset, which
				// SmoothStep scales by the weight, full at 1 and none at 0.
				Vector3 offset = boneMat.inverse.MultiplyPoint3x4(bonePoint);
				offset -= restPos;
				offset = new Vector3(Mathf.SmoothStep(0f, offset.x, meshwait[i].m[j]), Mathf.SmoothStep(0f, offset.y, meshwait[i].m[j]), Mathf.SmoothStep(0f, offset.z, meshwait[i].m[j]));
				moved += offset;
			}
			moved += new Vector3(cpx[i], cpy[i], cpz[i]);
			actvertices[i] = moved;
		}
		mesh.vertices = actvertices;
	}

	/// <summary>
	/// Weight is 1 within percent of the bone's x scale, then falls linearly to 0 over the rest of
	/// that scale; with scale 2 and percent 0.5, distance 1.5 gives 0.5, and past 2 the weight
	/// turns negative and the bone is skipped.
	/// </summary>
	public virtual float distMake(int j, float dist2)
	{
		Vector3 lossyScale = bone[j].targetObject.transform.lossyScale;
		Vector3 inner = Vector3.Lerp(Vector3.zero, lossyScale, bone[j].percent);
		Vector3 over = new Vector3(dist2, dist2, dist2);
		lossyScale -= inner;
		over -= inner;
		if (!(over.x >= 0f))
		{
			over.x = 0f;
		}
		if (!(over.y >= 0f))
		{
			over.y = 0f;
		}
		if (!(over.z >= 0f))
		{
			over.z = 0f;
		}
		return 1f - over.x / lossyScale.x;
	}
}
