/*
 * Handles one-pointer dragging by touch or left mouse, using a camera on this object. A press on a
 * block makes it kinematic, and Update moves it to the pointer at depth settingZ until release
 * drops it with a small downward velocity. A press on a button enlarges it; a horizontal drag
 * slides btnSetObj sideways, while a vertical drag or a release without scrolling sends make with
 * the pointer's world point to that button. The reset collider wakes every Rigidbody and plays
 * deskObj's animation.
 */
using UnityEngine;

public class TouchChecker2 : MonoBehaviour {
	public GameObject obj;
	public GameObject btnSetObj;
	public GameObject deskObj;
	Ray ray;
	RaycastHit hit = new RaycastHit();
	public int drag = 0;
	int i;
	public float settingZ=17;
	Vector2 dragStart;
	Vector3 startPos;
	Vector3 dragPos;
	//ドラッグ時のスクリーン上の座標
	//オブジェクト本体、および　動かすボタンのドラッグ開始位置、オブジェクト・ボタンの初期位置
	public int bscr;
	public int bset;
	//ドラッグするフラグ,	bscr,	bset
	private Transform btnObj;//ボタンを参照する
	
	virtual protected void CheckTouch()
	{
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				RayHitSelect(Input.GetTouch(0).position);
			}
		}
		else if (Input.GetMouseButton(0))
		{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RayHitSelect(Input.mousePosition);
		}
		else
		{
			if (drag == 1)
			{
				obj.GetComponent<Rigidbody>().isKinematic = false;
				obj.GetComponent<Rigidbody>().velocity = new Vector3(0, -1, 0);
			}
			else if (bset == 1 && bscr == 0)
			{
				// hit still holds the button hit from the press, since no raycast runs while bset
				// is 1.
				hit.collider.SendMessage("make", GetComponent<Camera>().ScreenToWorldPoint(dragPos));
			}
			drag = 0;
			bset = 0;
			bscr = 0;
			if (btnObj != null)
			{
				// Returns the pressed button to its normal scale after any release.
				btnObj.localScale = new Vector3(1.5f, 1.5f, 0.1f);
			}
		}
	}
	void RayHitSelect(Vector2 scrPos)
	{
		dragPos = new Vector3(scrPos.x, scrPos.y, settingZ);
		if (bset == 1 && drag == 0)
		{
			// Example: start (100,200), now (90,203) gives s (10,-3); x is beyond 8 so scrolling
			// starts, and y is under 20 so btnSetObj moves by the world x offset.
			Vector2 s = dragStart - scrPos;
			if (Mathf.Abs(s.x) > 8.0f)
			{
				btnObj.localScale = new Vector3(1.5f, 1.5f, 0.1f);
				if (Mathf.Abs(s.y) < 20)
				{
					Vector3 v = GetComponent<Camera>().ScreenToWorldPoint(dragPos) -
						GetComponent<Camera>().ScreenToWorldPoint(new Vector3(dragStart.x, dragStart.y, settingZ));
					btnSetObj.transform.position = startPos + new Vector3(v.x, 0, 0);
				}
				bscr = 1;
			}
			else if (Mathf.Abs(s.y) > 5.0f && bscr == 0)
			{
				// A vertical move over 5 pixels with no scroll yet fires make once, and clearing
				// bset ends the button press.
				hit.collider.SendMessage("make", GetComponent<Camera>().ScreenToWorldPoint(dragPos));
				bset = 0;
				btnObj.localScale = new Vector3(1.5f, 1.5f, 0.1f);
			}
		}
		else if (Physics.Raycast(ray, out hit, 100) && drag == 0)
		{
			if (hit.collider.name == "reset")
			{
				Rigidbody[] rb = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
				foreach (Rigidbody r in rb)
				{
					r.WakeUp();
				}
				deskObj.GetComponent<Animation>().Play();
			}
			if (hit.collider.tag == "button")
			{
				bset = 1;
				dragStart = scrPos;
				startPos = btnSetObj.transform.position;
				btnObj = hit.collider.transform;
				btnObj.localScale = new Vector3(1.8f, 1.8f, 0.1f);
			}
			else if (hit.collider.tag == "block" && drag == 0)
			{
				obj = hit.collider.gameObject;
				obj.GetComponent<Rigidbody>().isKinematic = true;
				drag = 1;
			}
		}
	}
	
	void Update()
	{
		CheckTouch();
		Vector3 p = ray.GetPoint(10);
		if (drag == 1)
		{
			obj.transform.position = GetComponent<Camera>().ScreenToWorldPoint(dragPos);
		}
	}
}
