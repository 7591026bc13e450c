/*
 * Runs interstitial and rewarded-video ads through the Chartboost and Google Mobile Ads SDKs from
 * one persistent object. Initialize must run before the other static methods: it builds the
 * object, hooks the Chartboost events to instance handlers and pre-caches ads. ShowInterstitial
 * rotates between the two networks through a shared index, and ShowReardedVideo uses Chartboost
 * only. The event handlers mute the scene's "Canvas" AudioSource while an ad is on screen, and a
 * completed rewarded video pays the player.
 */
using ChartboostSDK;
using GoogleMobileAds.Api;
using System;
using UnityEngine;

/// <summary>
/// An attribute with no members: the constructor takes a Type and discards it, so applying it only
/// marks a method.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
  public MonoPInvokeCallbackAttribute(Type type)
  {
  }
}

public class AdsManager : MonoBehaviour
{
  /// <summary>
  /// The number of interstitial networks in the rotation: index 0 is Chartboost and index 1 is the
  /// Google interstitial.
  /// </summary>
  private const int adNetworksCount = 2;
  private static AdsManager _instance;
  /// <summary>
  /// The next interstitial network to try. TryToShowInterrestial moves it on every call, so
  /// successive ShowInterstitial calls alternate between networks.
  /// </summary>
  private int currentAdNetworkIndex;
  private int currentAdNetworkIndexRVideo;
  private GameObject chartboostObject;
  private InterstitialAd interstitial;
  private string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
  public static void Initialize()
  {
    GameObject managerObject = new GameObject("AdsManager");
    AdsManager._instance = managerObject.AddComponent<AdsManager>();
    UnityEngine.Object.DontDestroyOnLoad(AdsManager._instance);
    AdsManager._instance.chartboostObject = new GameObject("Chartboost");
    AdsManager._instance.chartboostObject.AddComponent<Chartboost>();
    // Parenting the Chartboost object to the manager lets it survive scene loads together with the
    // manager.
    AdsManager._instance.chartboostObject.transform.parent = managerObject.transform;
    Chartboost.shouldDisplayInterstitial += new Func<CBLocation, bool>(AdsManager._instance.Chartboost_shouldDisplayInterstitial);
    Chartboost.didCloseInterstitial += new Action<CBLocation>(AdsManager._instance.Chartboost_didCloseInterstitial);
    Chartboost.didCacheInterstitial += new Action<CBLocation>(AdsManager._instance.Chartboost_didCacheInterstitial);
    Chartboost.didFailToLoadInterstitial += new Action<CBLocation, CBImpressionError>(AdsManager._instance.Chartboost_didFailToLoadInterstitial);
    Chartboost.didCompleteRewardedVideo += new Action<CBLocation, int>(AdsManager._instance.Chartboost_didCompleteRewardedVideo);
    Chartboost.willDisplayVideo += new Action<CBLocation>(AdsManager._instance.Chartboost_willDisplayVideo);
    Chartboost.didCloseRewardedVideo += new Action<CBLocation>(AdsManager._instance.Chartboost_didCloseRewardedVideo);
    // Interstitials are cached only when the AdsDisabled key is absent, but the rewarded video is
    // always cached. When the key exists, interstitial stays null.
    if (!PlayerPrefs.HasKey("AdsDisabled"))
      Chartboost.cacheInterstitial(CBLocation.Default);
    Chartboost.cacheRewardedVideo(CBLocation.Default);
    if (PlayerPrefs.HasKey("AdsDisabled"))
      return;
    AdsManager._instance.interstitial = new InterstitialAd(AdsManager._instance.adUnitId);
    AdsManager._instance.interstitial.LoadAd(new AdRequest.Builder().Build());
  }
  private void Chartboost_didCacheInterstitial(CBLocation location)
  {
    Debug.Log("Chartboost Cashed Interstitial");
  }
  private void Chartboost_didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
  {
    Debug.Log("Chartboost failed to load interstitial." + error.ToString());
  }
  public static void DisableAds()
  {
    AdsManager._instance.interstitial.Destroy();
  }
  /// <summary>
  /// Example: at index 0 with no Chartboost ad cached, it requests caching, sets the index to 1 and
  /// returns false, and ShowInterstitial's second pass then shows the Google ad if it is loaded and
  /// resets the index to 0. After a Chartboost ad is shown the index stays at 1, so the next call
  /// starts with Google.
  /// </summary>
  private bool TryToShowInterrestial()
  {
    Debug.Log("Try to show ad network " + this.currentAdNetworkIndex);
    if (this.currentAdNetworkIndex == 0)
    {
      ++this.currentAdNetworkIndex;
      if (Chartboost.hasInterstitial(CBLocation.Default))
      {
        Chartboost.showInterstitial(CBLocation.Default);
        return true;
      }
      Chartboost.cacheInterstitial(CBLocation.Default);
      return false;
    }
    if (this.currentAdNetworkIndex != 1)
      return false;
    this.currentAdNetworkIndex = 0;
    if (this.interstitial.IsLoaded())
    {
      this.interstitial.Show();
      return true;
    }
    this.interstitial.LoadAd(new AdRequest.Builder().Build());
    return false;
  }
  public static bool IsRewardedvideAvailable()
  {
    return Chartboost.hasRewardedVideo(CBLocation.Default);
  }
  public static void ShowInterstitial()
  {
    if (AdsManager._instance == null)
      return;
    for (int index = 0; index < AdsManager.adNetworksCount; ++index)
    {
      if (AdsManager._instance.TryToShowInterrestial())
        break;
    }
  }
  public static void ShowReardedVideo()
  {
    Debug.Log("Try to show rewarded video");
    if (AdsManager._instance == null)
      return;
    // Only one rewarded network is used, so this loop makes a single attempt.
    for (int index = 0; index < 1; ++index)
    {
      if (AdsManager._instance.TryToShowVideo())
        break;
    }
  }
  private bool TryToShowVideo()
  {
    if (this.currentAdNetworkIndexRVideo != 0)
      return false;
    if (Chartboost.hasRewardedVideo(CBLocation.Default))
    {
      Chartboost.showRewardedVideo(CBLocation.Default);
      return true;
    }
    Chartboost.cacheRewardedVideo(CBLocation.Default);
    return false;
  }
  /// <summary>
  /// Returning true lets Chartboost show the interstitial. A GameObject named "Canvas" with an
  /// AudioSource must exist, and the close handler later restores its mute state from the player's
  /// muteMusic.
  /// </summary>
  private bool Chartboost_shouldDisplayInterstitial(CBLocation location)
  {
    Debug.Log("Chartboost_shouldDisplayInterstitial");
    GameObject.Find("Canvas").GetComponent<AudioSource>().mute = true;
    return true;
  }
  private void Chartboost_didCloseInterstitial(CBLocation location)
  {
    Debug.Log("Chartboost_didCloseInterstitial");
    GameObject.Find("Canvas").GetComponent<AudioSource>().mute = Player.curPlayerInstance.muteMusic;
  }
  private void Chartboost_willDisplayVideo(CBLocation location)
  {
    Debug.Log("Chartboost_willDisplayVideo");
    GameObject.Find("Canvas").GetComponent<AudioSource>().mute = true;
  }
  private void Chartboost_didCloseRewardedVideo(CBLocation location)
  {
    Debug.Log("Chartboost_didCloseRewardedVideo");
    GameObject.Find("Canvas").GetComponent<AudioSource>().mute = Player.curPlayerInstance.muteMusic;
  }
  private void Chartboost_didCompleteRewardedVideo(CBLocation location, int reward)
  {
    // DateTime.Now.ToString() makes the stored text follow the local time zone and the current
    // culture's format.
    PlayerPrefs.SetString("LastRewardVideoDate", DateTime.Now.ToString());
    // The reward argument from the SDK is ignored; the amount comes from the player's
    // GetVideoRewardValue.
    Player.curPlayerInstance.SetMoney(Player.curPlayerInstance.money + Player.curPlayerInstance.GetVideoRewardValue());
  }
}
