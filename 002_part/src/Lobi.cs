/*
 * Drives the ranking and account bridges, which reply asynchronously. Each call names this
 * GameObject and a callback method, and each callback sets a flag (`login`, `sendaccess`,
 * `access`, `getRank`) that the coroutines here and outside callers poll. Logging in means
 * renaming an existing account or signing up a new one. Each stage has its own board, named
 * RankingID plus the one-based stage number. A fetch stores the top score and the player's own
 * rank per stage. If the server lacks the local best time, the fetch sends that time once and
 * fetches again before reporting done.
 */
using UnityEngine;
using System.Collections;
using Kayac.Lobi.SDK;

public class Lobi : MonoBehaviour {
	public UILabel uil;

	public string RankingID;

	/// <summary>
	/// Indexed by stage. The top score is "- - -" when the board is empty, and the order entry
	/// stays empty when the player has no rank.
	/// </summary>
	public string[] rankingLobiData = new string[40];
	public string[] rankingOrderData = new string[40];

	GameObject RecButton;

	//試し
	public string userName = "CORN";


	//空のRanking名を登録
	void Start(){
		for(int i = 0; i < 30 ; i++){
			rankingOrderData[i] = string.Empty;
		}
	}
	public bool login;
	public bool access;
	bool sendaccess;


	int tmp;

	public int GetAccess;
	int reGetCount;

	string cbMessage;

	public bool getRank;

	/// <summary>
	/// Runs the `json` text asset from Resources through the same callback, so the parsing can be
	/// exercised without a network request.
	/// </summary>
	public void Test(int i){
		access = true;
		tmp = i;
		
		TextAsset ta = Resources.Load("json") as TextAsset;

		GetRankingCallback(ta.text);
		

	}

	public void GetRankingData(int i){
		access = true;
		
		tmp = i;
		uil.text = "check";
		// Requests the whole board from the top. The reply arrives by name on GetRankingCallback,
		// and `tmp` tells that callback which stage it belongs to.
		LobiRankingAPIBridge.GetRanking(gameObject.name, 
		                                "GetRankingCallback", 
		                                RankingID + (i+1),
		                                LobiRankingAPIBridge.RankingRange.All,
		                                LobiRankingAPIBridge.RankingCursorOrigin.Top,
		                                1, 
		                                1);
		UserData.debug = "check " + i;
	}
	
	private void GetRankingCallback(string message)
	{
		uil.text = message;
		Debug.Log("score=" + message);
		// GetAccess counts how many fetch replies have arrived.
		GetAccess = GetAccess + 1;
		JSONObject jsonObj = new JSONObject(message);

		JSONObject resultObj = jsonObj.GetField("result");
		JSONObject orderObj = resultObj.GetField("orders");

		string ordername = "- - -";
		string score = string.Empty;
		string order = string.Empty;

		bool sendMode = false;

		UserData.debug = "stage" + tmp + "_orders " + orderObj.Count;
		// When the board has entries, the first entry's score string becomes the shown top score.
		if (orderObj.Count > 0) {
			string name = orderObj[0].GetField ("name").str;
			ordername = orderObj [0].GetField ("score").str;
			
			UserData.debug += "*";
			//自身のスコア取得
			JSONObject self_orderObj = resultObj.GetField ("self_order");
			if (self_orderObj.Count > 0) {
				order = resultObj.GetField ("self_order").GetField ("rank").str;
				UserData.debug += "*";
				score = resultObj.GetField ("self_order").GetField ("score").str;
				
				UserData.debug += "*";

				if(reGetCount == 0){
					// The server holds milliseconds, and the local best is converted the same way,
					// so 12.3456 s becomes 12346. A local score of 9999 means the stage has no
					// time. When a resend is needed, `reGetCount` limits it to once until the
					// count resets below.
					if(float.Parse(score) > Mathf.Round(game.g.ranking[tmp].score * 1000.0f) || game.g.ranking[tmp].score != 9999 && score == string.Empty){//自分がとっていないとき
						sendMode = true;
						reGetCount = reGetCount +1;
						SendGetTime(tmp);
					}
				}
				

			} else {
				UserData.debug = UserData.debug + "---" + game.g.ranking[tmp].score;
				if(reGetCount == 0){
					if(game.g.ranking[tmp].score != 9999 && score == string.Empty){//自分がとっていないとき
						sendMode = true;
						reGetCount = reGetCount +1;
						SendGetTime(tmp);
					}
				}

			}
			UserData.debug += "*";

		} else {
			
			
			UserData.debug = UserData.debug + "---" + game.g.ranking[tmp].score;
			if(reGetCount == 0){
				if (game.g.ranking[tmp].score != 9999 && score == string.Empty){//自分がとっていないとき
					sendMode = true;
					reGetCount = reGetCount +1;					
					SendGetTime(tmp);
				}
			}
			
		}
		
		UserData.debug = UserData.debug + "+++++" + sendMode;

		rankingLobiData[tmp] = ordername;
		rankingOrderData[tmp] = order;
		UserData.debug = UserData.debug + "/" + rankingOrderData[tmp] ;
		Debug.Log(ordername);	

		// `access` is cleared only when no resend is pending, so anyone waiting on it also waits
		// through the resend and the second fetch.
		if(!sendMode){
			access = false;		
			reGetCount = 0;
			UserData.debug += "_ok";
			getRank = true;
		}

	}
	

	/// <summary>
	/// A ready core leads to a rename, otherwise to a sign-up. `login` becomes true only in the
	/// rename or sign-up callback, so if CanSignUp rejects the request, pollers keep waiting.
	/// </summary>
	public void LobiLogin(){

			login = false;
		userName = UserData.userName;

		if (LobiCoreBridge.IsReady ()) {
			uil.text = "アカウント作成　？";
			UserData.debug = "アカウント作成済み" + userName + "/";
			ChangeName(userName);
		} else {
			UserData.debug = "アカウント作成がまだ";
			SighUp (userName);
		}
	}
	void LoginSendGetTime(int stageNo){
		UserData.debug = "Send" + stageNo;

		getRank = false;
		StartCoroutine(LoginSendRankingGetColo(stageNo));
	}
	/// <summary>
	/// The order is: log in, send, wait for `sendaccess` to clear, then fetch again.
	/// </summary>
	IEnumerator LoginSendRankingGetColo(int stageNo){
		LobiLogin ();
		while(login == false){
			yield return null;
		}	

		SendRanking ( stageNo);
		
		while(sendaccess){
			yield return null;
		}	

		GetRankingData (stageNo);

	}

	/// <summary>
	/// Skips login, because it is reached from the fetch callback after login has already happened.
	/// </summary>
	void SendGetTime(int stageNo){
		UserData.debug = "Send" + stageNo;
		
		getRank = false;
		StartCoroutine(SendRankingGetColo(stageNo));
	}

	IEnumerator SendRankingGetColo(int stageNo){


		SendRanking ( stageNo);
		
		while(sendaccess){
			yield return null;
		}	
		
		GetRankingData (stageNo);
		
	}

	void SendTime(int stageNo){
		StartCoroutine(SendRankingColo(stageNo));
	}
	IEnumerator SendRankingColo(int stageNo){
		LobiLogin ();
		while(login == false){
			yield return null;
		}	
		SendRanking ( stageNo);
		
		while(sendaccess){
			yield return null;
		}	
	}

	public void SendRanking(int stageNo)
	{
		userName = UserData.userName;
		// Seconds become whole milliseconds, e.g. 12.3456s sends 12346, to the board that
		// GetRankingData reads.
		long tmp = (long)Mathf.Round (game.g.ranking [stageNo].score * 1000.0f);
		Debug.Log(">>>>>" + tmp);	
		// Set before the call and cleared by SendRankingCallback. The coroutines poll it to know
		// when the send has finished.
		sendaccess = true;
		LobiRankingAPIBridge.SendRanking(gameObject.name, "SendRankingCallback", RankingID+(stageNo+1), tmp);
	}
	private void SendRankingCallback(string Message)
	{	
		UserData.debug = "登録完了";
		cbMessage = Message;
		sendaccess = false;
		
	}


	/// <summary>
	/// Called every frame by RankingLoader, so the button's visibility tracks `login`.
	/// </summary>
	public void ShowRankingButton(GameObject g){
		if(login){
			g.SetActive (true);
		} else {
			g.SetActive (false);
		}
	}

	public void ShowRanking()
	{
		UserData.debug = "rankingLogin中・・・";
		LobiRankingBridge.PresentRanking ();
	}


	private void SendAccountCallBack(string Message)
	{
		cbMessage = Message;
		Debug.Log (Message);
	}


	public bool SighUp(string userName)
	{
		
		if (!CanSignUp(userName))
		{
			return false;
		}
		
		UserData.debug = "ユーザ登録 ";
		uil.text = "ユーザ登録　？";
		LobiCoreAPIBridge.SignupWithBaseName(gameObject.name, "SignupWithBaseNameCallback", userName);
		return true;
	}

	private void SignupWithBaseNameCallback(string message)
	{
		UserData.debug = "ユーザ登録が済";
		cbMessage = message;
		login = true;

	}



	/// <summary>
	/// Rejects an empty name. When offline, it also calls ScreenChanger.OverRideOFF and shows a
	/// message on the label.
	/// </summary>
	private bool CanSignUp(string userName)
	{		uil.text = "サインアップ　？";
		if (string.IsNullOrEmpty(userName))
		{
			return false;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable) {//インターネットに接続できるか
			ScreenChanger.OverRideOFF ();
			uil.text = "ネットワークに繋がっていない";
			return false;
		}
		return true;
	}

	public bool ChangeName(string userName)
	{		uil.text = "ユーザ名変更　？";
		if (!CanSignUp(userName))
		{
			return false;
		}
		
		UserData.debug = "ユーザname change ";
		uil.text = "ユーザ名変更 要請";
		LobiCoreAPIBridge.UpdateUserName(gameObject.name, "ChangeNameCallback", userName);
		return true;
	}
	
	private void ChangeNameCallback(string message)
	{
		cbMessage = message;
		uil.text = "ユーザ名変更完了";
		login = true;
	}
}
