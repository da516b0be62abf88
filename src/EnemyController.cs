/*
 * An enemy that enters from a random side just outside the camera's half-width and flies down
 * along Angle. It is removed once it leaves that area or drops below the camera's bottom height.
 * Update runs a 60-frame death countdown, or else the two-sprite animation plus knockback and dash
 * timers. A click within 1 unit kills it. Touching anything with a CharaController calls Attack,
 * which pushes that character and then either knocks this enemy back or destroys it, depending on
 * NumAttack.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
	////////////////////////////////////////////////
	// 固有変数

	// 描画対象
	private Camera		MainCamera;
	private CameraController MainCameraCtrl;

	// 描画用コンポーネント
	private SpriteRenderer	rndrSprite;
	
	// テクスチャ
	private	Sprite	sprImage00;
	private	Sprite	sprImage01;
	private	Sprite	sprImageDeath;

	////////////////////////////////////////////////
	// 内部パラメータ

	// パラメータ
	public	string	nameSprite00;
	public	string	nameSprite01;
	public	string	nameSpriteDeath;
	public	float	Power;			// ぶつかった時に水平方向に付加する力
	public	float	BaseSpeed;		// 落ちてくる時の速さ
	public	int		NumAttack;		// 敵の倒し方 正数:敵側にノックバック 0:一撃で倒す
	public	float	Angle;			// 降下角度

	// タイマーカウンター
	private int Counter;
	private int	DeathTimer;
	private GameController GameCtrl;
	private	Vector3	Speed;

	private int	KnockBackTimer;
	private int	AttackTimer;

	// Textureを用意する
	Sprite GetSprite( string name )
	{
		// Resources フォルダの Textures/enemy から指定名の Sprite要素を抽出する。
		Sprite[] sprites = Resources.LoadAll<Sprite>("Textures/enemy");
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
		// カメラ
		var objGameObject = GameObject.Find( "Main Camera" );
		MainCamera = objGameObject.GetComponent<Camera>();
		MainCameraCtrl = MainCamera.GetComponent<CameraController>();

		// Spriteで画像指定
		rndrSprite = GetComponent<SpriteRenderer>();

		objGameObject = GameObject.Find( "GameController" );
		GameCtrl = objGameObject.GetComponent<GameController>();

		// テクスチャ初期設定
		sprImage00 = GetSprite( nameSprite00 );
		sprImage01 = GetSprite( nameSprite01 );
		sprImageDeath = GetSprite( nameSpriteDeath );
		rndrSprite.sprite = sprImage00;

		// カウンターの初期化
		Counter = 0;
		
		// 初期配置
		var	wwidth  = MainCamera.orthographicSize*MainCamera.aspect;
		var	yup = MainCamera.transform.position.y - Random.Range( 0.0f, 2.0f );

		// The starting y is raised by sin(Angle) times the half-width. For example, Angle 30 with
		// a half-width of 5 lifts it 2.5 units above yup, and its vertical speed is then half its
		// horizontal speed.
		var y = yup + Mathf.Sin( Angle*Mathf.Deg2Rad )*Mathf.Abs( wwidth );
		if ( Random.Range( 0, 2 ) == 0 )
		{
			transform.position = new Vector3(  wwidth+1.0f, y, 0.0f );
			Speed = new Vector2( -Random.Range( 0.8f, 1.2f )*BaseSpeed, 0.0f );
			Speed.y = -Mathf.Sin( Angle*Mathf.Deg2Rad )*Mathf.Abs( Speed.x );
			GetComponent<Rigidbody2D>().velocity = Speed;
			transform.localScale = new Vector3( -1.0f, 1.0f, 1.0f );
		}
		else
		{
			transform.position = new Vector3( -wwidth-1.0f, y, 0.0f );
			Speed = new Vector2( Random.Range( 0.8f, 1.2f )*BaseSpeed, 0.0f );
			Speed.y = -Mathf.Sin( Angle*Mathf.Deg2Rad )*Mathf.Abs( Speed.x );
			GetComponent<Rigidbody2D>().velocity = Speed;
			transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		}

		// 傾き
		Quaternion	q = Quaternion.AngleAxis(Angle, new Vector3( 0.0f, 0.0f, -transform.localScale.x ));
		transform.localRotation = q;

		// ノックバック
		KnockBackTimer = 0;

		// 死亡用
		DeathTimer = 0;

		// サウンド
		if ( GameData.Instance.EnableSound != 0 )
		{
			var audio = this.GetComponent<AudioSource>();
			audio.Play();
		}
	}
	

	// Update
	void Update()
	{
		// 画面外に出たら削除
		var	wwidth = MainCamera.orthographicSize*MainCamera.aspect;
		// Spawn x sits exactly at plus or minus the half-width plus 1, so the strict comparisons
		// keep a new enemy alive. These horizontal bounds are absolute world x values, not offsets
		// from the camera.
		if ( MainCameraCtrl.GetBottomHeight() - 0.6f > transform.position.y || transform.position.x < -wwidth - 1.0f || transform.position.x > wwidth + 1.0f )
		{
			Destroy( gameObject );
			return;
		}

		// 死亡演出中
		if ( 0 < DeathTimer )
		{
			DeathTimer--;
			if ( 0 == DeathTimer )
			{
				Destroy( gameObject );
			}
		}
		else
		{
			// 通常時
			// 描画表現
			Counter++;
			// Each sprite is held for 16 frames: a swap happens when the low four bits are zero,
			// and bit 4 picks the image.
			if ( (Counter & 15) == 0 )
			{
				if ( (Counter & 16) == 0 )
				{
					rndrSprite.sprite = sprImage00;
				}
				else
				{
					rndrSprite.sprite = sprImage01;
				}
			}
			
			// ノックバック中
			if ( 0 < KnockBackTimer )
			{
				KnockBackTimer--;
				// During knockback the velocity shrinks by 10% per frame. When knockback ends, the
				// enemy dashes forward at 2 units per second for 20 frames, and then the
				// AttackTimer branch restores the spawn velocity Speed.
				if ( 0 == KnockBackTimer )
				{
					AttackTimer = 20;
					GetComponent<Rigidbody2D>().velocity = new Vector3( transform.localScale.x, 0.0f, 0.0f ) * 2.0f;
				}
				else
				{
					// 移動減衰
					var v = GetComponent<Rigidbody2D>().velocity;
					v *= 0.9f;
					GetComponent<Rigidbody2D>().velocity = v;
				}
			}
			// プレイヤーをタゲロック中
			else if ( 0 < AttackTimer )
			{
				AttackTimer--;
				if ( 0 == AttackTimer )
				{
					GetComponent<Rigidbody2D>().velocity = Speed;
				}
			}
		}

		// 敵を触った判定（撃破済みは除く）
		if ( Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().enabled )
		{
			Vector3 wpos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
			wpos.z = 0.0f;
			if ( Mathf.Abs( transform.position.x-wpos.x ) < 1.0f )
			{
				if ( Mathf.Abs( transform.position.y-wpos.y ) < 1.0f )
				{
					// 撃破
					var audio = GetComponent<AudioSource>();
					audio.Stop();					
					GameCtrl.PlaySound("enemy07");
					rndrSprite.sprite = sprImageDeath;

					// Disabling the collider makes the click check fail from now on, so a dead
					// enemy cannot be killed or counted twice.
					GetComponent<Collider2D>().enabled = false;
					// The enemy is flung backward against its facing and slightly upward. It spins
					// at 800 to 1200 degrees per second, with the spin's sign opposite to the
					// horizontal push.
					Vector2 w = new Vector2( -transform.localScale.x, 0.0f );
					w.y += Random.Range( 0.5f, 0.75f );
					GetComponent<Rigidbody2D>().velocity = w;
					GetComponent<Rigidbody2D>().freezeRotation = false;
					if ( w.x > 0.0f )
					{
						GetComponent<Rigidbody2D>().angularVelocity = -Random.Range( 800, 1200 );
					}
					else
					{
						GetComponent<Rigidbody2D>().angularVelocity = Random.Range( 800, 1200 );
					}
					DeathTimer = 60;

					// 撃破した敵の数を数える
					GameController.CntBeatEnemy++;
				}
			}
		}
	}

	// Physicsの攻撃用関数
	void Attack( CharaController chara, Rigidbody2D body )
	{
		chara.EmitEffect03();
		Vector2 Velo = GetComponent<Rigidbody2D>().velocity;
		// The push on the character follows the enemy's current direction of motion scaled by
		// Power. A zero velocity normalizes to zero, which gives no push.
		Velo.Normalize();
		Velo *= Power;
		body.AddForce( Velo );

		// ノックバック制御
		if ( 0 < NumAttack )
		{	// ノックバックさせる
			// Each positive NumAttack spends one hit on a 60-frame backward knockback at 1 unit
			// per second. At zero or below, the enemy stops its sound and is destroyed at once.
			NumAttack--;

			GetComponent<Rigidbody2D>().velocity = new Vector3( -transform.localScale.x, 0.0f, 0.0f );
			KnockBackTimer = 60;
		}
		else
		{
			// 一撃制
			var audio = GetComponent<AudioSource>();
			audio.Stop();
			
			Destroy(this.gameObject);
        }
	}


	// 衝突を検知する
	void OnCollisionEnter2D(Collision2D collision)
	{
		// キャラクタ情報取得
		CharaController chara = collision.gameObject.GetComponent<CharaController>();
		if ( chara == null )
		{
			return;
		}

		// The trigger handler below routes to Attack the same way, so a character is hit by either
		// a solid or a trigger contact.
		Attack( chara, collision.gameObject.GetComponent<Rigidbody2D>() );
	}


	// 衝突を検知する
	void OnTriggerEnter2D(Collider2D collider)
	{
		// キャラクタ情報取得
		CharaController chara = collider.gameObject.GetComponent<CharaController>();
		if ( chara == null )
		{
			return;
		}

		Attack( chara, collider.gameObject.GetComponent<Rigidbody2D>() );
	}
}
