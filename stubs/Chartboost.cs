// Stand-in for the Chartboost ad SDK (ChartboostSDK): no network. A cache call makes that ad ready; a
// shown ad is no longer ready and stays on screen until the next frame, when it closes.
using System;
using UnityEngine;

namespace ChartboostSDK
{
  public enum CBImpressionError
  {
    Internal,
    NoAdFound,
  }

  public class CBLocation
  {
    public static readonly CBLocation Default = new CBLocation();
  }

  public class Chartboost : MonoBehaviour
  {
    private static bool interstitialReady, videoReady;
    private static CBLocation shownInterstitial, shownVideo;

    public static event Func<CBLocation, bool> shouldDisplayInterstitial;
    public static event Action<CBLocation> didCloseInterstitial;
    public static event Action<CBLocation> didCacheInterstitial;
    public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
    public static event Action<CBLocation, int> didCompleteRewardedVideo;
    public static event Action<CBLocation> willDisplayVideo;
    public static event Action<CBLocation> didCloseRewardedVideo;

    public static void cacheInterstitial(CBLocation location)
    {
      interstitialReady = true;
      didCacheInterstitial?.Invoke(location);
    }

    public static void cacheRewardedVideo(CBLocation location) { videoReady = true; }
    public static bool hasInterstitial(CBLocation location) { return interstitialReady; }
    public static bool hasRewardedVideo(CBLocation location) { return videoReady; }

    public static void showInterstitial(CBLocation location)
    {
      if (!interstitialReady) return;
      interstitialReady = false;
      if (shouldDisplayInterstitial == null || shouldDisplayInterstitial(location))
      {
        Debug.Log("Chartboost interstitial shown");
        shownInterstitial = location;
      }
    }

    public static void showRewardedVideo(CBLocation location)
    {
      if (!videoReady) return;
      videoReady = false;
      willDisplayVideo?.Invoke(location);
      Debug.Log("Chartboost rewarded video shown");
      shownVideo = location;
    }

    private void Update()
    {
      CBLocation interstitial = shownInterstitial, video = shownVideo;
      shownInterstitial = shownVideo = null;
      if (interstitial != null) didCloseInterstitial?.Invoke(interstitial);
      if (video != null)
      {
        didCompleteRewardedVideo?.Invoke(video, 1);
        didCloseRewardedVideo?.Invoke(video);
      }
    }

    internal static void Reset()
    {
      interstitialReady = videoReady = false;
      shownInterstitial = shownVideo = null;
      shouldDisplayInterstitial = null;
      didCloseInterstitial = didCacheInterstitial = willDisplayVideo = didCloseRewardedVideo = null;
      didFailToLoadInterstitial = null;
      didCompleteRewardedVideo = null;
    }
  }
}
