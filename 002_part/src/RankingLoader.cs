/*
 * Rebuilds one panel per stage on each enable, showing the local best time. It then logs in and,
 * stage by stage in order, fills in the board's top time and the player's rank. `rankingPanel`
 * indexes the panels by stage. OnDisable resets the scroll view and destroys the panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class RankingLoader : MonoBehaviour {
	public Transform ViewPanel;
	public GameObject parentGrid;
	public GameObject panel;
	game g;
	public UICenterOnChild uic;
	public bool positionSet;
		Vector3 defaultPos;
	public GameObject now;
	Ranking ranking = new Ranking();
	public GameObject rankingButton;//ランキング表示

	List<GameObject> rankingPanel = new List<GameObject>();
	public Lobi lobi;//LOBI接続用

	void Awake(){
		g = GameObject.Find("GameMaster").GetComponent<game>();
		defaultPos = ViewPanel.localPosition;
		}

	void DeletePanel(){//前のランキング削除

		int childNum = parentGrid.transform.childCount;
		
		// Destroy takes effect later, so this loop indexes children by the count read before it.
		// The list is cleared so that stage indices start again at 0.
		for (int i=childNum-1; i>-1; i--){
			Transform child = parentGrid.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		rankingPanel.Clear();
	}

	void OnDisable(){
		ViewPanel.localPosition = defaultPos;
		Vector4 cr = ViewPanel.gameObject.GetComponent<UIPanel>().clipRange;
		cr.y = 0;
		ViewPanel.gameObject.GetComponent<UIPanel>().clipRange = cr;
		DeletePanel();
	}

	IEnumerator LobiLogin(){//LOBI初期化・更新
		lobi.LobiLogin();
		while(lobi.login == false){
			yield return null;
		}	
		StartCoroutine(LobiGet());
	}
	IEnumerator LobiGet(){
		
		for(int i = 0;i < g.ranking.Count;i++){
			
			lobi.GetRankingData(i);//(ランキング取得)
			// `access` stays true through a resend and refetch, so each stage's result is complete
			// before it is read.
			while(lobi.access == true){
				yield return null;
			}	
			
			// The board stores milliseconds, so "12346" is shown as the time for 12.346 s.
			if(lobi.rankingLobiData[i] != "- - -"){//初期データでも送られてくるから
				string score = g.TimeString(float.Parse(lobi.rankingLobiData[i])/1000) + string.Empty;
				
				rankingPanel[i].transform.Find("topscore").gameObject.GetComponent<UILabel>().text = (score);
				Debug.Log(lobi.rankingOrderData[i]);   
				if(lobi.rankingOrderData[i] != string.Empty){
					rankingPanel[i].transform.Find("order").gameObject.GetComponent<UILabel>().text = lobi.rankingOrderData[i] + "位";	
				}
			}		
		}		
		Debug.Log("LobiCheckOk");	
	}


	void Update(){
		lobi.ShowRankingButton(rankingButton);//ランキングボタン表示
	}
	// Use this for initialization
	void OnEnable () {
		DeletePanel();//ボタン削除
		StartCoroutine(LobiLogin());
		
		// The login coroutine yields before LobiGet starts, and this loop fills `rankingPanel` in
		// the same call, so every stage index has a panel by the time LobiGet reads it.
		for(int i = 0; i<g.ranking.Count ;i++){//ONEnable時にボタン生成値削除して再度生成
			
			GameObject butt = 
				Instantiate(panel,parentGrid.transform.position,Quaternion.identity) as GameObject;
			butt.name = "" + i;
			
			
			butt.transform.parent = parentGrid.transform;
			butt.transform.localScale = new Vector3(1,1,1);
			butt.transform.Find("no").gameObject.GetComponent<UILabel>().text = "ステージ" + (i + 1) + "";
			
			
			string score = g.TimeString(g.ranking[i].score) + string.Empty;
			// A score of 9999 means no time has been recorded.
			if(g.ranking[i].score == 9999){
				score = "--:--:--";
			}
			
			butt.transform.Find("score").gameObject.GetComponent<UILabel>().text = score;
			rankingPanel.Add(butt);

			// The panel at UserData.rankingPos gets the marker and a color tween.
			if(UserData.rankingPos == i){//シーン遷移時に現在の位置を表示
					if(now != null){
						GameObject nowob = Instantiate(now) as GameObject;
						nowob.transform.parent = butt.transform;
						nowob.transform.localPosition = new Vector3(-80f,0,0);
						nowob.transform.localScale = new Vector3(30f,30f,1f);
					}
					butt.transform.Find("Back").gameObject.GetComponent<TweenColor>().enabled = true;
				}
		}
		parentGrid.GetComponent<UIGrid>().Reposition();

		if(positionSet){
			//移動
			uic.SetPositionY(UserData.rankingPos);
			
		}
	}
	

}
