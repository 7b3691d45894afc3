/*
 * Feeds scripted fingers and mouse states through the host to each touch-handling component and
 * checks what reaches the objects under the ray: messages logged by Recorder, moved or turned
 * transforms, rigidbody flags and velocities, layers and animation state. Cameras sit at the
 * origin looking along +z unless given otherwise, so boxes on the z axis are what a touch at
 * center hits. The order of Finger, Mouse and Step calls forms the input sequence each checker
 * sees. Dragged positions are predicted with World at depth 17.
 */
using UnityEngine;
using Xunit;

public class TouchTests : Scene
{
	/// <summary>
	/// Treated as the screen middle; a ray through it from an origin camera runs along the z axis.
	/// </summary>
	static readonly Vector2 center = new Vector2(540, 960);

	static GameObject Cam<T>(Vector3 at, Quaternion rotation) where T : Component => Make("Camera", g =>
	{
		g.tag = "MainCamera";
		g.AddComponent<Camera>();
		g.transform.position = at;
		g.transform.rotation = rotation;
		// A second Camera would be a duplicate, so T is added only when it is not Camera; the
		// MainCamera tag lets Camera.main find this one.
		if (typeof(T) != typeof(Camera)) g.AddComponent<T>();
	});

	static GameObject Box(string name, Vector3 at, Vector3 size, string tag = "Untagged", Transform parent = null) => Make(name, g =>
	{
		// The parent is set before the position, so at is a world position either way.
		if (parent != null) g.transform.parent = parent;
		g.tag = tag;
		g.transform.position = at;
		g.AddComponent<BoxCollider>().size = size;
		g.AddComponent<Rigidbody>();
		g.AddComponent<Recorder>();
	});

	/// <summary>Puts finger id down, or moves it when it is already down (fingers sit in id order).</summary>
	static void Finger(int id, Vector2 at, TouchPhase phase = TouchPhase.Moved)
	{
		var touch = new Touch { fingerId = id, position = at, phase = phase };
		// Fingers must be given in id order from 0: an id past the end is appended whatever its
		// value, and an existing id is overwritten in place.
		if (id < Host.touches.Count) Host.touches[id] = touch;
		else Host.touches.Add(touch);
	}

	/// <summary>
	/// World point at the given distance from the camera, used to predict where a drag lands.
	/// </summary>
	static Vector3 World(GameObject cam, Vector2 screen, float z) => cam.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screen.x, screen.y, z));

	[Fact]
	public void TouchCheckSendsMouseDownThenDragForNewTouchesUntilAllLift()
	{
		Cam<TouchCheck>(Vector3.zero, Quaternion.identity);
		var label = Make("GUI Text", g => g.AddComponent<GUIText>()).GetComponent<GUIText>();
		var target = Box("Target", new Vector3(0, 0, 10), new Vector3(2, 2, 2)).GetComponent<Recorder>();
		Finger(0, center, TouchPhase.Began);
		Host.Step();
		Host.Step();
		// A touch's first frame sends OnMouseDown and a later frame of it OnMouseDrag.
		Assert.Equal(new[] { "OnMouseDown", "OnMouseDrag" }, target.got);
		Assert.Equal(">>>1", label.text);
		Host.touches.Clear();
		// A frame with no touches ends the gesture, so the next touch counts as new.
		Host.Step();
		Finger(0, center, TouchPhase.Began);
		Host.Step();
		Assert.Equal("OnMouseDown", target.got[2]);
	}

	[Fact]
	public void TouchCheckerMakesOnGuiAndPullsOtherObjectsAlongTheRay()
	{
		var cam = Cam<TouchChecker>(Vector3.zero, Quaternion.identity);
		var gui = Box("Gui", new Vector3(0, 0, 10), new Vector3(2, 2, 2), "GUI");
		Finger(0, center);
		Host.Step();
		// Once for the moving touch and once for the mouse that the first touch also is.
		Assert.Equal(new[] { "make", "make" }, gui.GetComponent<Recorder>().got);
		gui.SetActive(false);
		var other = Box("Other", new Vector3(0, 0, 20), new Vector3(2, 2, 2));
		Host.touches.Clear();
		Mouse(center, true);
		Host.Step();
		// A mouse press on a non-GUI object pulls it along the ray to z 10.3.
		Assert.Equal(new Vector3(0, 0, 10.3f), other.transform.position);
	}

	[Fact]
	public void TouchChecker2DragsBlocksPressesButtonsAndResetsTheDesk()
	{
		var cam = Cam<TouchChecker2>(Vector3.zero, Quaternion.identity);
		var tc = cam.GetComponent<TouchChecker2>();
		var block = Box("Block", new Vector3(0, 0, 10), Vector3.one, "block");
		Finger(0, center, TouchPhase.Began);
		Host.Step();
		Finger(0, center + new Vector2(100, 0), TouchPhase.Moved);
		Host.Step();
		Finger(0, center + new Vector2(100, 0), TouchPhase.Stationary);
		Host.Step();
		// A dragged block is made kinematic and follows the finger at depth 17.
		Assert.Equal((true, World(cam, center + new Vector2(100, 0), 17)), (block.GetComponent<Rigidbody>().isKinematic, block.transform.position));
		Host.touches.Clear();
		Host.Step();
		// Release hands it back to physics with a downward velocity of 1.
		Assert.Equal((false, Vector3.down), (block.GetComponent<Rigidbody>().isKinematic, block.GetComponent<Rigidbody>().velocity));
		block.SetActive(false);
		tc.btnSetObj = Make("Buttons");
		var button = Box("Button", new Vector3(0, 0, 10), Vector3.one, "button");
		Mouse(center, true);
		Host.Step();
		// Pressing a button enlarges it to 1.8.
		Assert.Equal(1.8f, button.transform.localScale.x);
		Mouse(center + new Vector2(0, 10), true);
		Host.Step();
		// A small move over the button fires make at the depth-17 point under the pointer and sets
		// the scale to 1.5.
		Assert.Equal(("make", World(cam, center + new Vector2(0, 10), 17), 1.5f), (button.GetComponent<Recorder>().got[0], button.GetComponent<Recorder>().at, button.transform.localScale.x));
		Mouse(center, false);
		Host.Step();
		Mouse(center, true);
		Host.Step();
		Mouse(center + new Vector2(-100, 0), true);
		Host.Step();
		// A 100 px drag that starts on a button moves the button set by the same world distance,
		// and its release fires no make.
		Assert.Equal(World(cam, center + new Vector2(-100, 0), 17).x - World(cam, center, 17).x, tc.btnSetObj.transform.position.x, 4);
		Mouse(center, false);
		Host.Step();
		Assert.Single(button.GetComponent<Recorder>().got);
		button.SetActive(false);
		tc.deskObj = Make("Desk", g => g.AddComponent<Animation>());
		var sleeper = Box("Sleeper", new Vector3(5, 5, 5), Vector3.one);
		sleeper.GetComponent<Rigidbody>().sleeping = true;
		Box("reset", new Vector3(0, 0, 10), Vector3.one);
		Mouse(center, true);
		Host.Step();
		// Hitting the object named reset wakes sleeping bodies and plays the desk animation.
		Assert.Equal((false, true), (sleeper.GetComponent<Rigidbody>().sleeping, tc.deskObj.GetComponent<Animation>().isPlaying));
	}

	[Fact]
	public void TouchChecker3KeepsOneSlotPerFinger()
	{
		var cam = Cam<TouchChecker3>(Vector3.zero, Quaternion.identity);
		var tc = cam.GetComponent<TouchChecker3>();
		tc.spdChecker = Make("Speed").transform;
		Vector2 left = new Vector2(240, 960), right = new Vector2(840, 960);
		// A held block is the tagged parent; the ray hits its child collider.
		GameObject Held(string name, Vector3 at)
		{
			var h = Make(name, g => { g.tag = "block"; g.transform.position = at; g.AddComponent<Rigidbody>(); });
			Box("Collider", at, Vector3.one, "Untagged", h.transform);
			return h;
		}
		var a = Held("A", World(cam, left, 10));
		var b = Held("B", World(cam, right, 10));
		Finger(0, left, TouchPhase.Began);
		Finger(1, right, TouchPhase.Began);
		Host.Step();
		Finger(1, right + new Vector2(0, 100), TouchPhase.Moved);
		Host.Step();
		// Finger 1 moves B by its screen move measured at depth 17, while A stays put.
		Assert.Equal(World(cam, right + new Vector2(0, 100), 17) - World(cam, right, 17), b.transform.position - World(cam, right, 10));
		Assert.Equal(World(cam, left, 10), a.transform.position);
		// Removing finger 0 shifts finger 1 to index 0, so slots have to follow fingerId, not list
		// position.
		Host.touches.RemoveAt(0);
		Host.Step();
		// A is released with a velocity; B stays held, kinematic and still.
		Assert.Equal((false, true), (a.GetComponent<Rigidbody>().isKinematic, b.GetComponent<Rigidbody>().isKinematic));
		Assert.NotEqual(Vector3.zero, a.GetComponent<Rigidbody>().velocity);
		Assert.Equal(Vector3.zero, b.GetComponent<Rigidbody>().velocity);
	}

	[Fact]
	public void TouchChecker3SpawnsFromOpenButtonsPansTheCameraAndRollsTheDesk()
	{
		var cam = Cam<TouchChecker3>(Vector3.zero, Quaternion.identity);
		var tc = cam.GetComponent<TouchChecker3>();
		tc.btnSetObj = Make("Buttons");
		tc.GUI = Make("GUI", g => g.AddComponent<Recorder>());
		var button = Make("0", g => { g.tag = "button"; g.AddComponent<Recorder>(); });
		Box("Collider", new Vector3(0, 0, 10), Vector3.one, "Untagged", button.transform);
		Mouse(center, true);
		Host.Step();
		Mouse(center, false);
		Host.Step();
		// Press and release on a button fires make with the depth-17 point under the pointer.
		Assert.Equal(("make", World(cam, center, 17)), (button.GetComponent<Recorder>().got[0], button.GetComponent<Recorder>().at));
		// Onflug is static; closing slot 0 stops button 0 firing, and the slot is reopened before
		// the assert so a failure cannot leave it closed.
		saveScore.Onflug[0] = false;
		Mouse(center, true);
		Host.Step();
		Mouse(center, false);
		Host.Step();
		saveScore.Onflug[0] = true;
		Assert.Single(button.GetComponent<Recorder>().got);
		button.SetActive(false);
		var back = Make("Back", g => g.tag = "back");
		Box("Wall", new Vector3(0, 0, 10), new Vector3(50, 50, 1), "Untagged", back.transform);
		Mouse(center, true);
		Host.Step();
		Mouse(center + new Vector2(-540, 0), true);
		Host.Step();
		// Dragging 540 px over the back pans the camera 5 units and sends changePosition to the
		// GUI.
		Assert.Equal((5f, "changePosition"), (cam.transform.position.x, tc.GUI.GetComponent<Recorder>().got[0]));
		Mouse(center, false);
		Host.Step();
		back.SetActive(false);
		tc.deskObj = Make("Desk", g => g.AddComponent<Animation>()["desk roll"].length = 2);
		var reset = Make("resetL", g => g.tag = "reset");
		Box("Collider", new Vector3(5, 0, 10), Vector3.one, "Untagged", reset.transform);
		Mouse(center, true);
		Host.Step();
		var roll = tc.deskObj.GetComponent<Animation>()["desk roll"];
		// Hitting resetL plays desk roll backwards from its end: speed -1 and time at the 2 s
		// length.
		Assert.Equal((-1f, 2f, true), (roll.speed, roll.time, tc.deskObj.GetComponent<Animation>().isPlaying));
	}

	[Fact]
	public void MypageDragSnapsTheBlockToTheFloorGridAndDropsIt()
	{
		// Camera 10 above the floor, looking straight down.
		var cam = Cam<TouchCheckerMypage>(new Vector3(0, 10, 0), Quaternion.Euler(90, 0, 0));
		Box("Floor", Vector3.zero, new Vector3(100, 0.1f, 100));
		var block = Box("Block", new Vector3(0, 1, 0), Vector3.one, "block");
		block.layer = 10;
		var rec = block.GetComponent<Recorder>();
		Finger(0, center, TouchPhase.Began);
		Host.Step();
		// Touching the block moves it to layer 15 for the drag and sends TouchPosition.
		Assert.Equal((15, "TouchPosition"), (block.layer, rec.got[0]));
		Finger(0, new Vector2(540, 1792), TouchPhase.Moved);
		Host.Step();
		// The position sent is snapped to the floor grid, keeping height 1: the touch near the top
		// of the screen gives (0, 1, 3).
		Assert.Equal(("TouchPosition", new Vector3(0, 1, 3)), (rec.got[1], rec.at));
		Finger(0, center, TouchPhase.Moved);
		Host.Step();
		Finger(0, center, TouchPhase.Ended);
		Host.Step();
		// Ending the touch puts the block back on layer 10 and sends dClick with the snapped point
		// under it.
		Assert.Equal((10, "dClick", new Vector3(0, 1, 0)), (block.layer, rec.got[3], rec.at));
		// Finger 0 starts away from the block, so finger 1 is the one that drags it.
		Finger(0, new Vector2(100, 100), TouchPhase.Began);
		Finger(1, center, TouchPhase.Began);
		Host.Step();
		Finger(0, new Vector2(100, 100), TouchPhase.Stationary);
		Finger(1, center);
		Host.Step();
		Finger(1, center, TouchPhase.Ended);
		Host.Step();
		Assert.Equal(new[] { "TouchPosition", "TouchPosition", "dClick" }, rec.got.GetRange(4, rec.got.Count - 4));
		Assert.Equal(new Vector3(0, 1, 0), rec.at);
	}

	[Fact]
	public void TouchCornJumpsTouchedCornsAndTurnsTheBaseWithADragOnTheBack()
	{
		Cam<TouchCorn>(Vector3.zero, Quaternion.identity);
		Make("GameMaster", g => g.AddComponent<game>());
		var cornBase = Box("Base", new Vector3(0, 0, 10), new Vector3(4, 4, 1), "back");
		cornBase.AddComponent<setCorn_vertex>();
		var corn = Box("Corn", new Vector3(0, 0, 9), new Vector3(0.5f, 0.5f, 0.5f), "block", cornBase.transform);
		game.g.cornBaseObj = cornBase;
		game.onPlay = true;
		for (int i = 0; i < 3; i++) Finger(i, new Vector2(100, 100), TouchPhase.Stationary);
		Finger(3, center);
		// With four fingers down the corn is not jumped.
		Host.Step();
		Assert.Equal(0, corn.layer);
		Host.touches.Clear();
		Mouse(center, true);
		Host.Step();
		// A press on a corn moves it to the sin layer and launches it upward at 5.
		Assert.Equal((LayerMask.NameToLayer("sin"), new Vector3(0, 5, 0)), (corn.layer, corn.GetComponent<Rigidbody>().velocity));
		Mouse(center, false);
		Host.Step();
		Mouse(new Vector2(840, 960), true);
		Host.Step();
		Mouse(new Vector2(740, 960), true);
		Host.Step();
		// A 100 px drag on the back turns the base 50 degrees about the up axis.
		Assert.Equal(Quaternion.AngleAxis(50, Vector3.up) * Vector3.forward, cornBase.transform.forward);
		// onPlay is static, so it is cleared for later tests.
		game.onPlay = false;
	}

	[Fact]
	public void PointerShowsAtTheTouchAndShrinksAway()
	{
		Cam<Camera>(Vector3.zero, Quaternion.identity);
		Box("Target", new Vector3(0, 0, 10), new Vector3(2, 2, 2));
		var input = Make("Input", g => g.AddComponent<InputChecker>());
		var pointer = Make("Pointer", g => { g.transform.localScale = new Vector3(2, 2, 2); g.AddComponent<TouchPointer>(); });
		input.GetComponent<InputChecker>().pointer = pointer.GetComponent<TouchPointer>();
		Mouse(center, true);
		Host.Step(0.1f);
		// The pointer appears on the box's near face at z 9 and shrinks from 2 by 0.4 per 0.1 s
		// frame.
		Assert.Equal((new Vector3(0, 0, 9), new Vector3(1.6f, 1.6f, 1.6f)), (pointer.transform.position, pointer.transform.localScale));
		Host.Run(5, 0.1f);
		// Five more frames bring it to zero.
		Assert.Equal(Vector3.zero, pointer.transform.localScale);
		Mouse(center, false);
		Host.Step(0.1f);
		Mouse(center, true);
		Host.Step(0.1f);
		// A new press restarts it at full size, so one frame later it is 1.6 again.
		Assert.Equal(new Vector3(1.6f, 1.6f, 1.6f), pointer.transform.localScale);
	}

	[Fact]
	public void CharacterWalksInThenAttacksOrWalksOnATouch()
	{
		var anim = Make("Char", g => g.AddComponent<Animator>());
		// Inactive while the component is added, so its Awake and OnEnable run only after animator
		// is set.
		anim.SetActive(false);
		anim.AddComponent<AnimeCheck>().animator = anim.GetComponent<Animator>();
		anim.SetActive(true);
		var animator = anim.GetComponent<Animator>();
		Host.Step(0.1f);
		// On entry the character walks in from the left, near x -2.5 after 0.1 s.
		Assert.True(animator.GetBool("walk"));
		Assert.InRange(anim.transform.localPosition.x, -2.6f, -2.5f);
		Host.Run(10, 0.1f);
		// Within another second it stops walking.
		Assert.False(animator.GetBool("walk"));
		anim.SendMessage("TouchPosition");
		Host.Step(0.1f);
		// A touch starts exactly one of attack or walk.
		Assert.True(animator.GetBool("attack") ^ animator.GetBool("walk"));
		Host.Run(10, 0.1f);
		Assert.False(animator.GetBool("walk"));
	}
}
