/*
 * Each frame CheckTouch marks slots, indexed by fingerId, for up to multiTouchCount active
 * touches, or for the held mouse as slot 0. It raycasts from the main camera while ignoring the
 * "sin" layer. dragCheck then follows up on each slot. Touching "back" on an idle slot drives a
 * slider through game.gameMaster: SliderPush on press, sliderSlide2 with the screen point each
 * held frame, and SliderOff on release. Touching "block" while game.onPlay moves the hit object to
 * "sin" and sends cornJump to its parent.
 */
using UnityEngine;

public class TouchCorn : MonoBehaviour {

	private int i;
	private Ray ray ;

	private RaycastHit hit = new RaycastHit();
	
	public GameObject btnSetObj;
	public GameObject cornBaseObj;
	public GameObject cornCountObj;
	public GameObject GUI;
	public int multiTouchCount = 3;
	public float settingZ = 17.0f;
	private Transform[] btnObj = new Transform[10]; 
	public GameObject[] obj = new GameObject[10];
	public GameObject[] hitobj = new GameObject[10];
	public Transform spdChecker;
	private Vector3[] objPosOfs = new Vector3[10];
	private Vector2[] touch = new Vector2[10];
	private int[] drag = new int[10];
	private int[] bscr = new int[10];
	private int[] bset = new int[10];
	private Vector2[] dragStart = new Vector2[10];
	private Vector3[] startPos = new Vector3[10];
	private Vector3[] dragPos = new Vector3[10];
	private bool[] tslot = new bool[10];
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	
		CheckTouch();
		dragCheck();
	}

	/// <summary>
	/// Only the first multiTouchCount touches are handled; the slots of fingerIds 0 to 9 are all
	/// cleared and checked by dragCheck.
	/// </summary>
	protected virtual void CheckTouch () {
		for(i = 0; i < 10; i++)
		{
			tslot[i] = false;
		}
		UserData.debug = "no touch" + Input.touchCount;
		if (Input.touchCount > 0)
		{
			
			int count = Input.touchCount;
			if(count>multiTouchCount)
			{
				// Example: with 5 touches and multiTouchCount 3, only touch indexes 0 to 2 are
				// handled.
				count = multiTouchCount;
			}
			
			string s = string.Empty;
			for(i = 0; i < count; i++)
			{
				// Builds a debug string such as "0:Began/1:Moved/", which replaces the "no touch"
				// text below.
				s += i+":"+Input.GetTouch(i).phase+"/";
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
						int no = Input.GetTouch(i).fingerId;
						touch[no] = Input.GetTouch(i).position;
						ray = Camera.main.ScreenPointToRay(touch[no]);
						RayHitSelect(touch[no],no);
						tslot[no] = true;
					}
				}
			}
			UserData.debug = count+"/"+s;
		}
		else
		{
			if(Input.GetMouseButton(0))
			{
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				touch[0] = Input.mousePosition;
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
					// bset becomes 2 in the same frame a drag starts, because dragCheck runs right
					// after CheckTouch; SliderOff is sent on release only in that state.
					if(bset[no]==2){
						game.gameMaster.SendMessage("SliderOff");
					}
					drag[no] = 0;
					bscr[no] = 0;
				}
				// Any released slot is set back to idle, so it can start a new slider drag or hit
				// another block.
				bset[no] = 0;
			}else{
				if(drag[no] == 1)
				{
					bset[no] = 2;
					
					game.gameMaster.SendMessage("sliderSlide2",dragPos[no]);
				}
			}
		}
	}
	
	private void RayHitSelect(Vector2 scrPos, int no){
		
		dragPos[no] = new Vector3(scrPos.x,scrPos.y,settingZ);
		// The mask ~(1 << layer) lets the ray hit every layer except "sin".
		if(Physics.Raycast(ray,out hit , 100.0f,~(1 << LayerMask.NameToLayer("sin"))))
		{
			
			
		if(drag[no] == 0)
		{
			hitobj[no] = hit.collider.gameObject;
			// Only an idle slot can start a slider drag; a slot holding a block keeps bset 1 until
			// it is released.
			if(bset[no]==0 && hitobj[no].tag == "back")
			{
				dragStart[no] = scrPos;
				startPos[no] = Camera.main.transform.position;
				drag[no] = 1;
				game.gameMaster.SendMessage("SliderPush",dragStart[no]);
			}
			
			if (hitobj[no].tag == "block" &&game.onPlay)
			{
				bset[no] = 1;
				// Moving the hit object to "sin" keeps later rays from hitting it again.
				hitobj[no].layer = LayerMask.NameToLayer("sin");
				obj[no] = hitobj[no].transform.parent.gameObject;
				obj[no].SendMessage("cornJump");
			}
			
		}
		}
	}
}
