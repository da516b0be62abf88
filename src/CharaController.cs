/*
 * One falling character. It starts as a cursor hanging near the top of the camera view under a
 * parachute. The player grabs and drags it, and can release it only where its bottom edge sits
 * just above the top edge of the object GameController reports as last placed. After release,
 * physics takes over. On the first touch with another character it records the new height as
 * Score, moves the camera target, grades how centred the landing was with balloons, effects and
 * sounds, raises the difficulty and asks for the next cursor. Initialize must run before Update,
 * because it sets up the sprites, controller references and collision rectangle. A tilt past about
 * 30 degrees switches the character to its broken sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaController : MonoBehaviour {
	// このスクリプトが貼り付けられているオブジェクトは、
	// 全て落ちる沢山のキャラクターのプレハブに貼り付けられている。
	public int CharaSize;		// キャラクターの種類
	public int Rarity = 0;		// このキャラクターのレア度 0:N,1:R,2:SR
	public string Lover00;		// このキャラクターと組みになるキャラへの参照
	Sprite sprDefault;			// 通常グラフィック
	Sprite sprBreak;			// 壊れグラフィック
	SpriteRenderer renderSprite;// このゲームオブジェクトの描画用コンポーネント
	GameObject MainCamera;		// 落ちながら座標を合わせるカメラ
	Camera MainCameraComponent;	// 落ちながら座標を合わせるカメラ
	bool FirstTime;				// 接地前判定
	bool CursorMode;			// 落ちてゆくカーソル
	public bool Broken;			// キャラが壊れた
	GameController GameCtrl;		// ゲームコントローラ
	float CursorScale = 0.75f;	// カーソルモードのサイズ
	
	// ドラッグ関連の変数
	Vector3 HomePosition;		// カーソルの基本場所
	/// <summary>
	/// Added to HomePosition each frame to place the cursor. It follows the pointer while grasped
	/// and decays toward zero otherwise.
	/// </summary>
	Vector3 Offset;				// カーソルの基本場所からの移動量
	/// <summary>
	/// Starts false, so a new cursor first slides in from its initial offset before it can be
	/// grabbed.
	/// </summary>
	bool Enable;				// 移動量が減衰している時はfalse
	bool IsGrasped;				// キャラを掴んでいる時はtrue
	bool AllowDrop;				// 地面に接触して落とせる場合はtrue

	bool IsBench;				// ベンチとして使用する時はtrue
	Text textDebug;				// テスト用テキスト
	GameObject Parachute;		// パラシュート
	public Vector2 ParachuteOfst;	// パラシュートの座標オフセット
	int Timer;
	public string PutSEName;	// 着地SE
	bool ExistEffect;			// キラキラエフェクトを生成済みの場合はtrue
	/// <summary>
	/// Shared by every character, so balloons alternate sides across the whole game, not per
	/// character.
	/// </summary>
	static int FukidashiCount;	// 偶数は左側、奇数は右側、に表示する
	
	// 判定用矩形
	Vector3[] ColiRect;
	public bool UsePolyCollider;
	
	// Use this for initialization
	void Start () {
		// 必要なオブジェクトをロードする
		Canvas canvasObj = FindObjectOfType(typeof(Canvas)) as Canvas;
		foreach( Transform tf in canvasObj.transform ) {
			if( tf.name == "TextDebug" ) {
				textDebug = tf.gameObject.GetComponent<Text>();
			}
		}
		Timer = 0;
		ExistEffect = false;
	}
	
	// Graphics から画像を読みだす
	Sprite GetSprite( string name ) {
		string[] FileNames = new string[]{
			"character_0",
			"character_1",
			"character_2",
			"character_3",
		};
		foreach( string FileName in FileNames ) {
			Sprite[] resources = Resources.LoadAll<Sprite>("Textures/" + FileName);
			foreach(Sprite sp in resources) {
				if(sp.name == name) {
					return sp;
				}
			}
		}
		return null;
	}
	
	// 初期化
	public void Initialize( bool cursor, bool bench = false ) {
		renderSprite = GetComponent<SpriteRenderer>();
		
		// テクスチャ名、名前から判断し、通常画像、壊れ画像をロードする。
		string charaname = this.name.Replace( "(Clone)", string.Empty );
		if( charaname != "bench01" ) {
			sprDefault = GetSprite( charaname );
			sprBreak   = GetSprite( charaname + "2" );
		}
		renderSprite.sprite = sprDefault;
		IsBench = bench;

		if( IsBench ) {
			FirstTime = false;
		} else {
			// 落ちるキャラクターの設定。
			float ScaleFactor = 0.95f;       // 8ビットっぽくはみ出るようにする
			BoxCollider2D body = GetComponent<BoxCollider2D>();
			// Shrinks the box to 95% in each direction before the collision corners are taken from
			// it below, so ColiRect uses the shrunk size.
			body.size = new Vector2(body.size.x * ScaleFactor, body.size.y * ScaleFactor);

			FirstTime = true;
			// Cursors start at 0.75 scale; grabbing switches to full scale.
			transform.localScale = new Vector3( CursorScale, CursorScale, 1.0f );
		}		
		
		GameObject GameCtrlObj = GameObject.Find( "GameController" );
		GameCtrl = GameCtrlObj.GetComponent< GameController >();
		CursorMode = cursor;
		Broken = false;
		
		// ドラッグ用の初期化
		IsGrasped = false;
		AllowDrop = false;
		
		MainCamera = GameObject.Find( "Main Camera" );
		MainCameraComponent = MainCamera.GetComponent<Camera>();
		// Needs MainCameraComponent, found just above. Otherwise HomePosition would stay unset.
		GetHomePosition();
		// Places the new cursor 5 units above its home, from where it scrolls down while Enable is
		// false.
		Offset = new Vector3( 0.0f, 5.0f, 0 );
		
		// カーソル時の初期化
		if( CursorMode ) {
			// 当たり判定
			BoxCollider2D body = GetComponent<BoxCollider2D>();

			// 位置
			transform.position = HomePosition + Offset;
			
			// パラシュート
			if( Rarity > 0 ) {
				Parachute = Instantiate( Resources.Load( "Prefab/Parachute01" ) ) as GameObject;
			} else {
				Parachute = Instantiate( Resources.Load( "Prefab/Parachute00" ) ) as GameObject;
			}
			// Sits on the top edge of the box plus ParachuteOfst, one unit further back in z.
			// Parenting makes it move with the character.
			Parachute.transform.position = new Vector3( transform.position.x + body.offset.x + ParachuteOfst.x, transform.position.y + body.offset.y + body.size.y * 0.5f + ParachuteOfst.y, transform.position.z + 1 );
			Parachute.transform.parent = transform;
		}
		
		ColiRect = new Vector3[ 4 ];
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		// Box colliders give an axis-aligned rectangle directly from offset and size. For example,
		// offset (0,0) and size (2,1) give corners (-1,0.5), (1,0.5), (-1,-0.5), (1,-0.5).
		if( coll.enabled ) {
			UsePolyCollider = false;
			ColiRect[ 0 ].x = coll.offset.x - coll.size.x * 0.5f;
			ColiRect[ 0 ].y = coll.offset.y + coll.size.y * 0.5f;
			ColiRect[ 1 ].x = coll.offset.x + coll.size.x * 0.5f;
			ColiRect[ 1 ].y = coll.offset.y + coll.size.y * 0.5f;
			ColiRect[ 2 ].x = coll.offset.x - coll.size.x * 0.5f;
			ColiRect[ 2 ].y = coll.offset.y - coll.size.y * 0.5f;
			ColiRect[ 3 ].x = coll.offset.x + coll.size.x * 0.5f;
			ColiRect[ 3 ].y = coll.offset.y - coll.size.y * 0.5f;
		} else {
			// テクスチャ画像の関係でポリゴンコリジョンを使う
			UsePolyCollider = true;
			PolygonCollider2D pcoll = GetComponent<PolygonCollider2D>();
			int up0, up1;
			up0 = -1;
			up1 = -1;
			int down0, down1;
			down0 = -1;
			down1 = -1;
			// 上下左右、頂点インデックス
			for( int ii = 0; ii < pcoll.points.Length; ii ++ ) {
				Vector2 point = pcoll.points[ii];
				if( up0 == -1 ) {
					up0 = ii;
				}
				if( point.y > pcoll.points[ up0 ].y ) {
					up0 = ii;
				}
				if( down0 == -1 ) {
					down0 = ii;
				}
				if( point.y < pcoll.points[ down0 ].y ) {
					down0 = ii;
				}
			}
			// ２つめの値を取得
			for( int ii = 0; ii < pcoll.points.Length; ii ++ ) {
				Vector2 point = pcoll.points[ii];
				if( up0 == ii ) continue;
				if( up1 == -1 ) {
					up1 = ii;
				}
				if( point.y > pcoll.points[ up1 ].y ) {
					up1 = ii;
				}
				}
			// Third pass: the lowest vertex other than down0, giving the two points of the bottom
			// edge.
			for( int ii = 0; ii < pcoll.points.Length; ii ++ ) {
				Vector2 point = pcoll.points[ii];
				if( down0 == ii ) continue;
				if( down1 == -1 ) {
					down1 = ii;
				}
				if( point.y < pcoll.points[ down1 ].y ) {
					down1 = ii;
				}
			}
			
			// Orders each pair by x, so index 0 and 2 are the left corners and 1 and 3 the right
			// ones.
			if( pcoll.points[ up0 ].x > pcoll.points[ up1 ].x ) {
				int temp = up0;
				up0 = up1;
				up1 = temp;
			}
			if( pcoll.points[ down0 ].x > pcoll.points[ down1 ].x ) {
				int temp = down0;
				down0 = down1;
				down1 = temp;
			}
			
			// Both edges are flattened to the average height of their two points, which turns the
			// polygon into a trapezoid with horizontal top and bottom.
			float UpYPos = ( pcoll.points[ up0 ].y   + pcoll.points[ up1 ].y   ) * 0.5f;
			float DownYPos = ( pcoll.points[ down0 ].y + pcoll.points[ down1 ].y ) * 0.5f;
			
			// ポリゴンコリジョンからコリジョンの四点を算出する。
			ColiRect[ 0 ].x = pcoll.points[ up0 ].x;
			ColiRect[ 0 ].y = UpYPos;
			ColiRect[ 1 ].x = pcoll.points[ up1 ].x;
			ColiRect[ 1 ].y = UpYPos;
			ColiRect[ 2 ].x = pcoll.points[ down0 ].x;
			ColiRect[ 2 ].y = DownYPos;
			ColiRect[ 3 ].x = pcoll.points[ down1 ].x;
			ColiRect[ 3 ].y = DownYPos;
			// Replaces the collider's shape with this four-point outline, so physics and GetRect
			// agree from here on.
			Vector2[] points = new Vector2[ 4 ];
			points[ 0 ] = new Vector2( ColiRect[ 0 ].x, ColiRect[ 0 ].y );
			points[ 1 ] = new Vector2( ColiRect[ 1 ].x, ColiRect[ 1 ].y );
			points[ 2 ] = new Vector2( ColiRect[ 3 ].x, ColiRect[ 3 ].y ); // 逆回転でないとうまく動作しません
			points[ 3 ] = new Vector2( ColiRect[ 2 ].x, ColiRect[ 2 ].y );
			pcoll.points = points;
		}
	}

	void DrawDebugRect() {
		Vector3[] pos = GetRect();
		// Passes the corners in perimeter order: top-left, top-right, bottom-right, bottom-left.
		GameCtrl.DrawLine( pos[ 0 ], pos[ 1 ], pos[ 3 ], pos[ 2 ] );
	}
	
	public void DrawDebugRect2() {
		Vector3[] pos = GetRect();
		GameCtrl.DrawLine2( pos[ 0 ], pos[ 1 ], pos[ 3 ], pos[ 2 ] );
	}
	
	// このオブジェクトのコリジョン矩形を得る
	public Vector3[] GetRect() {
		Vector3[] rect = new Vector3[ 4 ];
		for( int ii = 0; ii < 4; ii ++ ) {
			// TransformPoint applies the current position, rotation and scale, so the rectangle
			// tilts with the character.
			rect[ ii ] = transform.TransformPoint( ColiRect[ ii ] );
		}
		return rect;
	}
	
	// 落とせるかどうかチェックする
	float CheckDroppable() {
		// Compares this cursor's bottom edge with the top edge of the last placed object. It only
		// ever sets AllowDrop to true; Update clears it at the start of every cursor frame.
		CharaController LastChara = GameCtrl.GetLastObject().GetComponent< CharaController >();
		Vector3[] ThisRect = GetRect();
		Vector3[] ThatRect = LastChara.GetRect();
		
		// Positive when this bottom is above the other's top. The drop window is -0.5 < YDiff <
		// 1.0, and the bottom centre x must also lie within the other's top edge.
		float YDiff = ThisRect[ 2 ].y - ThatRect[ 0 ].y;
		float XPos = ( ThisRect[ 2 ].x + ThisRect[ 3 ].x ) * 0.5f;
		if( YDiff > -0.5f &&
			YDiff <  1.0f &&
			ThatRect[ 0 ].x <= XPos &&
			ThatRect[ 1 ].x >= XPos ) {
			AllowDrop = true;
		}
		return YDiff;
	}

	// Update is called once per frame
	void Update () {
		// Counts frames; GetHomePosition uses it for the bobbing motion.
		Timer++;

		if( CursorMode ) {
			// カーソルのとき
			DrawDebugRect();
			AllowDrop = false;
			
			if( Enable ) {
				if( IsGrasped ) {
					// 掴んでいる時
					Vector3 pos = MainCameraComponent.ScreenToWorldPoint( Input.mousePosition );
					// Holds the piece below the pointer: 1.35 units once Score passes 20,
					// otherwise 0.9.
					if( GameController.Score > 20 ) {
						pos.y -= 1.35f;
					} else {
						pos.y -= 0.9f;
					}

					pos.z = 0;
					Offset = pos - HomePosition;
					
					float YDiff = CheckDroppable();
					
					if( Input.GetMouseButtonUp( 0 ) ) {
						// 手を離した瞬間
						IsGrasped = false;
						// A release outside the drop window puts the cursor back at 0.75 scale
						// with the parachute visible again, and the decay branch then pulls it
						// home.
						if( AllowDrop == true ) {
							// Lifts the piece by the overlap so it rests on the top edge. For
							// example, a YDiff of -0.3 raises it by 0.3.
							if( YDiff < 0 ) {
								transform.position = new Vector3( transform.position.x, transform.position.y - YDiff, transform.position.z );
							}
							
							CursorMode = false;
							if( Parachute != null ) {	// パラシュートを消す
								Destroy( Parachute.gameObject );
								Parachute = null;
							}
							// Clears leftover velocity and wakes the body, so physics starts from
							// rest at the release point.
							GetComponent<Rigidbody2D>().velocity = new Vector2( 0, 0 );
							GetComponent<Rigidbody2D>().WakeUp();	// 眠りから覚ます
							GameCtrl.DropObject( pos );
							return;
						} else {
							Parachute.GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 1 );
							transform.localScale = new Vector3( CursorScale, CursorScale, 1 );
						}	
					}
				} else {
					// 掴んで居ない時
					Offset *= 0.8f;
					if( Input.GetMouseButtonDown( 0 ) ) {
						// 押した瞬間
						Vector3 mouseup = MainCameraComponent.ScreenToWorldPoint( Input.mousePosition );
						mouseup.z = 0;
						
						// ユーザビリティのために、矩形より一回り大きく掴めるようにする。
						BoxCollider2D coll = GetComponent<BoxCollider2D>();
						if( textDebug != null ) {
							textDebug.text =
								transform.position.x.ToString() + ", " + transform.position.y.ToString() +
								"\n" +
								mouseup.x.ToString() + ", " + mouseup.y.ToString() +
								"\n" +
								coll.size.x.ToString() + ", " + coll.size.y.ToString();
						}
						// Accepts a press within the full box size of the centre on each axis,
						// which is twice the half-extent. With a size of 2 by 1, the band is 4
						// units wide and 2 units tall.
						if( Mathf.Abs( transform.position.x - mouseup.x ) < coll.size.x ) {
							if( Mathf.Abs( transform.position.y - mouseup.y ) < coll.size.y ) {
								// Hides the parachute and shows the character at full size while
								// it is held.
								Parachute.GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 0 );
								transform.localScale = new Vector3( 1, 1, 1 );
								IsGrasped = true;
								Offset = mouseup - HomePosition;
								
								// 着地キャラは掴んだ時の音。
								if( CharaSize == 0 ) {
									string[] catch_voice = new string[] {
										"chara04_CatchS_A",
										"chara04_CatchS_B",
										"chara04_CatchS_C"
										};
									GameCtrl.PlaySound( catch_voice[ Random.Range( 0, catch_voice.Length ) ]);
								}
							}
						}
					}
				}
			} else {
				// スクロールする
				Offset *= 0.8f;
				// Snaps to home and allows grabbing once the squared offset drops under 0.1.
				// Starting from 5, that takes 13 frames, since 5 × 0.8^13 ≈ 0.27.
				if( Vector3.SqrMagnitude( Offset ) < 0.1f ) {
					Offset = Vector3.zero;
					Enable = true;
				}
			}
			transform.position = HomePosition + Offset;
			// Half transparency marks a held piece that cannot be dropped where it is.
			if( IsGrasped == true && AllowDrop == false ) {
				GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 0.5f );
			} else {
				GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 1.0f );
			}
		
			// テキスト情報を更新する
			if( textDebug != null ) {
				textDebug.text =
					transform.position.x.ToString() + ", " + transform.position.y.ToString() +
					"\n" +
					GetComponent<Rigidbody2D>().velocity.x.ToString() + ", " + GetComponent<Rigidbody2D>().velocity.y.ToString() +
					"\n" +
					GetComponent<Rigidbody2D>().position.x.ToString() + ", " + GetComponent<Rigidbody2D>().position.y.ToString();
			}

		} else {
			GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 1.0f );
			
			if( Broken == false ) {
				// まだ壊れていない場合
				float cos = transform.rotation.w;
				if( cos < Mathf.Cos( 15.0f * Mathf.Deg2Rad ) ) {
					// キャラが壊れた
					SetBreak();
				}
			}
		}
	}

	// 着地判定
	void OnCollisionEnter2D(Collision2D collision) {
		// Only the first contact with another character counts. Contacts with anything else leave
		// FirstTime set and are ignored.
		if( FirstTime ) {
			BoxCollider2D r = GetComponent<BoxCollider2D>();
			CharaController charaCtrl = collision.gameObject.GetComponent< CharaController >();
			if( charaCtrl == null ) return;	// キャラクター同士以外はスルー
			FirstTime = false;
		
			// 画面位置を記録する。
			float newpos = transform.position.y + r.size.y * 0.5f + r.offset.y;
			GameController.Score = newpos;
			
			// The camera target only ever moves up here.
			if( MainCamera.transform.position.y < newpos ) {
				CameraController cameractrl = MainCamera.GetComponent(typeof(CameraController)) as CameraController;
				cameractrl.SetTargetPos( newpos );
			}
			
			// エフェクトなど
			if( collision.gameObject.transform.position.y < transform.position.y ) {	// 高い所から落としてもセーフ
				Debug.Log( this.name + "Dropped Lover = " + charaCtrl.Lover00 );
				// A pair is recognised when the lower character names this one. The effect goes on
				// the lower character.
				if( charaCtrl.Lover00 + "(Clone)" == this.name ) {						// カップルが沈んだかチェック
					// きらきらエフェクト
					Debug.Log( "Make Pair" );
					charaCtrl.EmitEffect02();
				} else if( CharaSize == 2 && charaCtrl.CharaSize == 0 ) {
					// カップルでは無いけど、大きい子供が落とされた場合はあまり嬉しくない
					charaCtrl.EmitEffect00();
				}
				// 着地音
				GameCtrl.PlaySound( "on01" );
				
				// 当たり判定がメッシュ判定なのでRectを作り直して当たり判定を行う。
				Vector3[] thisrect = GetRect();
				Vector3[] thatrect = charaCtrl.GetRect();
				
				// 下にあるキャラクターの上辺の横幅
				float width = Mathf.Abs( thatrect[ 0 ].x - thatrect[ 1 ].x ) * 0.5f;
				
				// 今、落とした中心位置
				float thisX = ( thisrect[ 2 ].x + thisrect[ 3 ].x ) * 0.5f;

				// 下にある中心位置				
				float thatX = ( thatrect[ 0 ].x + thatrect[ 1 ].x ) * 0.5f;
				
				// 距離
				float distance = Mathf.Abs( thatX - thisX );
				
				// A lower character with CharaSize -1 skips both good and bad grading and falls
				// through to the plain landing branch.
				if( distance < width * 0.15f // 15% 以内
					&& charaCtrl.CharaSize != -1
					) {
					// 感想吹き出し
					EmitFukidashiGood();
					EmitEffect01();
					GameCtrl.IncDifficulty( 0.25f );
				} else if( distance > width * 0.5f  // 50% 広げた
					&& charaCtrl.CharaSize != -1
					) {
					// ピンチもしくはミスの吹き出し
					EmitFukidashiBad();
					GameCtrl.IncDifficulty( 1.0f );
				} else {
					GameCtrl.IncDifficulty( 1.0f );
					// An empty or null PutSEName picks a random voice by size. Any size other than
					// 1 uses the large set.
					if( PutSEName == null || PutSEName.Length == 0 ) {
						if( CharaSize == 1 ) {
						// 中型キャラクター着地音
							string[] put_voice_m = new string[] {
								"chara03_PutM_A",
								"chara03_PutM_B",
								"chara03_PutM_C",
								};
							GameCtrl.PlaySound( put_voice_m[ Random.Range( 0, put_voice_m.Length ) ] );
						} else {
							// 大型キャラクター着地音
							string[] put_voice_L = new string[] {
								"chara12_Sexy_A",
								"chara12_Sexy_B",
								"chara12_Sexy_D",
								"chara12_Sexy_G",
								"chara12_Sexy_H",
							};
							GameCtrl.PlaySound( put_voice_L[ Random.Range( 0, put_voice_L.Length ) ] );
						}
					} else {
						GameCtrl.PlaySound( PutSEName );
					}
				}
				
				// 次のカーソルをうごかす
				GameCtrl.NextCursour();
			} else {
				Debug.Log( "Reverse" );
			}
			
		}
	}
	
	// ホームの位置をカメラから算出する
	void GetHomePosition() {
		if( MainCameraComponent != null ) {
			// Timer & 63 cycles 0 to 63, so rad sweeps one full turn. For example, a Timer of 16
			// gives rad ≈ 1.60 and a bob of about +0.1.
			float rad = ( Mathf.PI * 2.0f ) * ( Timer & 63 ) / 63.0f;
			// Half the view width. The x position below is measured from world x 0, not from the
			// camera's x.
			float ScrWidth = MainCameraComponent.orthographicSize * MainCameraComponent.aspect;
			HomePosition = new Vector3
				(
					ScrWidth - 1.0f, // 画面のちょっと内側に表示する 
					MainCameraComponent.transform.position.y + MainCameraComponent.orthographicSize - 2.0f + Mathf.Sin( rad ) * 0.1f, // 画面の上からちょっと下
					0
				 );
		}
	}

	void LateUpdate() {
		// LateUpdate runs after every Update, so the home position follows the camera after it has
		// moved this frame.
		GetHomePosition();
	}
	
	// キャラ破壊処理
	public void SetBreak() {
		// 壊れた時にのみ、一度だけ呼ばれる。
		if( Broken == false ) {
			Broken = true;
			renderSprite.sprite = sprBreak;

			// 音を鳴らす
			switch( CharaSize ) {
				case 0:
				// Unknown sizes share the small character's sound.
				default:
					GameCtrl.PlaySound( "chara05_FallS" );
					break;
				case 1:
					GameCtrl.PlaySound( "chara06_FallM" );
					break;
				case 2:
					GameCtrl.PlaySound( "chara07_FallL" );
					break;
			}
		}
	}
	
	// きらきらエフェクトを生成し、キャラに貼り付ける
	public void EmitEffect01() {
		if( IsBench ) return;
		// Blocked while any earlier effect exists, but this one does not set ExistEffect itself,
		// so it can be emitted more than once.
		if( ExistEffect ) return;
		
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		
		GameObject efct = Instantiate( Resources.Load( "Prefab/Effect01" ) ) as GameObject;
		// One effect sits just outside each side of the box, 0.25 beyond the edge. The right one
		// is mirrored with a negative x scale. Parenting makes both move with the character.
		efct.transform.position = new Vector3( transform.position.x + ( coll.size.x * 0.5f + 0.25f ) + coll.offset.x, transform.position.y, transform.position.z );
		efct.transform.localScale = new Vector3( -1, 1, 1 );
		efct.transform.parent = transform;
		
		// もう片側を生成
		efct = Instantiate( Resources.Load( "Prefab/Effect01" ) ) as GameObject;
		efct.transform.position = new Vector3( transform.position.x - ( coll.size.x * 0.5f + 0.25f ) + coll.offset.x, transform.position.y, transform.position.z );
		efct.transform.parent = transform;
	}
	
	// 感嘆符（！）のエフェクトを生成し、キャラに貼り付ける
	public void EmitEffect02() {
		if( IsBench ) return;
		// Placed at the top corners instead of mid-height.
		if( ExistEffect ) return;
		
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		
		GameObject efct = Instantiate( Resources.Load( "Prefab/Effect02" ) ) as GameObject;
		efct.transform.position = new Vector3( transform.position.x + ( coll.size.x * 0.5f + 0.25f ) + coll.offset.x, transform.position.y + coll.size.y * 0.5f, transform.position.z );
		efct.transform.localScale = new Vector3( -1, 1, 1 );
		efct.transform.parent = transform;
		
		// もう片側を生成
		efct = Instantiate( Resources.Load( "Prefab/Effect02" ) ) as GameObject;
		efct.transform.position = new Vector3( transform.position.x - ( coll.size.x * 0.5f + 0.25f ) + coll.offset.x, transform.position.y + coll.size.y * 0.5f, transform.position.z );
		efct.transform.parent = transform;
		
		// 一度生成されると、追加は行われない。
		ExistEffect = true;
	}
	
	// ！ダメ感を出す印のエフェクトを生成し、キャラに貼り付ける
	public void EmitEffect00() {
		// Same placement as EmitEffect01, but it sets ExistEffect, so later EmitEffect00,
		// EmitEffect01 and EmitEffect02 calls are skipped.
		if( IsBench ) return;
		if( ExistEffect ) return;
		
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		
		GameObject efct = Instantiate( Resources.Load( "Prefab/Effect00" ) ) as GameObject;
		efct.transform.position = new Vector3( transform.position.x + ( coll.size.x * 0.5f + 0.25f ) + coll.offset.x, transform.position.y, transform.position.z );
		efct.transform.localScale = new Vector3( -1, 1, 1 );
		efct.transform.parent = transform;
		
		// もう片側を生成
		efct = Instantiate( Resources.Load( "Prefab/Effect00" ) ) as GameObject;
		efct.transform.position = new Vector3( transform.position.x - ( coll.size.x * 0.5f + 0.25f ) + coll.offset.x, transform.position.y, transform.position.z );
		efct.transform.parent = transform;
		
		// 一度生成されると、追加は行われない。
		ExistEffect = true;
	}
	
	// チカチカエフェクトを生成し、キャラに貼り付ける
	public void EmitEffect03() {
		// Ignores ExistEffect and always plays one of three hit sounds at random.
		if( IsBench ) return;
		
		int rand = Random.Range( 0, 3 );
		switch( rand ) {
			case 0: default:
				GameCtrl.PlaySound( "chara11_Hit_A" );
				break;
			case 1:
				GameCtrl.PlaySound( "chara11_Hit_C" );
				break;
			case 2:
				GameCtrl.PlaySound( "chara11_Hit_F" );
				break;
		}
		
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		
		GameObject efct = Instantiate( Resources.Load( "Prefab/Effect03" ) ) as GameObject;
		// Unlike the other effects, this one leaves out the collider's x offset.
		efct.transform.position = new Vector3( transform.position.x + ( coll.size.x * 0.5f + 0.25f ), transform.position.y, transform.position.z );
		efct.transform.localScale = new Vector3( -1, 1, 1 );
		efct.transform.parent = transform;
		
		// もう片側を生成
		efct = Instantiate( Resources.Load( "Prefab/Effect03" ) ) as GameObject;
		efct.transform.position = new Vector3( transform.position.x - ( coll.size.x * 0.5f + 0.25f ), transform.position.y, transform.position.z );
		efct.transform.parent = transform;
	}

	// 喜びの吹き出しを出す
	public void EmitFukidashiGood() {
		if( IsBench == true ) return;
		
		string[] balloon_good = new string[] {
			"balloon03",
			"balloon04",
			"balloon05"
		};
		
		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		
		GameObject fkdsh = Instantiate( Resources.Load( "Prefab/Fukidashi00" ) ) as GameObject;
		// An even count places the balloon left of the character, an odd count to the right, both
		// at head height and in front at z -1.
		if( ( FukidashiCount & 1 ) == 0 ) {
			fkdsh.transform.position = new Vector3( transform.position.x - ( coll.size.x * 0.5f + 0.75f ), transform.position.y + coll.size.y * 0.5f, -1 );
		} else {
			fkdsh.transform.position = new Vector3( transform.position.x + ( coll.size.x * 0.5f + 0.75f ), transform.position.y + coll.size.y * 0.5f, -1 );
		}
		fkdsh.transform.parent = transform;
		BaloonController balloonCtrl = fkdsh.GetComponent<BaloonController>();

		// The index picks both the balloon and which GameController counter goes up, so the
		// counters track how often each line was shown.
		int rand = Random.Range( 0, balloon_good.Length );
		switch( rand ) {
			case 0:
				GameController.CntSerifYeah++;
				break;
			case 1:
				GameController.CntSerifGood++;
				break;
			case 2:
				GameController.CntSerifCool++;
				break;
		}

		if( ( FukidashiCount & 1 ) == 0 ) {
			// The right-side balloon uses the "_2" sprite variant. The sound name is always the
			// base name.
			balloonCtrl.Initialize( balloon_good[ rand ], balloon_good[ rand ] );
		} else {
			balloonCtrl.Initialize( balloon_good[ rand ] + "_2", balloon_good[ rand ] );
		}
		FukidashiCount ++;
	}
	
	// ミスの吹き出しを出す
	public void EmitFukidashiBad() {
		if( IsBench == true ) return;
		
		// Works like EmitFukidashiGood with two entries and their own counters.
		string[] balloon_bad = new string[] {
			"balloon01",
			"balloon02"
		};

		BoxCollider2D coll = GetComponent<BoxCollider2D>();
		
		GameObject fkdsh = Instantiate( Resources.Load( "Prefab/Fukidashi00" ) ) as GameObject;
		if( ( FukidashiCount & 1 ) == 0 ) {
			fkdsh.transform.position = new Vector3( transform.position.x - ( coll.size.x * 0.5f + 0.75f ), transform.position.y + coll.size.y * 0.5f, -1 );
		} else {
			fkdsh.transform.position = new Vector3( transform.position.x + ( coll.size.x * 0.5f + 0.75f ), transform.position.y + coll.size.y * 0.5f, -1 );
		}
		fkdsh.transform.parent = transform;
		BaloonController balloonCtrl = fkdsh.GetComponent<BaloonController>();

		int rand = Random.Range( 0, balloon_bad.Length );
		switch( rand ) {
			case 0:
				GameController.CntSerifOMG++;
				break;
			case 1:
				GameController.CntSerifOhNo++;
				break;
		}

		if( ( FukidashiCount & 1 ) == 0 ) {
			balloonCtrl.Initialize( balloon_bad[ rand ], balloon_bad[ rand ] );
		} else {
			balloonCtrl.Initialize( balloon_bad[ rand ] + "_2", balloon_bad[ rand ] );
		}
		// Shares the counter with the good balloons, so good and bad balloons alternate sides
		// together.
		FukidashiCount ++;
	}
}
