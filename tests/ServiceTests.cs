/*
 * Checks the services the menu reaches: the in-app shop online and offline, rewarded videos,
 * interstitials, Facebook sharing and the debug window. The prices table feeds
 * UnityPurchasing.OpenStoreForTest, whose second argument chooses whether purchases go through; a
 * test that does not call it runs with the store offline. Money starts at 300, so each credit
 * shows as the difference from that.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
  private static readonly Dictionary<string, string> prices = new Dictionary<string, string>
  {
    { "5000_credits_pack", "$0.99" }, { "10000_credits_pack", "$1.99" }, { "15000_credits_pack", "$2.99" }, { "20000_credits_pack", "$3.99" }, { "no_ads", "$1.49" }
  };

  /// <summary>
  /// Each shop button shows its price in a child named txt_Price.
  /// </summary>
  private static string Price(string button) { return Game.Find(button).transform.Find("txt_Price").GetComponent<Text>().text; }

  [Fact]
  public void OfflineShopShowsOfflineAndAPurchaseOpensTheMessageWindow()
  {
    MainMenu menu = Game.Start();
    menu.OnOnLineShopPressed();
    // Offline, the price labels read offline in the shop's colour markup, and a purchase only
    // opens the message window.
    Assert.Equal("<color=#FFDE37FF>offline</color>", Price("btn_10000"));
    menu.PurchaseMyIAP("5000_credits_pack");
    Assert.True(Game.IsOpen("wnd_Message"));
    Assert.StartsWith("The store cannot", Game.Find<Text>("txt_Message").text);
    Assert.Equal(300, Game.Player.money);
  }

  [Fact]
  public void PaidPurchasesCreditThePackOrDisableAds()
  {
    MainMenu menu = Game.Start(() => UnityPurchasing.OpenStoreForTest(prices, true));
    menu.OnOnLineShopPressed();
    Assert.Equal("$1.49", Price("btn_noads"));
    menu.PurchaseMyIAP("5000_credits_pack");
    // The 5000 pack adds 5000 to the starting 300. no_ads saves AdsDisabled, hides its button and
    // stops the Google interstitials.
    Assert.Equal(5300, Game.Player.money);
    menu.PurchaseMyIAP("no_ads");
    Assert.True(PlayerPrefs.HasKey("AdsDisabled"));
    Assert.False(Game.Find("btn_noads").activeSelf);
    Assert.DoesNotContain("Google", Game.Output(() => { AdsManager.ShowInterstitial(); AdsManager.ShowInterstitial(); }));
  }

  [Fact]
  public void UnpaidPurchaseOpensTheMessageWindow()
  {
    MainMenu menu = Game.Start(() => UnityPurchasing.OpenStoreForTest(prices, false));
    menu.PurchaseMyIAP("20000_credits_pack");
    Assert.True(Game.IsOpen("wnd_Message"));
    Assert.Equal(300, Game.Player.money);
  }

  [Fact]
  public void RewardedVideoCreditsTheRewardThenCountsDownOrOpensTheUnavailableWindow()
  {
    MainMenu menu = Game.Start();
    Game.Find<GUI_Animator>("wnd_OnLineShop").Show();
    // The video mutes the menu music while it plays and unmutes it within 0.1 s, adding 110. The
    // button then stays off while between 14:50 and 14:59 of countdown remains, and a second try
    // opens the unavailable window with no credit.
    menu.OnShowRewardedVideo();
    Assert.True(GameObject.Find("Canvas").GetComponent<AudioSource>().mute);
    Scenes.Run(0.1f);
    Assert.False(GameObject.Find("Canvas").GetComponent<AudioSource>().mute);
    Assert.Equal(410, Game.Player.money);
    Assert.False(Game.Find<Button>("btn_rewarvideo").interactable);
    Assert.Contains("00:14:5", Game.Find<Text>("txt_Video").text);

    menu.OnShowRewardedVideo();
    Scenes.Run(0.1f);
    Assert.True(Game.IsOpen("wnd_RewardVidUnavWindow"));
    Assert.Equal(410, Game.Player.money);
  }

  [Theory]
  [InlineData(false)]
  [InlineData(true)]
  public void InterstitialsAlternateNetworksAndMuteTheMusicMeanwhile(bool musicMuted)
  {
    Game.Start(() => PlayerPrefs.SetInt("player_muteMusic", musicMuted ? 1 : 0));
    AudioSource music = GameObject.Find("Canvas").GetComponent<AudioSource>();
    // Chartboost shows first and Google next. The music is muted while an interstitial shows and
    // then returns to the saved setting.
    Assert.Contains("Chartboost interstitial shown", Game.Output(AdsManager.ShowInterstitial));
    Assert.True(music.mute);
    Scenes.Run(0.1f);
    Assert.Equal(musicMuted, music.mute);
    Assert.Contains("Google interstitial shown", Game.Output(AdsManager.ShowInterstitial));
  }

  [Fact]
  public void ShareCreditsTwiceTheVideoRewardOnceAndHidesTheButton()
  {
    MainMenu menu = Game.Start();
    // Sharing pays 220, twice the video's 110, hides the share button, logs out of Facebook and
    // removes its plugin object; a second share pays nothing.
    menu.OnShareFacebook();
    Scenes.Run(0.1f);
    Assert.Equal(520, Game.Player.money);
    Assert.False(Game.Find("btn_facebook").activeSelf);
    Assert.False(FB.IsLoggedIn);
    Assert.Null(GameObject.Find("UnityFacebookSDKPlugin"));
    menu.OnShareFacebook();
    Assert.Equal(520, Game.Player.money);
  }

  [Fact]
  public void ShareErrorOpensTheMessageWindowAndAProposalDeclinedStaysHidden()
  {
    MainMenu menu = Game.Start();
    // A failed share answer opens the message window. After NeverShowProposalAgain, the share
    // proposal stays shut.
    FB.SetNextAnswerForTest("network error", false);
    menu.OnShareFacebook();
    Assert.True(Game.IsOpen("wnd_Message"));
    Assert.Equal(300, Game.Player.money);

    menu.NeverShowProposalAgain();
    menu.ShowShareProposal();
    Assert.False(Game.IsOpen("wnd_SharePurposal"));
  }

  [Fact]
  public void DebugPanelSetsTheNumberFieldsAndResetKeepsTheSettings()
  {
    Game.Start(() => { PlayerPrefs.SetInt("player_endlessStage", 7); PlayerPrefs.SetInt("player_muteSound", 1); });
    Game.Find("wnd_Debug").SetActive(true);
    DebugSet debug = Game.Find<DebugSet>("wnd_Debug");
    Assert.Equal("7", debug.endlessLevel.text);
    // Only fields holding numbers change: stage 15 is taken, while the empty endless field and
    // "lots" leave 7 and 300.
    debug.compLevel.text = "15";
    debug.endlessLevel.text = "";
    debug.playerMoney.text = "lots";
    debug.SetDebugData();
    Assert.Equal(new[] { 15, 7, 300 }, new[] { Game.Player.companyStage, Game.Player.endlessStage, Game.Player.money });

    Game.Player.SetPropLevel(Game.Player.GetPropByName("Damage"), 3);
    // The reset puts both stages back to 1, money to 300 and Damage to 0, but keeps sound muted,
    // and the menu Canvas is still there.
    debug.ResetUpgrades();
    Scenes.Run(0.1f);
    Assert.Equal(new[] { 1, 1, 300, 0 }, new[] { Game.Player.companyStage, Game.Player.endlessStage, Game.Player.money, Game.Player.GetPropByName("Damage").level });
    Assert.True(Game.Player.muteSound);
    Assert.NotNull(GameObject.Find("Canvas"));
  }
}
