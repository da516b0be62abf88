using UnityEngine;

/// <summary>
/// The result screen is not in these files; the game scene only tells it where play came from.
/// </summary>
public class ResultController : MonoBehaviour {
  public static bool fromGame;
}
