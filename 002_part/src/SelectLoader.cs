/*
 * Prepares the stage-select grid from child panels that already exist. Each panel is renamed to
 * its index and given a full-width number, the model level from its stage CSV, its best time and
 * three stars. Panels beyond the ranking count are locked. Next stores the chosen index in stageNo
 * and calls g.Next. Make reads that stage's CSV (0 model resource, 1 end time, 2–4 star times, 5
 * map digits) and builds the course from it. MoveR and MoveL scroll the grid in 200-unit columns,
 * three stages per column.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectLoader : MonoBehaviour {
	public Transform ViewPanel;
	public GameObject parentGrid;
	public GameObject panel;
	game g;
	public UICenterOnChild uic;
	public bool positionSet;//panelの中にグリッドが置かれTrueの時
	Vector3 defaultPos;
	public GameObject now;
	public GameObject[] cornBase;
	public int stageCount;
	public int gridX;
	public bool moveflug;
	public int clearStage = 5;
	Ranking ranking = new Ranking();
	/// <summary>
	/// Full-width digits, indexed by value.
	/// </summary>
	string[] zen = new string[]{"０","１","２","３","４","５","６","７","８","９"};
	string[] mdl = new string[]{"sin8.mdl","sin10.mdl","sin12.mdl","sin13.mdl","sin14.mdl","sin16.mdl"};
	/// <summary>
	/// Maps a model resource name from a stage CSV to its level label. Any name outside `mdl` makes
	/// the lookup throw.
	/// </summary>
	Dictionary<string,string> mdlDic = new Dictionary<string, string>();


	void Awake(){
		g = GameObject.Find("GameMaster").GetComponent<game>();
		defaultPos = ViewPanel.localPosition;//panelが中にグリッドがある場合
		
		for(int i = 0;i < mdl.Length;i++){
			mdlDic.Add(mdl[i],"つぶレベル" + (i+1));
		}
	}
	
	void DeletePanel(){//リロード
		
		int childNum = parentGrid.transform.childCount;
		
		for (int i=childNum-1; i>-1; i--){
			Transform child = parentGrid.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		
	}
	
	//--------------------------ステージ選択画面初期化
	void OnEnable () {
		parentGrid.GetComponent<UIGrid>().Reposition();
		int childNum = 0;
		foreach(Transform child in parentGrid.transform){
			child.gameObject.name = "" + childNum;//子供の名前を数字に
			UIButtonMessage bmObj = child.gameObject.GetComponent<UIButtonMessage>();
			UIButtonScale bsObj = child.gameObject.GetComponent<UIButtonScale>();
			bmObj.target = gameObject;//ボタン押す当射コードにgameObject（ボタン自体はセレクトＣ）を渡してる
			// The label number is one-based. For example, index 11 shows 12, built as `zen[1]`
			// followed by `zen[2]`.
			int select = childNum + 1;
			if(select < 10){
				child.Find("score").GetComponent<UILabel>().text = "ステージ" + zen[select];//パネルの値
			}else{
				child.Find("score").GetComponent<UILabel>().text = "ステージ" + zen[select/10] + zen[select%10];//パネルの値
			}
			
			
			// Indices at or past `ranking.Count` show the lock texture, and their button scripts
			// are disabled.
			if(childNum >= game.g.ranking.Count){//開くことができないステージが表示してある項目
				child.Find("Texture").gameObject.SetActive(true);
				bsObj.enabled = false;
				bmObj.enabled = false;
				
			}else{
				TextAsset ta = Resources.Load("stage" + childNum) as TextAsset;{//CSVのモデル名表示
					string[] opt = ta.text.Split(',');
					child.Find("no").GetComponent<UILabel>().text = mdlDic[opt[0]];
				}
				bsObj.enabled = true;
				bmObj.enabled = true;
				child.Find("Texture").gameObject.SetActive(false);
				
				if(game.g.ranking[childNum].score == 9999){
					child.Find("time").GetComponent<UILabel>().text = "--:--:--";
				}else{
					child.Find("time").GetComponent<UILabel>().text = "タイム" + game.g.TimeString(game.g.ranking[childNum].score);
				}

				string stars = string.Empty;
				if(g.ranking[childNum].star0){
					stars += "★";
				}else{
					stars += "☆";
				}
				if(g.ranking[childNum].star1){
					stars += "★";
				}else{
					stars += "☆";
				}
				if(g.ranking[childNum].star2){
					stars += "★";
				}else{
					stars += "☆";
				}
				child.Find("star").GetComponent<UILabel>().text = stars;
			}

			Debug.Log("panel" + childNum);
			childNum ++;
		}
		stageCount = childNum;
		// Integer division picks the column. For example, stageNo 7 gives gridX -2.
		gridX = -game.g.stageNo/3;//stageのよって
		moveflug = false;
		if(positionSet){
			uic.SetPositionX(gridX);
		}

		// On the first run, the Tips screen replaces this one. Otherwise, a positive `stageOpen`
		// overlays StageAdd once and is then set to -1.
		if(game.g.first == 0){
			ScreenChanger.Change(ScreenChanger.index["Tips"]);
		}else if(game.g.stageOpen > 0){
			ScreenChanger.OverRide(ScreenChanger.index["StageAdd"]);
			game.g.stageOpen = -1;//プレイ済み
		}
	}

	void Next(GameObject go){
		// Relies on OnEnable having renamed each panel to its index.
		int stageInt = int.Parse(go.name);//子供の名前を数字にしてあるから
		g.stageNo = stageInt;
		g.Next();
	}
	
	public void Make(){
		
		int stageInt = g.stageNo;
			TextAsset ta = 
				Resources.Load("stage"+ stageInt) as TextAsset;{//CSVのトラック呼び込みと展開
				string[] opt = ta.text.Split(',');
				
				GameObject cornBaseObj =
				
				Instantiate(Resources.Load("" + opt[0])) as GameObject;////cornBase
					cornBaseObj.name = "" + stageInt;
					g.cornBaseObj = cornBaseObj;
				string star = string.Empty;
				if(g.ranking[stageInt].star0){
					star = "★";
				}else{
					star = "☆";
				}
				
				// The three star times, parsed as seconds, are copied to the game and also shown
				// on the labels.
				g.star0 = float.Parse(opt[2]);
				g.star1 = float.Parse(opt[3]);
				g.star2 = float.Parse(opt[4]);
				g.uiMarkTime.text = star + opt[2] + "秒";
			
				if(g.ranking[stageInt].star1){
					star = "★";
				}else{
					star = "☆";
				}
				g.uiMarkTime2.text =  star +opt[3] + "秒";
				
				if(g.ranking[stageInt].star2){
					star = "★";
				}else{
					star = "☆";
				}
				g.uiMarkTime3.text =  star +opt[4] + "秒";
				g.endTimeValue = float.Parse(opt[1]);
			setCorn_vertex sc  = cornBaseObj.GetComponent<setCorn_vertex>();
			// Line breaks, tabs and spaces are removed so every remaining character is a single map
			// digit.
			opt[5] = opt[5].Replace("\r\n",string.Empty);
			opt[5] = opt[5].Replace("\n",string.Empty).Replace("\t",string.Empty);
			opt[5] = opt[5].Replace(" ",string.Empty);
			// Every remaining character must be a digit, because int.Parse throws on anything
			// else.
			sc.map = new int[opt[5].Length];
                for (int j = 0; j < opt[5].Length; j++)
                {
                    sc.map[j] = int.Parse(opt[5].Substring(j, 1));
                }

                
			sc.SetCorn();
			
			FadeManager.Instance.FadeOut(0.4f);
			
		}	
		
		
		
	}

	void Next2(GameObject go){///★広告から来たときのスタート

		// The button's parent carries the index name, which also selects the prefab in `cornBase`.
		int no = int.Parse(go.transform.parent.gameObject.name);//子供の名前を数字にしてあるから

		GameObject cornBaseObj = 
		
			Instantiate(cornBase[no]) as GameObject;////cornBase
		cornBaseObj.GetComponent<setCorn_vertex>().AdsMode = true;
		cornBaseObj.name = "" + no;
		g.cornBaseObj = cornBaseObj;

		g.Next();

	}
	void MoveR(){
		// The current column comes from the panel's x position divided by 200, truncated. On the
		// first MoveR, an offset of stageCount/3-1 is added (5 when there are 18 stages), and the
		// column is capped at that same value.
		gridX = (int)ViewPanel.localPosition.x/200;//現在位置
		if(moveflug == false){
			gridX = gridX + stageCount/3-1;
			moveflug = true;
		}
		if(gridX < stageCount/3-1){//最大値
			gridX ++;
		}
		Debug.Log("grid" + gridX);
		if(positionSet){
			uic.SetPositionX(gridX);
		}


	}
	void MoveL(){
		gridX = (int)ViewPanel.localPosition.x/200;//現在位置
		if(moveflug){
			gridX = gridX - stageCount/3 +1;
			moveflug = false;
		}
		
		// With 18 stages, the column can move left down to -7.
		if(gridX > -stageCount/3-1){//最小値
			gridX --;
		}
		Debug.Log("grid" + gridX);
		if(positionSet){
			uic.SetPositionX(gridX);
		}

	}
}
