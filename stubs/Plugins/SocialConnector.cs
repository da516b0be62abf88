// Stand-in for the SocialConnector plugin: the phone's share sheet; it prints what it is handed.
using UnityEngine;

public class SocialConnector
{
  public static void
  Share(string text, string url, string imagePath) {
    Debug.Log("share: " + text + "| " + url + " | " + imagePath);
  }
}
