using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The menu's tap sound, music and interstitial ad; the screens call it through its static methods.
/// </summary>
public class MenuController : MonoBehaviour {
  public AudioSource audioTap;
  public AudioSource audioBGM;

  private static MenuController Instance;
  private static InterstitialAd interstitial;

  // Use this for initialization
  void
  Start () {
    Instance = this;
    audioBGM.mute = GameData.Instance.EnableBGM == 0;
    audioBGM.Play();
  }

  public static void
  RequestInterstitial() {
    interstitial = new InterstitialAd("INTERSTITIAL_AD_UNIT_ID");
    interstitial.OnAdFailedToLoad += (sender, args) => {
      Debug.Log("Interstitial failed to load: " + args.Message);
    };
    interstitial.LoadAd(new AdRequest());
  }

  public static void
  PlayTapSound() {
    if (GameData.Instance.EnableSound != 0) {
      Instance.audioTap.Play();
    }
  }

  public static void
  SetBGMMute(bool mute) {
    Instance.audioBGM.mute = mute;
  }
}
