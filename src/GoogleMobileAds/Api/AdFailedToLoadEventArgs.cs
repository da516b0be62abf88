using System;

namespace GoogleMobileAds.Api
{
  using UnityEngine;

  /// Class for AdFailedToLoad event args.
  public class AdFailedToLoadEventArgs : EventArgs
  {
    /// Gets the error message.
    public string Message { get; set; }
  }
}
