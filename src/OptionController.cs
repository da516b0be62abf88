/*
 * Options screen that mirrors the saved sound and BGM flags with paired on and off buttons, flips
 * and saves them on tap, and shows a logout button only while a Play Games user is signed in.
 */
using UnityEngine;
using GooglePlayGames;

public class OptionController : MonoBehaviour {

  public GameObject btnSoundOn;
  public GameObject btnSoundOff;
  public GameObject btnBGMOn;
  public GameObject btnBGMOff;
  public GameObject btnLogout;

  // Use this for initialization
  void
  Start () {
    // Any nonzero flag counts as on, so exactly one button of each pair is visible.
    if (GameData.Instance.EnableSound != 0) {
      btnSoundOn.SetActive(true);
      btnSoundOff.SetActive(false);
    } else {
      btnSoundOn.SetActive(false);
      btnSoundOff.SetActive(true);
    }

    if (GameData.Instance.EnableBGM != 0) {
      btnBGMOn.SetActive(true);
      btnBGMOff.SetActive(false);
    } else {
      btnBGMOn.SetActive(false);
      btnBGMOff.SetActive(true);
    }

    if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated()) {
      btnLogout.SetActive(true);
    } else {
      btnLogout.SetActive(false);
    }
  }

  // Update is called once per frame
  void
  Update () {

  }

  public void
  ToggleSound() {
    // The toggle writes 1 or 0 and then saves at once, so the choice persists without any other
    // save step.
    if (GameData.Instance.EnableSound == 0) {
      GameData.Instance.EnableSound = 1;
      btnSoundOn.SetActive(true);
      btnSoundOff.SetActive(false);
    } else {
      GameData.Instance.EnableSound = 0;
      btnSoundOn.SetActive(false);
      btnSoundOff.SetActive(true);
    }
    MenuController.PlayTapSound();

    GameData.Instance.SaveData();
  }

  public void
  ToggleBGM() {
    if (GameData.Instance.EnableBGM == 0) {
      GameData.Instance.EnableBGM = 1;
      btnBGMOn.SetActive(true);
      btnBGMOff.SetActive(false);
      // Unlike the sound flag, the BGM change is applied right away through MenuController's mute
      // as well as being stored.
      MenuController.SetBGMMute(false);
    } else {
      GameData.Instance.EnableBGM = 0;
      btnBGMOn.SetActive(false);
      btnBGMOff.SetActive(true);
      MenuController.SetBGMMute(true);
    }
    MenuController.PlayTapSound();

    GameData.Instance.SaveData();
  }

  public void
  Logout() {
    Debug.Log("<<<<<<<<<<<<<<<<<<Click Logout");

    MenuController.PlayTapSound();

    if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated()) {
      PlayGamesPlatform.Instance.SignOut();
    }
    // Hidden after a tap whether or not a user was signed in.
    btnLogout.SetActive(false);
  }
}
