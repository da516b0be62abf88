using UnityEngine;

public class GameGround : MonoBehaviour {

  private GameController GameCtrl;

  // Use this for initialization
  void
  Start () {
    GameObject go = GameObject.Find("GameController");
    GameCtrl = go.GetComponent<GameController>();
  }

  // Update is called once per frame
  void
  Update () {
  }

  void
  OnCollisionEnter2D(Collision2D collision) {
    CharaController cc = collision.gameObject.GetComponent<CharaController>();
    // Colliders without a CharaController, such as enemies, are ignored.
    if (cc == null) {
      return;
    }

    GameCtrl.SetGameOver();
  }
}
