using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One stage's record: the best time in seconds (9999 = never cleared) and the three stars.
/// </summary>
[System.Serializable]
public class StageRecord {
	public float score = 9999;
	public bool star0;
	public bool star1;
	public bool star2;
}

/// <summary>
/// The game master, on the object named "GameMaster".
/// </summary>
public class game : MonoBehaviour {
	public static game g;
	public static GameObject gameMaster;
	public static bool onPlay;

	/// <summary>
	/// One record per opened stage, saved in PlayerPrefs.
	/// </summary>
	public List<StageRecord> ranking;
	public int stageNo;
	public int first;
	public int stageOpen;
	public bool miss;
	public int level;
	public GameObject cornBaseObj;
	public SelectLoader selectLoader;
	public float star0;
	public float star1;
	public float star2;
	public UILabel uiMarkTime;
	public UILabel uiMarkTime2;
	public UILabel uiMarkTime3;
	public float endTimeValue;
	// 横ドラッグ1ピクセルあたりの回転角
	public float rollSpeed = 0.5f;
	Vector2 slideStart;
	Quaternion slideRotation;

	void Awake(){
		g = this;
		gameMaster = gameObject;
		ranking = Ranking.LoadListValueWithKey<StageRecord>("ranking");
		if(ranking.Count == 0){
			ranking.Add(new StageRecord());
			Ranking.SaveListValueWithKey("ranking", ranking);
		}
		first = PlayerPrefs.GetInt("Tips");
	}

	public void FirstOn(){
		first = 1;
		PlayerPrefs.SetInt("Tips", first);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Seconds as "mm:ss:cc", e.g. 75.25 gives "01:15:25".
	/// </summary>
	public string TimeString(float time){
		int cs = (int)Mathf.Round(time * 100);
		return string.Format("{0:00}:{1:00}:{2:00}", cs / 6000, cs / 100 % 60, cs % 100);
	}

	/// <summary>
	/// Starts play of stageNo. A corn base placed by SelectLoader.Next2 (AdsMode) is kept.
	/// </summary>
	public void Next(){
		if(cornBaseObj == null || !cornBaseObj.GetComponent<setCorn_vertex>().AdsMode){
			if(cornBaseObj != null){
				Destroy(cornBaseObj);
			}
			selectLoader.Make();
		}
		ScreenChanger.Change(ScreenChanger.index["Play"]);
		onPlay = true;
	}

	void LevelUp(){
		level++;
	}

	void SliderPush(Vector2 pos){
		slideStart = pos;
		slideRotation = cornBaseObj.transform.rotation;
	}

	/// <summary>
	/// Turns the corn base about its up axis with the horizontal drag from SliderPush.
	/// </summary>
	void sliderSlide2(Vector3 pos){
		cornBaseObj.transform.rotation = Quaternion.AngleAxis((slideStart.x - pos.x) * rollSpeed, cornBaseObj.transform.up) * slideRotation;
	}

	void SliderOff(){
		slideRotation = cornBaseObj.transform.rotation;
	}
}
