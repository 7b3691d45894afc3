/*
 * Tests the liquid scripts on a generated sloping wall mesh skinned to one bone: SideIndex's
 * edge-neighbour table, Liquid_area's triangle selection, and drops from Liquid_Manager and
 * Liquid2 that stay on the wall's plane, slide downward, cross into neighbouring triangles and
 * follow the bone. Each test builds the wall, points a spawner at it through MeshObj, then checks
 * positions after fixed 0.05 s steps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LiquidTests : Scene
{
	GameObject bone;

	/// <summary>A skinned wall sloping back as it goes down (z = -0.3 y), cols x rows quads, all on one bone
	/// (weight0, and the rest split over the next two influences).</summary>
	GameObject Wall(int cols = 4, int rows = 6, bool bottomEdgeFirst = false, float weight0 = 1)
	{
		// Vertex (c, r) sits at index r*(cols+1)+c and position (c, -r, 0.3r), so rows step down
		// and back.
		var v = new Vector3[(cols + 1) * (rows + 1)];
		for (int r = 0; r <= rows; r++)
			for (int c = 0; c <= cols; c++) v[r * (cols + 1) + c] = new Vector3(c, -r, 0.3f * r);
		var t = new List<int>();
		for (int r = 0; r < rows; r++)
			for (int c = 0; c < cols; c++)
			{
				int a = r * (cols + 1) + c, d = a + cols + 1;
				// Each quad gives two triangles, with a at its top-left and d below a;
				// bottomEdgeFirst writes the second as (d, d+1, a+1) so it starts with its low
				// edge.
				t.AddRange(bottomEdgeFirst ? new[] { a, a + 1, d, d, d + 1, a + 1 } : new[] { a, a + 1, d, a + 1, d + 1, d });
			}
		// BoneWeight's bone indices default to 0, so every influence names the one bone and the
		// weights sum to 1, e.g. 0.6 + 0.2 + 0.2.
		var mesh = new Mesh { vertices = v, triangles = t.ToArray(), boneWeights = v.Select(_ => new BoneWeight { weight0 = weight0, weight1 = (1 - weight0) / 2, weight2 = (1 - weight0) / 2 }).ToArray() };
		bone = new GameObject("Bone");
		Make("GUI Text", g => g.AddComponent<GUIText>());
		return Make("Wall", g => { var s = g.AddComponent<SkinnedMeshRenderer>(); s.sharedMesh = mesh; s.bones = new[] { bone.transform }; g.AddComponent<SideIndex>(); });
	}

	/// <summary>
	/// Allows 3 decimals of error from the plane z = -0.3y.
	/// </summary>
	static void OnWall(Vector3 p) => Assert.Equal(0, p.z + 0.3f * p.y, 3);

	[Fact]
	public void SideIndexNamesTheTriangleAcrossEachEdge()
	{
		var side = Wall(1, 1).GetComponent<SideIndex>().sideIndex;
		// With one quad the triangles are (0,1,2) and (1,3,2); only edge 1-2 of the first and 2-1
		// of the second are shared, so those name each other and every other edge is a -1 rim.
		Assert.Equal(new[] { -1, 1, -1, -1, -1, 0 }, side);
	}

	[Fact]
	public void ManagedDropSlidesDownTheSkinnedWallAndFollowsItsBone()
	{
		var wall = Wall(weight0: 0.6f);
		var drop = Host.Prefab("drop");
		drop.AddComponent<LiquidObj>();
		var manager = Make("Manager", g => { var l = g.AddComponent<Liquid_Manager>(); l.MeshObj = wall; l.emittObj = drop; }).GetComponent<Liquid_Manager>();
		Host.Step(0.05f);
		var d = (LiquidObj)Object.FindObjectsOfType(typeof(LiquidObj)).Single();
		// The drop must use the manager's own deformed vertex array, the same instance.
		Assert.Same(Private<Vector3[]>(manager, "av"), d.av);
		OnWall(d.transform.position);
		Assert.NotEqual(Vector3.zero, d.transform.position);
		Host.Run(5, 0.05f);
		Vector3 start = d.transform.position;
		Host.Run(5, 0.05f);
		Assert.True(d.transform.position.y < start.y - 0.3f);
		OnWall(d.transform.position);
		bone.transform.position = new Vector3(10, 0, 0);
		Vector3 before = d.transform.position;
		Host.Step(0.05f);
		// All weight sits on the bone, so the drop shifts the full 10 units.
		Assert.Equal(before.x + 10, d.transform.position.x, 3);
	}

	[Fact]
	public void DropCrossesIntoTheNeighbourSharingTheEdgeAndStopsAtTheRim()
	{
		var wall = Wall();
		var side = wall.GetComponent<SideIndex>().sideIndex;
		var drop = Host.Prefab("drop");
		drop.AddComponent<LiquidObj>();
		Make("Manager", g => { var l = g.AddComponent<Liquid_Manager>(); l.MeshObj = wall; l.emittObj = drop; });
		Host.Step(0.05f);
		var d = (LiquidObj)Object.FindObjectsOfType(typeof(LiquidObj)).Single();
		var faces = new List<int> { d.idxNo };
		for (int i = 0; i < 40; i++)
		{
			Host.Step(0.05f);
			// idxNo is the triangle's first index in the triangle list, so a change means the drop
			// entered another triangle.
			if (d.idxNo != faces[^1]) faces.Add(d.idxNo);
		}
		Assert.True(faces.Count >= 3);
		for (int i = 1; i < faces.Count; i++)
			Assert.Contains(faces[i] / 3, side.Skip(faces[i - 1]).Take(3));
		Assert.Contains(-1, side.Skip(faces[^1]).Take(3));
		// Precision 0 rounds to whole units: the drop stops at the wall's bottom rim, six rows
		// down.
		Assert.Equal(-6, d.transform.position.y, 0);
	}

	[Fact]
	public void PlacedDropSlidesDownItsFaceEvenWhenTheLowEdgeComesFirst()
	{
		var wall = Wall(1, 1, true);
		var drop = Host.Prefab("drop");
		drop.AddComponent<LiquidObj>();
		var manager = Make("Manager", g => { var l = g.AddComponent<Liquid_Manager>(); l.MeshObj = wall; l.emittObj = drop; l.value = 8; });
		Host.Step(0.05f);
		manager.SendMessage("HitRdmSet", new List<int> { 1 });
		// Skip(1) leaves out the drop the manager spawned on its first step, keeping those from
		// HitRdmSet.
		var drops = ((LiquidObj[])Object.FindObjectsOfType(typeof(LiquidObj))).Skip(1).ToList();
		var start = drops.Select(x => x.transform.position).ToList();
		Host.Step(0.05f);
		// Triangle 1 here is (2,3,1), with corners (0,-1), (1,-1) and (1,0); these bounds keep
		// only drops strictly inside it.
		var inside = Enumerable.Range(0, drops.Count).Where(i => start[i].x < 1 && start[i].y > -1 && start[i].y < start[i].x - 1).ToList();
		Assert.NotEmpty(inside);
		// Sliding straight down the slope keeps x and lowers y.
		Assert.All(inside, i => { Assert.Equal(start[i].x, drops[i].transform.position.x, 3); Assert.True(drops[i].transform.position.y < start[i].y - 0.05f); });
	}

	[Fact]
	public void AreaTriggerSpawnsDropsOnItsOwnTriangles()
	{
		var wall = Wall();
		var drop = Host.Prefab("drop");
		drop.AddComponent<LiquidObj>();
		var manager = Make("Manager", g => { var l = g.AddComponent<Liquid_Manager>(); l.MeshObj = wall; l.emittObj = drop; l.value = 4; });
		var area = Make("Area", g => { g.transform.position = new Vector3(1, -1, 0.3f); g.transform.localScale = new Vector3(1.4f, 1, 1); var a = g.AddComponent<Liquid_area>(); a.MeshObj = wall; a.LiquidManageObj = manager; }).GetComponent<Liquid_area>();
		Host.Step(0.05f);
		// Scaled 1.4 wide at (1,-1), the area selects triangles 1 and 10, which both have a corner
		// at (1,-1).
		Assert.Equal(new[] { 1, 10 }, area.areaIndex);
		area.SendMessage("OnTriggerEnter", new GameObject("Ball").AddComponent<BoxCollider>());
		var drops = (LiquidObj[])Object.FindObjectsOfType(typeof(LiquidObj));
		// The manager's own drop plus the value of 4 triggered ones makes 5.
		Assert.Equal(5, drops.Length);
		Assert.All(drops.Skip(1), x => Assert.Contains(x.idxNo / 3, area.areaIndex));
		Assert.All(drops.Skip(1), x => Assert.InRange(x.transform.localScale.x, 0.5f, 2f));
		wall.transform.position = new Vector3(10, 0, 0);
		area = Make("Area2", g => { g.transform.position = new Vector3(11, -1, 0.3f); g.transform.localScale = new Vector3(1.4f, 1, 1); var a = g.AddComponent<Liquid_area>(); a.MeshObj = wall; }).GetComponent<Liquid_area>();
		Host.Step(0.05f);
		// Wall and area moved together by 10 on x select the same triangles, so selection follows
		// the wall's world placement.
		Assert.Equal(new[] { 1, 10 }, area.areaIndex);
	}

	[Fact]
	public void Liquid2GrowsItsDropsThenSlidesThemDownTheWall()
	{
		var wall = Wall(weight0: 0.6f);
		Make("Liquid", g => { var l = g.AddComponent<Liquid2>(); l.MeshObj = wall; l.emittObj = Host.Prefab("drop"); l.value = 3; });
		Host.Step(0.05f);
		// Clones carry Unity's (Clone) suffix; this prefab has no LiquidObj, so drops are found by
		// name.
		var drops = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == "drop(Clone)").ToList();
		Assert.Equal(3, drops.Count);
		Assert.All(drops, t => { OnWall(t.position); Assert.NotEqual(Vector3.zero, t.position); });
		Host.Run(10, 0.05f);
		// Ten 0.05 s steps are enough for each drop to grow to 0.5.
		Assert.All(drops, t => Assert.Equal(0.5f, t.localScale.x, 3));
		Host.Run(12, 0.05f);
		var start = drops.Select(t => t.position.y).ToList();
		Host.Run(6, 0.05f);
		Assert.All(drops, t => OnWall(t.position));
		Assert.True(drops.Select(t => t.position.y).Sum() < start.Sum() - 0.5f);
		bone.transform.position = new Vector3(0, 0, 5);
		Host.Step(0.05f);
		// Moving the bone by 5 on z shifts the wall's plane to z = 5 - 0.3y, and the drops stay on
		// it.
		Assert.All(drops, t => Assert.Equal(0, t.position.z - 5 + 0.3f * t.position.y, 3));
	}
}
