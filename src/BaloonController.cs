/*
 * A speech balloon sprite. Initialize plays a sound through the GameController and picks its
 * sprite from the balloon sheet by name. Update then destroys the balloon once its lifetime runs
 * out or it falls below the camera's view.
 */
using UnityEngine;

// フキダシの制御クラス
public class BaloonController : MonoBehaviour {
	GameObject MainCamera;
	Camera MainCameraComponent;
	public float Life;          // 寿命
	
	// テクスチャ名から画像を引っ張る
	Sprite GetSprite( string name ) {
		Sprite[] resources = Resources.LoadAll<Sprite>("Textures/baloon");
		foreach(Sprite sp in resources) {
			if(sp.name == name) {
				return sp;
			}
		}
		return null;
	}

	// 与えられた名前でしか呼び出されない
	public void Initialize( string name, string sndname ) {
		GameObject GameCtrlObj = GameObject.Find( "GameController" );
		GameController GameCtrl = GameCtrlObj.GetComponent< GameController >();
		GameCtrl.PlaySound( sndname );
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = GetSprite( name );
	}
	
	// Use this for initialization
	void Start () {
		MainCamera = GameObject.Find( "Main Camera" );
		MainCameraComponent = MainCamera.GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		// A Life of zero or less means no timeout at all; a positive Life counts down in seconds
		// until the object is destroyed.
		if( Life > 0.0f ) {
			Life -= Time.deltaTime;
			if( Life <= 0.0f ) {
				Destroy( this.gameObject );
				return;
			}
		}
		
		// 画面下へ消える処理
		float bottompos = MainCameraComponent.transform.position.y - 3.2f / MainCameraComponent.aspect - 1.0f;
		if( transform.position.y < bottompos ) {
			Destroy( this.gameObject );
		}
	}
}
