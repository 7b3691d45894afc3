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
		// Each access to mesh.vertices returns a new copy, so the rest-pose positions are cached
		// once in cpx/cpy/cpz and never changed afterwards.
		mesh = ((Component)this).GetComponent<MeshFilter>().mesh;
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
		baseMat = ((Component)this).transform.localToWorldMatrix;
		// holdMat stores, per bone, the rest-pose map from this object's local space into the
		// bone's local space; Update maps back through the bone's current matrix to get the moved
		// vertex.
		holdMat = new Matrix4x4[targetCount];
		for (int i = 0; i < targetCount; i++)
		{
			bone[i].targetObject.GetComponent<Renderer>().enabled = false;
			holdMat[i] = bone[i].targetObject.transform.worldToLocalMatrix * ((Component)this).transform.worldToLocalMatrix.inverse;
		}
		meshwait = new wait[mesh.vertices.Length];
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			meshwait[i] = new wait();
			meshwait[i].count = 0;
		}
		float num2 = default(float);
		for (int j = 0; j < targetCount; j++)
		{
			for (int i = 0; i < mesh.vertices.Length; i++)
			{
				float num = default(float);
				// Without a weight map the weight falls off with world distance from the bone;
				// with one, the red channel at the vertex UV is the weight.
				if (bone[j].weightMap == null)
				{
					Vector3 vector = new Vector3(cpx[i], cpy[i], cpz[i]);
					vector = baseMat.MultiplyPoint3x4(vector);
					num2 = Vector3.Distance(vector, bone[j].targetObject.transform.position);
					num = distMake(j, num2);
				}
				else
				{
					// UV is scaled by size minus one, so UV 1.0 lands on the last pixel instead of
					// one past it.
					Color pixel = bone[j].weightMap.GetPixel((int)(mesh.uv[i].x * (float)(((Texture)bone[j].weightMap).width - 1)), (int)(mesh.uv[i].y * (float)(((Texture)bone[j].weightMap).height - 1)));
					num = pixel.r;
					print(i + "//" + num);
				}
				// Only bones with a weight above zero are kept for a vertex, so a vertex with no
				// influencing bone stays at rest.
				if (!(num <= 0f))
				{
					meshwait[i].bone.Add(j);
					if (!(num2 <= 1f))
					{
						num2 = 1f;
					}
					meshwait[i].m.Add(num);
					meshwait[i].count = meshwait[i].count + 1;
				}
			}
		}
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			// Weights are divided by their sum only when the sum exceeds 1; for example 0.8 and
			// 0.6 become about 0.57 and 0.43, while 0.3 and 0.2 stay as they are.
			if (meshwait[i].count <= 1)
			{
				continue;
			}
			float num3 = 0f;
			for (int j = 0; j < meshwait[i].count; j++)
			{
				num3 += meshwait[i].m[j];
			}
			for (int j = 0; j < meshwait[i].count; j++)
			{
				if (!(num3 <= 1f))
				{
					meshwait[i].m[j] = meshwait[i].m[j] / num3;
				}
			}
		}
	}

	public virtual void Update()
	{
		// The base matrix is rebuilt each frame so moving this object does not itself count as
		// bone motion.
		baseMat = ((Component)this).transform.worldToLocalMatrix.inverse;
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			Vector3 vector = new Vector3(cpx[i], cpy[i], cpz[i]);
			Vector3 a = new Vector3(0f, 0f, 0f);
			for (int j = 0; j < meshwait[i].count; j++)
			{
				int index = meshwait[i].bone[j];
				Vector3 point = holdMat[index].MultiplyPoint3x4(vector);
				Matrix4x4 rhs = bone[index].targetObject.transform.worldToLocalMatrix * baseMat;
				Vector3 vector2 = rhs.inverse.MultiplyPoint3x4(point);
				vector2 -= vector;
				// SmoothStep eases each bone's offset by its weight instead of scaling it
				// linearly; a weight of 1 gives the full offset and 0 gives none.
				vector2 = new Vector3(Mathf.SmoothStep(0f, vector2.x, meshwait[i].m[j]), Mathf.SmoothStep(0f, vector2.y, meshwait[i].m[j]), Mathf.SmoothStep(0f, vector2.z, meshwait[i].m[j]));
				a += vector2;
			}
			a += new Vector3(cpx[i], cpy[i], cpz[i]);
			actvertices[i] = a;
		}
		mesh.vertices = actvertices;
	}

	/// <summary>
	/// With scale 2 on x and percent 0.5, inner radius is 1: distance 1 gives 1, distance 2 gives
	/// 0.5, distance 3 gives 0; beyond that the result goes negative and the bone is skipped. Only
	/// the x axis sets the result.
	/// </summary>
	public virtual float distMake(int j, float dist2)
	{
		Vector3 lossyScale = bone[j].targetObject.transform.lossyScale;
		Vector3 vector = Vector3.Lerp(Vector3.zero, lossyScale, bone[j].percent);
		Vector3 vector2 = new Vector3(dist2, dist2, dist2);
		lossyScale -= vector;
		vector2 -= vector;
		if (!(vector2.x >= 0f))
		{
			vector2.x = 0f;
		}
		if (!(vector2.y >= 0f))
		{
			vector2.y = 0f;
		}
		if (!(vector2.z >= 0f))
		{
			vector2.z = 0f;
		}
		return 1f - vector2.x / lossyScale.x;
	}
}
