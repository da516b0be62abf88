/*
 * An offscreen camera that renders into its own texture. SetTarget moves it to an object, and
 * after one render it saves the picture as ss.png and deactivates itself, so each activation
 * yields a single capture. It writes the same file name that CameraController uses.
 */
using UnityEngine;
using System.IO;

// ゲームオーバー時のスクリーンショットを撮影するカメラ
public class CaptureCamera : MonoBehaviour {
	public int CaptureWidth;		// 撮影範囲
	public int CaptureHeight;
	RenderTexture texTarget;
	
	// Use this for initialization
	void Start () {
		// The third argument is the depth buffer size in bits. CaptureWidth and CaptureHeight must
		// be set before Start.
		texTarget = new RenderTexture( CaptureWidth, CaptureHeight, 24 );
		GetComponent<Camera>().targetTexture = texTarget;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnPostRender() {
		Texture2D tex = new Texture2D(CaptureWidth, CaptureHeight);
		tex.ReadPixels(new Rect(0f, 0f, CaptureWidth, CaptureHeight), 0, 0);
		tex.Apply();
		byte[] imgData = tex.EncodeToPNG();
		Destroy( tex );
		FileStream stream = File.Open(Application.persistentDataPath + "/ss.png", FileMode.Create);
		BinaryWriter bw = new BinaryWriter(stream);
		bw.Write(imgData);
		bw.Close();
		// Turning the object off stops further renders until something enables it again.
		gameObject.SetActive( false );
	}
	
	// 撮影位置を合わせる
	public void SetTarget( GameObject obj ) {
		// 位置だけ合わせる。
		float y = obj.transform.position.y;
		// Raises the camera so its bottom edge never goes below world y 0.
		if( y < GetComponent<Camera>().orthographicSize ) {
			y = GetComponent<Camera>().orthographicSize;
		}

		transform.position = new Vector3( obj.transform.position.x, y, -10 );
	}
}
