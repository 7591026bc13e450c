// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no network. LoadAd makes an
// interstitial loaded; Show shows it once.
using UnityEngine;

namespace GoogleMobileAds.Api
{
  public class AdRequest
  {
    public class Builder
    {
      public AdRequest Build() { return new AdRequest(); }
    }
  }

  public class InterstitialAd
  {
    private bool loaded;

    public InterstitialAd(string adUnitId) { }

    public void LoadAd(AdRequest request) { loaded = true; }
    public bool IsLoaded() { return loaded; }
    public void Destroy() { loaded = false; }

    public void Show()
    {
      if (!loaded) return;
      loaded = false;
      Debug.Log("Google interstitial shown");
    }
  }
}
