/*
 * A sprite effect that alternates two frames, named nameSprite plus _1 and _2, loaded from
 * Resources Textures/effect. It destroys itself when its Life runs out or when it falls below a
 * line under the camera view.
 */
using UnityEngine;

public class EffectCtrl : MonoBehaviour
{
	////////////////////////////////////////////////
	// 外部設定変数

	// カメラ
	private GameObject		MainCamera;
	private Camera			MainCameraComponent;

	// エフェクト画像
	public	string		nameSprite;

	// エフェクト生存時間 [s]
	public	float	Life;


	////////////////////////////////////////////////
	// 描画関連

	// 自身の描画用コンポーネント
	private SpriteRenderer	rndrSprite;
	
	// テクスチャ
	private	Sprite			sprImage00;
	private	Sprite			sprImage01;

	// タイマーカウンター
	private int Counter;


	// Textureを用意する
	Sprite GetSprite( string name )
	{
		// Resources フォルダの Textures/effect から指定名の Sprite要素を抽出する。
		Sprite[] sprites = Resources.LoadAll<Sprite>("Textures/effect");
		foreach( Sprite sprite in sprites )
		{
			if(sprite.name == name)
			{
				return sprite;
			}
		}
		return null;
	}


	// Use this for initialization
	void Start()
	{
		// 外部参照
		MainCamera = GameObject.Find( "Main Camera" );
		MainCameraComponent = MainCamera.GetComponent<Camera>();

		// 描画コンポーネント取得
		rndrSprite = GetComponent<SpriteRenderer>();

		// テクスチャ初期設定
		sprImage00 = GetSprite( nameSprite + "_1" );
		sprImage01 = GetSprite( nameSprite + "_2" );
	}
	

	// Update
	void Update()
	{
		// アニメーション表現
		Counter++;
		// Swaps happen only on every 8th frame, and bit 3 then alternates the image. Counter 8
		// shows the second frame and 16 the first, so each frame is held for 8 updates.
		if ( (Counter & 7) == 0 )
		{
			if ( (Counter & 8) == 0 )
			{
				rndrSprite.sprite = sprImage00;
			}
			else
			{
				rndrSprite.sprite = sprImage01;
			}
		}

		// 寿命制の場合
		if ( 0.0f < Life )
		{
			// A Life of zero or less means no time limit, and the effect then ends only by falling
			// below the screen.
			Life -= Time.deltaTime;
			if ( Life <= 0.0f )
			{
				Destroy( gameObject );
				return;
			}
		}

		// 画面下に来たら消去する
		float wy = MainCameraComponent.transform.position.y - 3.2f/MainCameraComponent.aspect - 1.0f;
		if ( transform.position.y < wy )
		{
			Destroy( gameObject );
			return;		
		}
	}
}
