/*
 * Keeps a set of same-sized "films": each film's RawImage shows its own RenderTexture, and each
 * has a matching Texture2D. The camera renders into one film at a time, and the finder object, if
 * set, shows that same film. ResetSet builds all of this on Awake and whenever the reset flag is
 * set. Shot moves the camera to the next film, wrapping back to the first. Setting On (Shutter
 * does this) makes the next Update copy every film into its Texture2D, and OutputFile writes the
 * first one as PNG.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraShot : MonoBehaviour {
	private const float wakeUpTime = 0.2f;
	
	private float awake_time;
	private Camera cam;
	private RenderTexture[] rt;
	private Texture2D[] tex;
	public GameObject finder;
	public GameObject[] film;
	/// <summary>
	/// Index of the film the camera currently renders into, kept in 0 to film.Length-1.
	/// </summary>
	private int shotCount = 0;
	
	public bool On;
	public bool reset;
	public System.Action ResultHandler;
	public string Filename = "test.png";
	public float cameraFrameZ = 0.1f;
	public Vector2 pictureSize = new Vector2(512, 256);

	void Awake() {
		awake_time = Time.time;
		cam = GetComponent<Camera>();
		ResetSet();
	}

	public void Shutter() {
		On = true;
	}
	
	private void ResetSet() {
		Debug.Log ("Film Reset");
		shotCount = 0;
		// A reset releases the films it replaces.
		if(rt != null) for(int i = 0;i<rt.Length;i++){ DestroyImmediate(rt[i]); DestroyImmediate(tex[i]); }
		// ピクセルサイズに合わせ rendertTexture生成
		rt = new RenderTexture[film.Length];
		tex = new Texture2D[film.Length];
		for(int i = 0;i<film.Length;i++){
			rt[i] = new RenderTexture((int)pictureSize.x, (int)pictureSize.y, 16, RenderTextureFormat.ARGB32);
			rt[i].Create();
			// Every film entry needs a RawImage component, because its texture is replaced by the
			// new RenderTexture here.
			film[i].GetComponent<RawImage>().texture = rt[i];
			
			// ↑で生成したものと同じサイズのテクスチャ生成
			tex[i] = new Texture2D((int)pictureSize.x, (int)pictureSize.y, TextureFormat.ARGB32, false);
			tex[i].name = "pict" + i;
		}
		// The first film needs to exist here, since the camera and finder always start on rt[0].
		cam.targetTexture = rt[0];
		
		// fineder生成
		if(finder != null)
		{
			finder.GetComponent<Renderer>().material.mainTexture = rt[0];
			// Keeps the finder's x scale and sets y to match the picture's aspect, e.g. x 2 with
			// the default 512x256 gives y 1.
			finder.transform.localScale =new Vector3(finder.transform.localScale.x,finder.transform.localScale.x*(pictureSize.y/pictureSize.x),1);
		}
	}
	
	
	void Update() {
		
		if(On) {
			Take();
			On = false;
		}
		if(reset)
		{
			ResetSet();
			reset = false;
		}
		
	}
	
	public void Shot(){
		
		// Example with 3 films: shotCount 2 becomes 3, which is not below 3, so it wraps to 0.
		shotCount++;
		if(shotCount >= film.Length)
		{
			shotCount = 0;
		}
		cam.targetTexture = rt[shotCount];
		if(finder != null)
		{
			finder.GetComponent<Renderer>().material.mainTexture = rt[shotCount];
		}
	}
	
	protected void Take() {
		for(int i = 0;i<film.Length;i++){
			// ReadPixels copies from whichever RenderTexture is active, so each film is made
			// active before its copy; Apply then uploads the pixels into the Texture2D.
			RenderTexture.active = rt[i];
			tex[i].ReadPixels(new Rect(0, 0,(int)pictureSize.x,(int)pictureSize.y), 0, 0);
			tex[i].Apply();
		}
	}
	
	public void OutputFile (){
		byte[] bytes = tex[0].EncodeToPNG();
		System.IO.File.WriteAllBytes(Filename, bytes);
	}
	
	void OnDrawGizmos() {
		Camera cam = GetComponent<Camera>();
		float fov = cam.fov;
		float orthographicSize = cam.orthographicSize;
		float farClipPlane = cam.farClipPlane;
		float nearClipPlane = cam.nearClipPlane;
		float aspect = cam.aspect;
		
		Gizmos.color = new Color(0f, 0f, 1f, 0.3f);
		
		Matrix4x4 matrixBackup = Gizmos.matrix;
		// The x axis is scaled by the aspect so that DrawFrustum, given aspect 1, matches the
		// camera's real width.
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(aspect, 1.0f, 1.0f));
		if (cam.orthographic) {
			Gizmos.DrawWireCube(new Vector3(0, 0, (farClipPlane - nearClipPlane) / 2 + nearClipPlane),
				new Vector3(orthographicSize * 2, orthographicSize * 2, farClipPlane - nearClipPlane));
		} else {
			Gizmos.DrawFrustum(Vector3.zero, fov, farClipPlane, nearClipPlane, 1.0f);
		}
		// Restoring the matrix lets the corner marks below use plain world positions.
		Gizmos.matrix = matrixBackup;
		
		
		float nowZ = cameraFrameZ;
		// Viewport corners at depth cameraFrameZ: P1 bottom-right, P2 top-left, P3 bottom-left, P4
		// top-right.
		Vector3 P1 = cam.ViewportToWorldPoint(new Vector3(1f,0f,nowZ));
		Vector3 P2 = cam.ViewportToWorldPoint(new Vector3(0f,1f,nowZ));
		Vector3 P3 = cam.ViewportToWorldPoint(new Vector3(0f,0f,nowZ));
		Vector3 P4 = cam.ViewportToWorldPoint(new Vector3(1f,1f,nowZ));
		
		Gizmos.color = Color.white;
		
		// Each frame edge is drawn as two stubs, one fifth of its length, from its two ends, so
		// only corner brackets show.
		Gizmos.DrawLine(P1, P1 + (P3 - P1) / 5);
		Gizmos.DrawLine(P3, P3 - (P3 - P1) / 5);
		Gizmos.DrawLine(P1, P1 + (P4 - P1) / 5);
		Gizmos.DrawLine(P4, P4 - (P4 - P1) / 5);
		
		Gizmos.DrawLine(P2, P2 + (P4 - P2) / 5);
		Gizmos.DrawLine(P4, P4 - (P4 - P2) / 5);
		Gizmos.DrawLine(P2, P2 + (P3 - P2) / 5);
		Gizmos.DrawLine(P3, P3 - (P3 - P2) / 5);
		
		// Centre cross spanning 0.4 to 0.6 of the viewport on each axis.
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
