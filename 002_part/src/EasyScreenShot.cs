/*
 * Inspector flags start one of three captures; LateUpdate checks them and clears each one when it
 * fires. areaCap renders this camera at pictureSize. On renders it at the screen's aspect, scaled
 * so the longer side equals maxScale. GameViewCap hands the whole screen to
 * Application.CaptureScreenshot at gameViewScale. The first two render into a temporary
 * RenderTexture over an opaque black background, read it into a Texture2D, restore the camera, and
 * write Filename plus counter as a PNG. When drawFrame is set, OnDrawGizmos marks the pictureSize
 * area in the view, using the Game view size read through editor reflection.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class EasyScreenShot : MonoBehaviour {

	/// <summary>
	/// Becomes part of every file name and grows after each capture, so successive shots get new
	/// names instead of overwriting.
	/// </summary>
	public int counter=0;
	
	[Header("Pictureサイズを指定してキャプチャー（UIはCanvasにカメラをセット)")]
	public bool drawFrame;
	public bool areaCap;
	public bool On;
	public bool GameViewCap;
	public string Filename = "ScreenShot";
	public float cameraFrameZ = 10f;
	public Vector2 pictureSize = new Vector2(720 , 1280);
	[Header("最大Sizeを指定してキャプチャー（UIはCanvasにカメラをセット)")]
	public float maxScale = 2048;
	[Header("GameView　に倍率を指定してキャプチャー")]
	public int gameViewScale = 2;
	
	
	void LateUpdate() {
		if(areaCap) {
			// The flag is cleared first, so one set of the flag gives one capture.
			areaCap = false;
			Take2();
			counter++;
		}
		if(On) {
			On = false; 
			Take();
			counter++;
		}
		
		if(GameViewCap) {
			GameViewCap = false;
			// Clamps the supersize factor to 1 to 4, e.g. 7 becomes 4 and 0 becomes 1.
			if(gameViewScale>4)gameViewScale = 4;
			if(gameViewScale<1)gameViewScale = 1;
			Application.CaptureScreenshot(Filename+counter+".png" , gameViewScale);//現在の画面をスクショ
			counter++;
		}
	}

	private void Take() {
		Camera cam = GetComponent<Camera>();
		Color bgColor = cam.backgroundColor;
		// The background is forced to opaque black only for this render and restored afterwards.
		cam.backgroundColor = new Color(0, 0, 0, 1);
		int max = Mathf.Max(Screen.width,Screen.height);
		// Example: a 1080x1920 screen with maxScale 2048 gives max 1920, cw = 2048*1080/1920 =
		// 1152 and ch = 2048.
		int cw = (int)(maxScale * Screen.width/max);
		int ch = (int)(maxScale * Screen.height/max);
		
		RenderTexture rt = new RenderTexture(cw , ch, 16, RenderTextureFormat.ARGB32);
		rt.Create();
		
		Texture2D tex = new Texture2D(cw , ch , TextureFormat.ARGB32 , false,false);
		
		cam.targetTexture = rt;
		// Render draws the camera right away into rt; rt must then be the active texture for
		// ReadPixels to read it.
		cam.Render();
		RenderTexture.active = rt;
		tex.ReadPixels(new Rect(0, 0, cw, ch), 0, 0);
		tex.Apply();
		
		cam.backgroundColor = bgColor;
		// Clearing targetTexture sends the camera back to drawing on screen.
		cam.targetTexture = null;
		RenderTexture.active = null;
		
		OutputFile(tex);
		// Released once written, in edit mode too.
		DestroyImmediate(rt);
		DestroyImmediate(tex);
	}
	
	
	
	protected void Take2() {
		RenderTexture rt = null;
			// pictureSize is truncated to whole pixels, both here and in the ReadPixels rectangle.
			rt = new RenderTexture((int)pictureSize.x, (int)pictureSize.y, 16, RenderTextureFormat.ARGB32);
			rt.Create();
		
		Texture2D tex = null;
			tex = new Texture2D((int)pictureSize.x, (int)pictureSize.y, TextureFormat.ARGB32, false);

		Camera cam = GetComponent<Camera>();
		Color bgColor = cam.backgroundColor;
		cam.backgroundColor = new Color(0, 0, 0, 1);
		
		cam.targetTexture = rt;
		cam.Render();
		RenderTexture.active = rt;
		tex.ReadPixels(new Rect(0, 0, (int)pictureSize.x, (int)pictureSize.y), 0, 0);
		tex.Apply();
		
		cam.targetTexture = null;
		RenderTexture.active = null;
		
		cam.backgroundColor = bgColor;
		
		OutputFile(tex);
		DestroyImmediate(rt);
		DestroyImmediate(tex);
	}
	
	
	
	public void OutputFile (Texture2D tex){
		byte[] bytes = tex.EncodeToPNG();
		string ex = ".png";
		// A relative Filename resolves against the process's current directory, and an existing
		// file of that name is replaced.
		System.IO.File.WriteAllBytes(Filename+counter+ex, bytes);
	}
	
	void OnDrawGizmos() {
		if(drawFrame)
		{
			Camera cam = GetComponent<Camera>();
			float fov = cam.fieldOfView;
			float orthographicSize = cam.orthographicSize;
			float farClipPlane = cam.farClipPlane;
			float nearClipPlane = cam.nearClipPlane;
			float aspect = cam.aspect;
			
			Gizmos.color = new Color(0f, 0f, 1f, 0.3f);
			
			Matrix4x4 matrixBackup = Gizmos.matrix;
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(aspect, 1.0f, 1.0f));
			if (cam.orthographic) {
				Gizmos.DrawWireCube(new Vector3(0, 0, (farClipPlane - nearClipPlane) / 2 + nearClipPlane),
					new Vector3(orthographicSize * 2, orthographicSize * 2, farClipPlane - nearClipPlane));
			} else {
				Gizmos.DrawFrustum(Vector3.zero, fov, farClipPlane, nearClipPlane, 1.0f);
			}
			Gizmos.matrix = matrixBackup;
			
			
			float nowZ = cameraFrameZ;
			Vector2 win = GetMainGameViewSize();
			// cRt is the Game view's height over its width, and rt is the half-width of the
			// pictureSize frame in viewport units. Example: a 720x1280 picture in a 1080x1920 view
			// gives (0.5625/2)*1.778 = 0.5, so the frame spans the full width.
			float cRt = (win.y/win.x);
			float rt = ((pictureSize.x/pictureSize.y)/2)*cRt;
			
			// The frame always spans the full viewport height and runs 0.5±rt across.
			Vector3 P1 = cam.ViewportToWorldPoint(new Vector3(0.5f+rt,0f,nowZ));
			Vector3 P2 = cam.ViewportToWorldPoint(new Vector3(0.5f-rt,1f,nowZ));
			Vector3 P3 = cam.ViewportToWorldPoint(new Vector3(0.5f-rt,0f,nowZ));
			Vector3 P4 = cam.ViewportToWorldPoint(new Vector3(0.5f+rt,1f,nowZ));
			
			Gizmos.color = Color.white;
			Gizmos.DrawLine(P1, P1 + (P3 - P1) / 5);
			Gizmos.DrawLine(P3, P3 - (P3 - P1) / 5);
			Gizmos.DrawLine(P1, P1 + (P4 - P1) / 5);
			Gizmos.DrawLine(P4, P4 - (P4 - P1) / 5);
			
			Gizmos.DrawLine(P2, P2 + (P4 - P2) / 5);
			Gizmos.DrawLine(P4, P4 - (P4 - P2) / 5);
			Gizmos.DrawLine(P2, P2 + (P3 - P2) / 5);
			Gizmos.DrawLine(P3, P3 - (P3 - P2) / 5);
			
			Gizmos.DrawLine(
				cam.ViewportToWorldPoint(new Vector3(0.5f,0.6f,nowZ)),
				cam.ViewportToWorldPoint(new Vector3(0.5f,0.4f,nowZ))
				);
			Gizmos.DrawLine(
				cam.ViewportToWorldPoint(new Vector3(0.6f,0.5f,nowZ)),
				cam.ViewportToWorldPoint(new Vector3(0.4f,0.5f,nowZ))
				);
		}
	}
	
	
	public Vector2 GetMainGameViewSize()
	{
	      // Resolves the editor's GameView type by name, so this only works where the UnityEditor
	      // assembly is loaded. The non-public static size method is then invoked through
	      // reflection.
	      System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
	      System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
	      System.Object Res     = GetSizeOfMainGameView.Invoke(null,null);
	      return (Vector2)Res;
	}
}
