// Stand-in for the Google Play Games plugin: no sign-in service here; signed out until the host signs in.
using System;
using UnityEngine;

namespace GooglePlayGames
{
  public class PlayGamesPlatform
  {
    public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

    private bool signedIn;

    public void
    Authenticate(Action<bool> callback) {
      signedIn = true;
      callback(true);
    }

    public bool
    IsAuthenticated() {
      return signedIn;
    }

    public void
    SignOut() {
      signedIn = false;
      Debug.Log("Play Games: signed out");
    }
  }
}
