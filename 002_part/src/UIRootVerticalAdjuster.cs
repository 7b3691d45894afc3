/*
 * Each frame, in edit mode too, sets the UIRoot's manualHeight so that the width stays manualWidth
 * pixels at the screen's aspect.
 */
using UnityEngine;

/*
 * UIRootの画面サイズを
 * 横を640固定比率で自動調整する
 */
[ExecuteInEditMode]
public class UIRootVerticalAdjuster : MonoBehaviour {

	/** これを基線とする(単位はピクセル)*/
	public int manualWidth = 640;
	
	/** Update関数 */
	void Update () {
		UIRoot myRoot = GetComponent<UIRoot>();
		// Example: a 1080x1920 screen gives 1920*640/1080, which is 1137 after integer division.
		myRoot.manualHeight = Mathf.FloorToInt (Screen.height * manualWidth / Screen.width);
	}

}
