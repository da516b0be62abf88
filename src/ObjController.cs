/*
 * On its first collision only, asks the camera controller to move its target up to this object's
 * height when that height is above the camera's current y; later collisions do nothing.
 */
using UnityEngine;

public class ObjController : MonoBehaviour {

  private GameObject MainCamera;
  private bool FirstTime;


  // Use this for initialization
  void
  Start () {
    MainCamera = GameObject.Find("Main Camera");
    FirstTime = true;
  }

  // Update is called once per frame
  void
  Update () {

  }

  void
  OnCollisionEnter2D(Collision2D collision) {
    if (FirstTime) {
      FirstTime = false;
      float y = transform.position.y;

      if (MainCamera.transform.position.y < y) {
        CameraController cc = MainCamera.GetComponent(typeof(CameraController)) as CameraController;
        cc.SetTargetPos(y);
      }
    }
  }
}
