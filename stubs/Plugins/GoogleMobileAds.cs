// Stand-in for the Google Mobile Ads plugin: no ad service here, so every load fails.
using System;

namespace GoogleMobileAds.Api
{
  public class AdRequest
  {
  }

  public class InterstitialAd
  {
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    private string adUnitId;

    public InterstitialAd(string adUnitId) {
      this.adUnitId = adUnitId;
    }

    public void
    LoadAd(AdRequest request) {
      OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad service here for " + adUnitId });
    }
  }
}
