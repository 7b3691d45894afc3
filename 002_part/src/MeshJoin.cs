/*
 * Holds plain data for a skinned model: a vertex with per-influence weight and index arrays, pose
 * limits, weight groups, face groups, textures, and a Model that aggregates them in lists. The
 * Group, Tex and Model constructors create their lists empty, so callers can add entries straight
 * away. Their finalizers clear some of those lists when the instances are collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct ORIGINAL_VERTEX
{
	public Vector3 Pos;
	public Vector3 t;
	public Vector3 b;
	public Vector3 Normal;
	public Vector2 UV;
	public float[] Weight;
	public int[] Index;


	/// <summary>
	/// Weight and Index stay null in a new struct until set allocates compo entries in each.
	/// </summary>
	public void set(int compo)
	{
		Weight = new float[compo];
		Index = new int[compo];

	}
};

[System.Serializable]
public class amPose
{
	public Transform linkObj;
	public string Name;
	public bool Type;
	public float maxValue;
	public float minValue;
	public float nowValue;
	public Actions Relation;
};

public class WeightUGroup{
	public string Name;
	public int GNo;
	public int BoneNo;
	public int pntBoneNo;
	public string BoneName;
	public Vector3 top;
	public Vector3 botom;
	public float maxdist;
}

public class WeightGroup{
	public string Name;
	public int GNo;
	public int BoneNo;
	public int pntBoneNo;
	public string BoneName;
	public float topsize;
	public float botomsize;
	public float maxdist;
	public int type;
}

public class Group
{

	/// <summary>
	/// tex starts at -1 while tex2 to tex4 keep 0; Index, mat and the centre fields are left at
	/// their defaults.
	/// </summary>
	public Group ()
	{
		Name = null;
		GroupColor = false;
		tex = -1;
		this.CpNo = new List<int> ();
		this.IdxNo = new List<int> ();

		this.par = new List<float> ();
		this.dist = new List<float> ();
		this.upar = new List<float> ();
		this.tmppos = new List<Vector3> ();
	}

	/// <summary>
	/// Runs only when the garbage collector finalizes the instance, never at a known time.
	/// </summary>
	~Group ()
	{
		this.CpNo.Clear ();
		this.IdxNo.Clear ();
	}


	public string Name;
	public int Index;
	public int mat;
	public List<int> CpNo;
	public List<int> IdxNo;
	public List<float> par;
	public List<float> dist;
	public List<float> upar;
	public List<Vector3> tmppos;
	public Vector3 pCenter;
	public float pRadius;
	public bool check;
	public bool GroupColor;
	public Texture2D imgp;
	public int tex;
	public int tex2;
	public int tex3;
	public int tex4;
}

[System.Serializable]
public class Tex
{
	public string Name;
	public string matName;
	public int Index;
	public int No;
	public int Type;
	public Texture2D imgp;
	public List<int> CpNo;
		
	public Tex ()
	{
		this.CpNo = new List<int> ();
	}
		
	~Tex ()
	{
		this.CpNo.Clear ();
	}
}

public class Model
{
	/// <summary>
	/// Creates every list empty but leaves cp and cpnolist null.
	/// </summary>
	public Model ()
	{
		this.groupcount = 0;
		this.texcount = 0;
		this.pMesh = null;
		Name = null;
		this.sideIndex = (uint)0;
		this.Relation = new List<Actions> ();
		this.wGroup = new List<WeightGroup> ();
		this.uGroup = new List<WeightUGroup> ();
		this.eGroup = new List<WeightUGroup> ();
		this.Group = new List<Group> ();
		this.Tex = new List<Tex> ();
		this.TexNo = new List<int> ();
		this.MatNo = new List<int> ();
		this.Bone = new List<mBone> ();
		this.Pose = new List<amPose> ();
	}
		
	/// <summary>
	/// Clears Group, Tex, TexNo, MatNo and Bone only; Pose, Relation and the weight-group lists are
	/// not touched.
	/// </summary>
	~Model ()
	{
		this.Group.Clear ();
		this.Tex.Clear ();
		this.TexNo.Clear ();
		this.MatNo.Clear ();
		this.Bone.Clear ();
	}
		
		
	public int No;
	public string Name;
	public int ID;
	int Type;
		
	public int VertexCount;
	public int FaceCount;
	public Mesh pMesh;
	public Vector3 pCenter;
	public float pRadius;
	public int subset;
	public List<Group> Group;
	public List<Tex> Tex;
	public int groupcount;
	public int texcount;
	public List<int> TexNo;
	public List<int> MatNo;
	public List<mBone> Bone;
	public int BoneCount;
	public uint sideIndex;
	public List<amPose> Pose;
	public List<Actions> Relation;
	public CP_VERTEX[] cp;
	public int[] cpnolist;
	public List<WeightGroup> wGroup;
	public List<WeightUGroup> uGroup;
	public List<WeightUGroup> eGroup;
};
