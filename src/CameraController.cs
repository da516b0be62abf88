/*
 * Drives the main orthographic camera. Each frame it eases toward a target point set through
 * SetTargetPos or SetGameOverMode. During play it widens the view once the camera has climbed high
 * enough. In game-over mode it follows GetGameOverCamX horizontally and resizes the view toward
 * the target height. Reset must run before a game so StartY is set, because SetGameOverMode clamps
 * to it. Setting ReqSS saves one screenshot after the next render.
 */
using UnityEngine;
using System.IO;

public class CameraController : MonoBehaviour {
//カメラの動作モード
	enum CameraModes {
		MODE_NORMAL = 0,	// 通常ゲーム時
		MODE_GAMEOVER,		// ゲームオーバーモード
	};
	Vector3 TargetPos;					// カメラの目的座標
	CameraModes CameraMode;				// 現在のゲームモード
	GameController GameCtrl;			// ゲームコントローラ
	float ScreenWidth;					// 画面横幅
	bool WideMode;						// 視野角を広げるモード
	float StartY;						// カメラのスタート位置
	public float MinSize;				// カメラの最小視野角
	public bool ReqSS;					// スクリーンショット

	// Use this for initialization
	void Start () {
		ReqSS = false;
		TargetPos = transform.position;
		CameraMode = CameraModes.MODE_NORMAL;
		ScreenWidth = 640.0f;		// GameController.csも合わせて修正すること！
		WideMode = false;
		
		GameObject GameCtrlObj = GameObject.Find( "GameController" );
		GameCtrl = GameCtrlObj.GetComponent< GameController >();
	}
	
	// Update is called once per frame
	void Update () {
		// 目的座標に滑らかに移動する。
		Vector3 position = new Vector3();
		// Each frame closes 15% of the remaining gap. For example, with x at 0 and a target of 10,
		// x becomes 1.5, then 2.775.
		position.x = transform.position.x * 0.85f + TargetPos.x * 0.15f;
		position.y = transform.position.y * 0.85f + TargetPos.y * 0.15f;
		position.z = -10.0f;
		transform.position = position;
		
		// 視野角の調查
		if( CameraMode == CameraModes.MODE_GAMEOVER ) {
			// ゲームオーバーモードの場合
			TargetPos.x = GameCtrl.GetGameOverCamX( transform.position.y );
			// In game-over mode TargetPos.y doubles as the wanted view size. The size moves 20% of
			// the way toward it each frame and is never allowed below MinSize.
			float nextSize = GetComponent<Camera>().orthographicSize * 0.8f + TargetPos.y * 0.2f;
			if( nextSize < MinSize ) {
				nextSize = MinSize;
			}
			GetComponent<Camera>().orthographicSize = nextSize;
		} else {
			// ゲームプレイ中の場合
			if( WideMode == false ) {
				// 一定の高さを超えたら視野角を広げるモードにする
				if( position.y > 20.0f ) {
					// Once set, WideMode stays on, and from the next frame the view size converges
					// toward 1.5 times MinSize by 10% of the gap per frame.
					WideMode = true;
				}
			} else {
				// 視野角を広げる
				GetComponent<Camera>().orthographicSize = GetComponent<Camera>().orthographicSize * 0.9f + MinSize * 1.5f * 0.1f;
			}
		}
	}

	// スクリーンショット
	void OnPostRender() {
		if(ReqSS) {
			// Copies the full screen right after this camera has rendered, encodes it as PNG and
			// frees the texture before writing.
			Texture2D tex = new Texture2D(Screen.width, Screen.height);
			tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
			tex.Apply();
			byte[] imgData = tex.EncodeToPNG();
			Destroy( tex );
			// FileMode.Create overwrites any earlier ss.png. ReqSS is cleared afterward, so one
			// request yields one file.
			FileStream stream = File.Open(Application.persistentDataPath + "/ss.png", FileMode.Create);
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(imgData);
			bw.Close();
			ReqSS = false;
		}
	}
	
	// ゲームの初期状態
	public void Reset() {
		// カメラの初期状態に戻す処理
		float ScreenHeight = Screen.height * ScreenWidth / Screen.width;
		// For example, a 640x1136 screen gives a ScreenHeight of 1136 and a StartY of 5.68.
		StartY = ScreenHeight / 200.0f;		// 画面の拡大倍率から座標を計算
		transform.position = new Vector3( 0.0f, StartY, -10.0f );
		TargetPos = transform.position;
		CameraMode = CameraModes.MODE_NORMAL;
	}
	
	// カメラの目的座標を変更する
	public void SetTargetPos( float y ) {
		TargetPos.y = y;
	}
	
	// ゲームオーバーになったので、カメラモードを変更する。
	public void SetGameOverMode() {
		CameraMode = CameraModes.MODE_GAMEOVER;
		// Halves the height reached so far but never goes below the starting height. The Update
		// blend then uses this value as the target view size.
		TargetPos.y = TargetPos.y * 0.5f;
		if( TargetPos.y < StartY ) {
			TargetPos.y = StartY;
		}
	}
	
	// カメラ表示範囲の下端座標を取得
	public float GetBottomHeight() {
		// World y of the view's bottom edge, since orthographicSize is half the view height.
		return transform.position.y - GetComponent<Camera>().orthographicSize;
	}
}
