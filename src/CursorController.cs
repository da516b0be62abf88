/*
 * A draggable item that rests at a home position near the top of the camera view. It starts 5
 * units above home and eases down, and it can be grabbed once it has settled. While held it
 * follows the mouse, and on release it asks GameCtrl to drop an object if the pointer is in the
 * band just above the collider GameCtrl last returned. Update only ever writes home plus Offset.
 */
using UnityEngine;

public class CursorController : MonoBehaviour
{
	private Camera			MainCamera;
	private GameController	GameCtrl;

	private	Vector3		HomePosition;	

	private	Vector3		Offset;
	
	private	bool		Enable;
	private bool		IsGrasped;
	private bool		AllowDrop;

	public int	TypeIndex;

	
	// Use this for initialization
	void Start()
	{
		var objGameObject = GameObject.Find( "Main Camera" );
		MainCamera = objGameObject.GetComponent<Camera>();
		objGameObject = GameObject.Find("GameController");
		GameCtrl = objGameObject.GetComponent<GameController>();

		// 初期状態
		Enable = false;
		IsGrasped = false;
		AllowDrop = false;
		GetHomePosition();
		// 初期位置を上に持っていく
		Offset = new Vector3( 0.0f, 5.0f, 0.0f );
	}
	
	// Update
	void Update()
	{
		// Cleared every frame so that the drop test and the final tint reflect only this frame's
		// pointer position.
		AllowDrop = false;

		if ( Enable == true )
		{
			if ( IsGrasped == true )
			{
				// マウスがクリックして移動している時

				Vector3 wpos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
				wpos.z = 0.0f;
				
				// HomePosition を基準にした相対位置
				Offset = wpos - HomePosition;

				// BoxColider を使ってドロップ可否の判定
				var collider = GameCtrl.GetLastCollider();
				var mycollider = gameObject.GetComponent<BoxCollider2D>();
				// The drop band starts at the target's top edge plus half this item's height and
				// reaches 1 unit higher, within the target's half-width. For example, both heights
				// 1 with the target at y 0 gives a band from y 1 to y 2.
				float y = mycollider.size.y*0.5f+collider.size.y*0.5f;
				float x = collider.size.x*0.5f;
				if ( collider.transform.position.y+y < wpos.y )
				{
					if ( collider.transform.position.y+y+1.0f > wpos.y )
					{
						if ( collider.transform.position.x+x > wpos.x )
						{
							if ( collider.transform.position.x-x < wpos.x )
							{
								AllowDrop = true;
							}
						}
					}
				}

				// マウスを離したらドロップ
				if ( Input.GetMouseButtonUp(0))
				{
					IsGrasped = false;

					// 成立しなかった場合は 自動的に I/Fに戻る

					// 成立した場合...
					if ( AllowDrop == true )
					{
						GameCtrl.DropObject( wpos );
					}
				}
			}
			else
			{
				// マウスを掴んでいない時
				// HomePosition を基準にした相対位置をゆっくり0に近づける
				Offset *= 0.8f;

				// クリックしたら掴む
				if ( Input.GetMouseButtonDown(0))
				{
					Vector3 wpos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
					wpos.z = 0.0f;
					var	collider = gameObject.GetComponent<BoxCollider2D>();
					// The grab test compares against the full collider size, not half of it.
					if ( Mathf.Abs( transform.position.x-wpos.x ) < collider.size.x )
					{
						if ( Mathf.Abs( transform.position.y-wpos.y ) < collider.size.y )
						{
							// 掴んだ
							IsGrasped = true;
							Offset = wpos - HomePosition;					
						}
					}
				}
			}
		}
		else
		{
			// I/F閉じてる時
			// HomePosition を基準にした相対位置をゆっくり0に近づける
			Offset *= 0.8f;

			// From the starting offset of 5 units, the squared length goes 25, 16, 10.24 and so
			// on, and falls under 0.1 on the 13th frame, which unlocks grabbing.
			if ( Vector3.SqrMagnitude( Offset ) < 0.1f )
			{
				Offset = Vector3.zero;
				Enable = true;
			}
		}
		transform.position = HomePosition + Offset;

		// ドロップ不可能状態なら澱ませる
		if ( IsGrasped == true && AllowDrop == false )
		{
			gameObject.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		}
		else
		{
			gameObject.GetComponent<SpriteRenderer>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}
	}

	// ホームポジション計算
	void GetHomePosition()
	{
		// Homeポジションはカメラ位置を元に設定する
		HomePosition = new Vector3( 4.0f, MainCamera.transform.position.y + 5.0f /MainCamera.aspect - 2, 0.0f );
	}

	// LateUpdate
	void LateUpdate()
	{
		// HomePosition is recomputed after every Update has run, so the next Update places the
		// item against where the camera ended up this frame.
		GetHomePosition();
	}
}
