/*
 * Each Update, CheckTouch clears every slot flag. It then handles each touch that has not ended or
 * been cancelled, or the held left mouse button as slot 0, by casting a ray from the main camera
 * and calling RayHitSelect with the fingerId. dragCheck then handles slots that are still held or
 * were just released. Per-slot state lives in parallel arrays indexed by fingerId, so fingerIds
 * must stay below 10. Grabbed "block" objects follow the finger and are thrown on release. "back"
 * pans the camera. "button" either scrolls btnSetObj sideways or sends "make". "reset" rolls the
 * desk.
 */
using UnityEngine;

public class TouchChecker3 : MonoBehaviour {

	private int i;
	private Ray ray ;
	
	private RaycastHit hit = new RaycastHit();
	
	public GameObject btnSetObj;
	public GameObject deskObj;
	public GameObject GUI;
	public float settingZ = 17.0f;
	private Transform[] btnObj = new Transform[10];
	public GameObject[] obj = new GameObject[10];
	public GameObject[] hitobj = new GameObject[10];
	public Transform spdChecker;
	private Vector3[] objPosOfs = new Vector3[10];
	/// <summary>
	/// Per slot: drag 1 while a block is carried; bset 1 button press, 2 camera pan, 3 held reset;
	/// bscr 1 once a button press has turned into a scroll.
	/// </summary>
	private int[] drag = new int[10];
	private int[] bscr = new int[10];
	private int[] bset = new int[10];
	private Vector2[] dragStart = new Vector2[10];
	private Vector3[] startPos = new Vector3[10];
	private Vector3[] dragPos = new Vector3[10];
	private bool[] tslot = new bool[10];
	protected virtual void CheckTouch () {
		for(i = 0; i < 10; i++)
		{
			tslot[i] = false;
		}
		
		if (Input.touchCount > 0)
		{
			for(i = 0; i < Input.touchCount; i++)
			{
				if(Input.GetTouch(i).phase == TouchPhase.Ended)
				{
				}
				else
				{
					if(Input.GetTouch(i).phase == TouchPhase.Canceled)
					{
					}
					else
					{
						// RayHitSelect reads this ray field, so it must be set before the call.
						ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
						RayHitSelect(Input.GetTouch(i).position,Input.GetTouch(i).fingerId);
						tslot[Input.GetTouch(i).fingerId] = true;
					}
				}
			}
		}
		else
		{
			if(Input.GetMouseButton(0))
			{
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RayHitSelect(Input.mousePosition,0);
				tslot[0] = true;
			}
		}
		
	}

	
	private void dragCheck(){
	
		for(int no = 0; no < 10; no++)
		{
			//boolでタッチしてなければチェック
			if(!tslot[no]){
				if(drag[no] == 1)
				{
					// The throw velocity is ten times how far the block leads spdChecker, plus a
					// downward 1. For example, a lead of 0.5 in x gives 5 in x.
					Vector3 spd = ((obj[no].transform.position - spdChecker.position) * 10);
					obj[no].GetComponent<Rigidbody>().isKinematic = false;
					obj[no].GetComponent<Rigidbody>().velocity = spd+new Vector3(0,-1,0);
				}else{
					// Releasing a button press that never scrolled acts as a tap. The button
					// object's name must parse as an index into saveScore.Onflug.
					if(bset[no] == 1 && bscr[no] == 0 && saveScore.Onflug[int.Parse(hitobj[no].name)])
					{
						hitobj[no].SendMessage("make",GetComponent<Camera>().ScreenToWorldPoint(dragPos[no]));
 					}
				}
				drag[no] = 0;
				bset[no] = 0;
				bscr[no] = 0;
				// Returns the pressed button from 1.8 back to its resting scale.
				if(btnObj[no] != null)btnObj[no].localScale = new Vector3(1.5f, 1.5f, 0.1f);
			}else{
				if(drag[no] == 1)
				{
					// Keeps the block under the finger at depth settingZ, preserving the offset
					// recorded when it was grabbed.
					obj[no].transform.position = GetComponent<Camera>().ScreenToWorldPoint(dragPos[no]) + objPosOfs[no];
					Vector3 spd = ((obj[no].transform.position - spdChecker.position) );
					Vector3 mmp = spd.normalized;
					// spdChecker moves toward the block at 8 units per second, so its lag measures
					// how fast the block has been moving.
					spdChecker.Translate(mmp*Time.deltaTime*8);
				}
			}
		}
	}
	
	private void RayHitSelect(Vector2 scrPos, int no){
		dragPos[no] = new Vector3(scrPos.x,scrPos.y,settingZ);
		// Camera pan starts only after more than 5 px of horizontal movement. The camera's x
		// becomes the start x minus the finger's world movement, clamped to -5..5, while y and z
		// stay at their start values.
		if(bset[no] == 2){
			Vector2 mov = dragStart[no] - scrPos;
			if(Mathf.Abs(mov.x)>5)
			{
				Vector3 fmov = GetComponent<Camera>().ScreenToWorldPoint(dragPos[no]) - GetComponent<Camera>().ScreenToWorldPoint(new Vector3(dragStart[no].x,dragStart[no].y,settingZ));
				float X = startPos[no].x - fmov.x;
				if(X<-5)X=-5;
				if(X>5)X=5;
				Camera.main.transform.position = new Vector3(X,startPos[no].y,startPos[no].z);
				GUI.SendMessage("changePosition");
			}
		}else{
		if(bset[no] == 1 && drag[no]==0){
			Vector2 mov = dragStart[no] - scrPos;
			// More than 16 px sideways turns the press into a scroll. btnSetObj follows
			// horizontally only while vertical drift stays under 100 px.
			if(Mathf.Abs(mov.x)>16)
			{
				btnObj[no].localScale = new Vector3(1.5f, 1.5f, 0.1f);
				if(Mathf.Abs(mov.y)<100){
					Vector3 fmov = GetComponent<Camera>().ScreenToWorldPoint(dragPos[no]) - GetComponent<Camera>().ScreenToWorldPoint(new Vector3(dragStart[no].x,dragStart[no].y,settingZ));
					btnSetObj.transform.position = startPos[no] + new Vector3(fmov.x,0,0);
				}
				bscr[no] = 1;
			}else{
				// A vertical move over 5 px before any scroll sends "make" at once. Resetting bset
				// to 0 then sends later calls for this slot back to the raycast branch.
				if(Mathf.Abs(mov.y)>5 && bscr[no] ==0)
				{
					if(saveScore.Onflug[int.Parse(hitobj[no].name)])
					{
						hitobj[no].SendMessage("make",GetComponent<Camera>().ScreenToWorldPoint(dragPos[no]));
 					}
					bset[no] = 0;
					btnObj[no].localScale = new Vector3(1.5f, 1.5f, 0.1f);
				}
			}
		}else{
		if(Physics.Raycast(ray,out hit , 100.0f))
		{
		if(drag[no] == 0)
		{
			// The object used is the parent of the hit collider, so each hittable collider needs a
			// parent.
			hitobj[no] = hit.collider.transform.parent.gameObject;
			// bset 3 marks a held reset press, so the roll starts once per press.
			if(hitobj[no].tag == "reset" && bset[no] != 3)
			{
				bset[no] = 3;
				// All rigidbodies are woken so that sleeping ones respond as the desk rolls.
				Rigidbody[] rigidbodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
				foreach (Rigidbody rig in rigidbodies)
				{
					rig.WakeUp();
				}
				
				
				
				if(hitobj[no].name == "resetR")
				{
					// resetR plays "desk roll" forward from its start; resetL plays it backward
					// from its end.
					deskObj.GetComponent<Animation>()["desk roll"].speed = 1.0f;
					deskObj.GetComponent<Animation>()["desk roll"].time = 0.0f;
					deskObj.GetComponent<Animation>().Play();
				}
				if(hitobj[no].name == "resetL")
				{
					deskObj.GetComponent<Animation>()["desk roll"].speed = -1.0f;
					deskObj.GetComponent<Animation>()["desk roll"].time = deskObj.GetComponent<Animation>()["desk roll"].length;
					deskObj.GetComponent<Animation>().Play();
				}
			}
			if(hitobj[no].tag == "back")
			{
				// Records the starting screen point and camera position that the pan branch
				// measures against.
				bset[no] = 2;
				dragStart[no] = scrPos;
				startPos[no] = Camera.main.transform.position;
				
			}
			if(hitobj[no].tag == "button")
			{
				bset[no] = 1;
				dragStart[no] = scrPos;
				startPos[no] = btnSetObj.transform.position;
				btnObj[no] = hitobj[no].transform;
				btnObj[no].localScale = new Vector3(1.8f, 1.8f, 0.1f);
			}else{
			if (hitobj[no].tag == "block")
			{
				obj[no] = hitobj[no];
				obj[no].GetComponent<Rigidbody>().isKinematic = true;
				// Offset from the finger's world point to the block, so the block doesn't jump to
				// the finger when it is grabbed.
				objPosOfs[no] = obj[no].transform.position - GetComponent<Camera>().ScreenToWorldPoint(dragPos[no]);
				drag[no] = 1;
			}
			}
			
		}
		}
		}
		}
	}

	// Update is called once per frame
	void Update () {
		
	
		CheckTouch();
		dragCheck();
	}
}
