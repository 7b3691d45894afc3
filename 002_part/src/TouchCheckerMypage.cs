/*
 * Lets up to ten fingers, indexed by fingerId, or the left mouse in slot 0, each grab and move a
 * block, using a camera on this object. CheckTouch marks the slots active this frame, and
 * RayHitSelect grabs a block on a free slot's first ray hit, moving it to layer 15 and sending
 * TouchPosition. dragCheck then sends snapped ground positions for held slots once the pointer has
 * moved over 10 pixels, and for released slots sends a final position, sets layer 10 and sends
 * dClick. Update must call CheckTouch before dragCheck, since tslot is rebuilt each frame.
 */
using UnityEngine;


public class TouchCheckerMypage : MonoBehaviour
{
    int i;

    Ray ray;
    RaycastHit hit = new RaycastHit();
    public float settingZ = 17;
    public GameObject[] obj = new GameObject[10];
    public GameObject[] hitobj = new GameObject[10];
    Vector3[] objPosOfs = new Vector3[10];
    int[] drag = new int[10];
    int[] bscr = new int[10];
    int[] bset = new int[10];
    //ドラッグするフラグ,	bscr,	bset

    
    Vector2[] dragStart = new Vector2[10];
    Vector3[] startPos = new Vector3[10];
    Vector3[] dragPos = new Vector3[10];
    //ドラッグ時のスクリーン上の座標
    //オブジェクト本体、および　動かすボタンのドラッグ開始位置、オブジェクト・ボタンの初期位置

    public Transform spdChecker;

    bool[] tslot = new bool[10];

    int layerMask;  // 当たり判定（Raycast）の対象になるレイヤー
    int dragLayerMask;  // 当たり判定（Raycast）の対象になるレイヤー
    public float NoTouchTime = 0.5f;
    float NoTouch;
    public bool realMove = true;

    // Use this for initialization
    void Start()
    {
        // Shift binds tighter than OR, so this sets one bit for each of the four named layers;
        // grabs only consider colliders on these layers.
        layerMask =
            1 << UnityEngine.LayerMask.NameToLayer("item") |
            1 << UnityEngine.LayerMask.NameToLayer("Enemy") |
            1 << UnityEngine.LayerMask.NameToLayer("player") |
            1 << UnityEngine.LayerMask.NameToLayer("Default");

        // Drop and drag positions come only from rays hitting Default-layer colliders.
        dragLayerMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");

        NoTouch = NoTouchTime;
    }

    public void MoveTypeChange()
    {
        if (realMove)
        {
            realMove = false;
        }
        else
        {
            realMove = true;
        }
    }

    virtual protected void CheckTouch()
    {
        // Clearing every slot first means a finger absent this frame is read as released by
        // dragCheck.
        for (i = 0; i < 10; i++)
        {
            tslot[i] = false;
        }


        if (Input.touchCount>0)
        {
            for (i = 0; i < Input.touchCount; i++)
            {
                // Ended or Canceled touches leave their slot false, so the release is handled in
                // this same frame.
                if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
                {
                }
                else
                {
                    ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
                    RayHitSelect(Input.GetTouch(i).position, Input.GetTouch(i).fingerId);
                    tslot[Input.GetTouch(i).fingerId] = true;
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RayHitSelect(Input.mousePosition, 0);
            // The mouse uses slot 0 and is reached only when there are no touches.
            tslot[0] = true;//pc・mac用
        }
    }
    void dragCheck()//動かすオブジェクトが移動できるように
    {
        for (int i=0;i<10;i++)
        {
            if (tslot[i] == false)
            {
                if (drag[i] == 1)
                {
                    if (bset[i] != 2)
                    {
                        // dragPos holds the last position seen while the finger was down.
                        Ray dragRay = Camera.main.ScreenPointToRay(dragPos[i]);
                        RaycastHit hit2;
                        if (Physics.Raycast(dragRay, out hit2, Mathf.Infinity, dragLayerMask))//ドラッグレイを飛ばしてヒットゲームオブジェクトがあるか
                        {
                            // Z snaps to a multiple of 3 by truncation: hit z 10 gives 8.5/3 =
                            // 2.83, cast to 2, so 6; hit z 1 gives -0.17, cast to 0, so 0.
                            Vector3 setPos = new Vector3(hit2.point.x, obj[i].transform.position.y, (int)((hit2.point.z - 1.5f) / 3) * 3);

                            obj[i].SendMessage("TouchPosition", setPos);
                        }
                        // The released block goes to layer 10 after being on 15 while held.
                        obj[i].layer = 10;
                        obj[i].SendMessage("dClick");
                    }
                    // Clearing the flags frees the slot for a new grab.
                    drag[i] = 0;
                    bset[i] = 0;
                    bscr[i] = 0;
                }
            }
            else if (drag[i] == 1)//tslot[i] == true
            {
                NoTouch = NoTouchTime;
                Ray dragRay = Camera.main.ScreenPointToRay(dragPos[i]);
                RaycastHit hit2;
                if (Physics.Raycast(dragRay, out hit2, Mathf.Infinity, dragLayerMask))//ドラッグレイを飛ばしてヒットゲームオブジェクトがあるか
                {
                    Vector2 x = dragStart[i] - (Vector2)dragPos[i];

                    if (bset[i] == 2)
                    {
                        if (Mathf.Abs(x.x) > 5.0f)
                        {
                            Vector3 v = GetComponent<Camera>().ScreenToWorldPoint(dragPos[i]) -
                                GetComponent<Camera>().ScreenToWorldPoint(new Vector3(dragStart[i].x, dragStart[i].y, settingZ));
                        }
                    }
                    else if (Mathf.Abs(x.x) > 10.0f || Mathf.Abs(x.y) > 10.0f)
                    {

                        // The 10-pixel threshold on either axis keeps a tap from moving the block;
                        // past it, the block follows every frame.
                        Vector3 setPos = new Vector3(hit2.point.x, obj[i].transform.position.y, (int)((hit2.point.z - 1.5f) / 3) * 3);

                        obj[i].SendMessage("TouchPosition", setPos);
                    }
                }

            }
        }
    }

    //レイヒット状況判定
    void RayHitSelect(Vector2 scrPos, int no)
    {
        dragPos[no] = new Vector3(scrPos.x, scrPos.y, settingZ);
        // Only a free slot raycasts, so a slot keeps its block until released.
        if (drag[no] == 0 && Physics.Raycast(ray, out hit, 100, layerMask))
        {
            hitobj[no] = hit.collider.gameObject;
            // A hit with any other tag leaves the slot free, though hitobj still records it.
            if (hitobj[no].tag == "block")
            {
                obj[no]=hitobj[no];
                obj[no].layer = 15;

                drag[no] = 1;
                dragStart[no] = scrPos;
                // Sent without an argument here, unlike the drag updates that pass a position.
                obj[no].SendMessage("TouchPosition");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckTouch();
        dragCheck();
        NoTouch -= Time.deltaTime;
    }
}
