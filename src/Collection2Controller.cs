/*
 * Drives a zoomable, scrollable map of 61 sprite slots, where slots 1 to 60 are cards. Start
 * darkens unowned cards, adds NEW marks to owned new ones and shows the owned count. Update
 * handles a two-finger pinch zoom, a one-finger drag scroll, and a tap that opens a CardController
 * panel. An open panel or a false Enable blocks input, and every frame that gets through ends by
 * clamping the camera over the backdrop.
 */
using UnityEngine;

using UnityEngine.UI;

public class Collection2Controller : MonoBehaviour
{
	public	Camera	MainCamera;
	public	GameObject	UICanvas;

	public	GameObject	prefabGetCard;
	public	GameObject	prefabNewMark;
	public	Text	textCollection;

	private	GameObject	panelGetCard;

	private	bool	Moving;
	private	bool	Moved;
	private	Vector3	OldPos;
	private	Vector3	ScrollStartPos;
	private	bool	Pinch;
	private	float	PinchStartLeng;
	private	float	PinchStartSize;

	private	GameObject[]	arrayObjects;
	private	GameObject[]	arrayNewMark;

	public	static	bool	Enable;

	// Use this for initialization
	void Start ()
	{
		Enable = true;

		Moving = false;
		Moved = false;
		Pinch = false;
		PinchStartLeng = 1.0f;

		// オブジェクト取得 & カードを持っていなかったら暗くする。
		arrayObjects = new GameObject[61];
		arrayNewMark = new GameObject[61];
		int MyCount = 0;
		for(int i=0; i<arrayObjects.Length; i++){
			arrayObjects[i] = GameObject.Find(string.Format("Collection_{0:00}", i));
			SpriteRenderer spr = arrayObjects[i].GetComponent<SpriteRenderer>();
			// Slot 0 is never counted or darkened; only its visibility changes below.
			if(i>0){
				if(GameData.Instance.HasCard[i]){
					if(GameData.Instance.IsNewCard[i]){
						arrayNewMark[i] = Instantiate(prefabNewMark, arrayObjects[i].transform.position + new Vector3(0.0f, -0.25f, 0.0f), new Quaternion()) as GameObject;
					}
					MyCount ++;
				}else{
					spr.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
				}
			}
		}
		textCollection.text = string.Format("{0:00}/60", MyCount);
		// ゼロ番は空 ⇒ 非表示
		if(MyCount<60){
			SpriteRenderer spr = arrayObjects[0].GetComponent<SpriteRenderer>();
			spr.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// panelGetCardが退場アニメを終わったら消す。
		if(panelGetCard!=null && !panelGetCard.activeSelf){
			Destroy(panelGetCard);
			panelGetCard = null;
			return;
		}
		if(panelGetCard!=null){
			return;
		}

		// Escapeメニュー表示中は操作禁止
		if(!Enable){
			return;
		}

		// ⇒ ピンチ or 単指(スクロール or ゲットカード)

		if(Input.touchCount==2){
			// Cancels any one-finger gesture, so lifting the fingers after a pinch is not read as
			// a tap.
			Moving = false;
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);

			if(Pinch){
				// ピンチ動作中
				float pinchleng = (t1.position - t2.position).magnitude;
				if(pinchleng>0.0f){
					// 画面のピンチ幅とオルソグラフィック値の変化を連動させる。
					float	asp = PinchStartLeng / pinchleng;
					MainCamera.orthographicSize = Mathf.Clamp(PinchStartSize*asp, 6.4f, 10.24f);
				}
			}else{
				// ピンチ動作前
				PinchStartLeng = (t1.position - t2.position).magnitude;
				PinchStartSize = MainCamera.orthographicSize;
				Pinch = true;
			}

		}else{
			// Leaving two fingers resets the pinch, so the next pinch samples a fresh start length
			// and size.
			Pinch = false;

			if(Moving){
				if(Input.GetMouseButtonUp(0)){
					// 移動終了
					Moving = false;
					if(!Moved){   // 移動していないとき
						Vector3 clickpos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
						// Opens the first card within 1 world unit of the tap in the XY plane;
						// slot 0 is skipped.
						for(int i=1; i<arrayObjects.Length; i++){
							Vector3 d = arrayObjects[i].transform.position - clickpos;
							d.z = 0.0f;
							if(d.magnitude<1.0f){
								if(panelGetCard!=null){
									Destroy(panelGetCard);
								}
								panelGetCard = Instantiate(prefabGetCard) as GameObject;
								CardController ctrlGetCard = panelGetCard.GetComponent<CardController>();
								// IsNewCard is read before it is cleared below, so the panel shows
								// NEW this one time; the share button appears only for owned
								// cards.
								ctrlGetCard.SetCard(i, GameData.Instance.IsNewCard[i], GameData.Instance.HasCard[i]);
								if(GameData.Instance.HasCard[i]){
							        GameData.Instance.IsNewCard[i] = false;
							        GameData.Instance.SaveData();
									if(arrayNewMark[i]!=null){
										Destroy(arrayNewMark[i]);
										arrayNewMark[i] = null;
									}
								}
								panelGetCard.transform.SetParent(UICanvas.transform, false);
								MenuController.PlayTapSound();
								break;
							}
						}
					}
				}else{
					// 移動
					Vector3	pos1 = MainCamera.ScreenToWorldPoint(OldPos);
					Vector3	pos2 = MainCamera.ScreenToWorldPoint(Input.mousePosition);
					Vector3 camerapos = MainCamera.transform.position;
					// Moves the camera against the finger's world-space motion, so the map follows
					// the finger.
					camerapos.x -= pos2.x - pos1.x;
					camerapos.y -= pos2.y - pos1.y;
					MainCamera.transform.position = camerapos;

					OldPos = Input.mousePosition;

					// スクロール中にある程度の遊びを付けて移動とみなす
					Vector3 bsc = ScrollStartPos - Input.mousePosition;
					// Moving more than 8 pixels from the press point marks a drag, so the release
					// will not open a card.
					if(bsc.magnitude>8){
						Moved = true;
					}
				}
			}else{
				// 単指 ⇒ 押したとき
				if(Input.GetMouseButtonDown(0)){
					Moving = true;
					Moved = false;
					OldPos = Input.mousePosition;
					ScrollStartPos = Input.mousePosition;
				}
			}
		}

		// 対象をはみ出さないように制限する。
		LimitCameraPos();
	}
	// オルソグラフィックサイズが変化した場合は、視界にスプライトの外が表示されてしまうことがあるので、
	// それを抑制する。
	private	void	LimitCameraPos()
	{
		float	hx = MainCamera.orthographicSize * MainCamera.aspect;
		float	hy = MainCamera.orthographicSize;

		// The allowed offset is the backdrop half-size minus the view half-size: size 8 with
		// aspect 1.5 gives hx 12, so x stays within ±5.07.
		float	roomx = 17.07f - hx;
		float	roomy = 10.24f - hy;

		Vector3	v = MainCamera.transform.position;
		if(v.x < -roomx){
			v.x = -roomx;
		}
		if(v.x > roomx){
			v.x = roomx;
		}
		if(v.y < -roomy){
			v.y = -roomy;
		}
		if(v.y > roomy){
			v.y = roomy;
		}
		MainCamera.transform.position = v;
	}
}
