/*
 * Drives the main menu, map, intro and upgrade tree through MainMenu's handlers and checks the
 * resulting windows, texts and saved settings. Each test starts from Game.Start, whose optional
 * action writes PlayerPrefs or game statics before the first scene runs, so that action stands for
 * data saved in an earlier session. Game.Find also finds inactive objects, which lets the tests
 * read the state of closed windows and hidden map points.
 */
using System;
using ChartboostSDK;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
  [Fact]
  public void GameStartRunsTheServicesOnceAndOpensTheMenuWithSavedSettings()
  {
    // A saved muteMusic of 1 shows as the music toggle on, so a toggle that is on means muted.
    // Quality has no saved value and is stored as 1, which sets masterTextureLimit to 1.
    Game.Start(() => { PlayerPrefs.SetInt("player_muteMusic", 1); Screen.SetResolution(800, 480, true); });

    Assert.True(FB.IsInitialized);
    Assert.False(MyIAPManager.instance.initialized);
    Assert.True(GameObject.Find("Canvas").GetComponent<AudioSource>().mute);
    Assert.True(Game.Find<Toggle>("tgl_Music").isOn);
    Assert.False(Game.Find<Toggle>("tgl_Sound").isOn);
    Assert.Equal(1, PlayerPrefs.GetInt("player_quality", -1));
    Assert.Equal(1, QualitySettings.masterTextureLimit);
    Assert.Equal("English", Game.Find<gui_ComboBox>("cb_Language").selectedItem);
    Assert.True(Game.IsOpen("wnd_MainMenu"));
    Assert.False(Game.IsOpen("wnd_Buttons"));
    // Loading the map again must not add a second AdsManager, so the services are set up once per
    // start.
    SceneManager.LoadScene("MapUpgradeTree");
    Scenes.Run(0.1f);
    Assert.Single(UnityEngine.Object.FindObjectsOfType<AdsManager>());
  }

  [Fact]
  public void SettingsAreSavedAndEveryTextFollowsTheLanguage()
  {
    MainMenu menu = Game.Start();
    Game.Find<GUI_Animator>("wnd_OnLineShop").Show();
    gui_ComboBox languages = Game.Find<gui_ComboBox>("cb_Language");
    languages.SetSelectedItem("Deutsch");
    menu.OnLanguageChanged(languages);
    gui_ComboBox quality = Game.Find<gui_ComboBox>("cb_Quality");
    quality.SetSelectedItem(2);
    menu.OnQualityChanged(quality);
    Toggle music = Game.Find<Toggle>("tgl_Music"), sound = Game.Find<Toggle>("tgl_Sound");
    // Turning both toggles on mutes the menu music source and also sets AudioListener.volume to 0.
    // All four choices are stored in PlayerPrefs.
    music.isOn = sound.isOn = true;
    menu.OnMusicChanged(music);
    menu.OnSoundChanged(sound);
    Scenes.Run(0.1f);

    Assert.Equal("Verteidige die Basis!", Game.Find<Text>("txt_Title").text);
    // 110 Credits is the rewarded video's reward, the same 110 that ServiceTests sees added to the
    // money.
    Assert.StartsWith("Video ansehen\n110 Credits", Game.Find<Text>("txt_Video").text);
    // A key missing from the language data returns the supplied default.
    Assert.Equal("fallback", LanguageSet.instance.GetUIData("no_such_key", "fallback"));
    Assert.Equal(2, QualitySettings.masterTextureLimit);
    Assert.True(GameObject.Find("Canvas").GetComponent<AudioSource>().mute);
    Assert.Equal(0f, AudioListener.volume);
    Assert.Equal(new object[] { "Deutsch", 2, 1, 1 }, new object[] { PlayerPrefs.GetString("language"), PlayerPrefs.GetInt("player_quality"), PlayerPrefs.GetInt("player_muteMusic"), PlayerPrefs.GetInt("player_muteSound") });
  }

  [Theory]
  [InlineData(false, "wnd_LevelDescription")]
  [InlineData(true, "wnd_Buttons")]
  public void NewGamePlaysTheIntroThenTheFirstLevelOnFirstLaunchOnly(bool launchedBefore, string window)
  {
    MainMenu menu = Game.Start(() => { if (launchedBefore) PlayerPrefs.SetString("FirstLaunch", "true"); });
    float menuCameraSize = Camera.main.orthographicSize;
    menu.OnStartGamePressed();
    Scenes.Run(0.5f);
    Assert.True(Game.IsOpen("txt_TapToSkip"));
    // During the intro the camera is at size 5. The first Space only completes the intro text's
    // fade to full alpha; the second skips the intro and hides the tap hint.
    Assert.Equal(5f, Camera.main.orthographicSize);
    Input.PressKey(KeyCode.Space);
    Scenes.Run(0.1f);
    Assert.Equal(1f, Game.Find<TextMesh>("txt_Intro").color.a);
    Input.PressKey(KeyCode.Space);
    Scenes.Run(0.1f);
    Assert.False(Game.IsOpen("txt_TapToSkip"));
    Assert.False(Game.IsOpen(window));
    // By 6 s later the window has opened: the level description on a first launch, the buttons
    // once FirstLaunch is saved. The camera is back within 0.1 of its menu size, and the ship
    // trajectory is fully drawn.
    Scenes.Run(6f);

    Assert.True(Game.IsOpen(window));
    Assert.InRange(Camera.main.orthographicSize, menuCameraSize - 0.1f, menuCameraSize);
    Assert.True(Game.Find<Renderer>("ShipTrajectory").material.GetFloat("_CutOut") >= 1f);
    Assert.True(PlayerPrefs.HasKey("FirstLaunch"));
  }

  [Fact]
  public void MapShowsTheReachedPointsAndAPointOpensItsLevelDescription()
  {
    // Each map point covers ten stages, point n from 10n-9 to 10n. Stage 35 lies in point 4's
    // range of 31-40, so point 4 shows and point 5 stays hidden; point 3 is Crater Field, stages
    // 21-30.
    MainMenu menu = Game.Start(() => PlayerPrefs.SetInt("player_companyStage", 35));
    Assert.True(Game.Find("level_point4").activeSelf);
    Assert.False(Game.Find("level_point5").activeSelf);
    Assert.False(Game.Find<Collider2D>("level_point20").enabled);

    menu.OnMapPointClick(Game.Find("level_point3"));
    Scenes.Run(0.5f);
    Assert.True(Game.IsOpen("wnd_LevelDescription"));
    Assert.Equal("Crater Field", Game.Find<Text>("lbl_Caption").text);
    Assert.Equal("Stages 21-30: hold the base at Crater Field.", Game.Find<Text>("txt_LevelDescription").text);
  }

  [Theory]
  [InlineData(190, false)]
  [InlineData(191, true)]
  public void FinalMapPointOpensAfterStage190(int stage, bool open)
  {
    // Point 20, which covers 191-200, and its small path icon turn on only once the stage passes
    // 190.
    Game.Start(() => PlayerPrefs.SetInt("player_companyStage", stage));
    Assert.Equal(open, Game.Find<Collider2D>("level_point20").enabled);
    Assert.Equal(open, Game.Find("level_point20").transform.Find("map_path_icon_small").gameObject.activeSelf);
  }

  [Fact]
  public void UpgradeSpendsThePriceAndRaisesTheLevel()
  {
    MainMenu menu = Game.Start();
    Game.Find<GUI_Animator>("wnd_UpgradeTree").Show();
    Toggle node = Game.Find<Toggle>("node_Damage");
    node.isOn = true;
    // Selecting the Damage node shows its price of 100. Buying takes that from the starting 300,
    // raises the level to 1, and shows the next price of 150 and the value rising from 12 to 14.
    menu.ToggleUpgradeTreeNode(node);
    Assert.Equal("$100", Game.Find<Text>("txt_UpgradePrice").text);
    menu.OnUpgradePressed(Game.Find<Button>("btn_Upgrade"));

    Assert.Equal(200, Game.Player.money);
    Assert.Equal(1, PlayerPrefs.GetInt("player_Damage"));
    Assert.Equal("1", node.GetComponent<PlayerPropertyUI>().levelTextBox.text);
    Assert.Equal("$150", Game.Find<Text>("txt_UpgradePrice").text);
    Assert.Contains("current: 12; \nnext: 14; ", Game.Find<Text>("txt_UpgradeDescription").text);
    Assert.True(Game.Find<AudioSource>("btn_Upgrade").isPlaying);
  }

  [Fact]
  public void UpgradeIsRefusedWhenLockedTooDearOrAtMax()
  {
    // Damage saved at level 1 keeps Fire Rate locked, since it needs Damage 2. A refused upgrade
    // leaves the 300 untouched.
    MainMenu menu = Game.Start(() => PlayerPrefs.SetInt("player_Damage", 1));
    Button upgrade = Game.Find<Button>("btn_Upgrade");
    Game.Find<GUI_Animator>("wnd_UpgradeTree").Show();
    Toggle fireRate = Game.Find<Toggle>("node_FireRate");
    fireRate.isOn = true;
    menu.ToggleUpgradeTreeNode(fireRate);
    Assert.Contains("need: Damage=2; ", Game.Find<Text>("txt_UpgradeDescription").text);
    Assert.True(fireRate.transform.Find("img_Locker").gameObject.activeSelf);
    menu.OnUpgradePressed(upgrade);
    Assert.Equal(300, Game.Player.money);

    Toggle push = Game.Find<Toggle>("node_Push");
    // Push set to level 5 reports its maximum, and pressing upgrade again changes nothing.
    Game.Player.SetPropLevel(push.GetComponent<PlayerPropertyUI>().property, 5);
    push.isOn = true;
    menu.ToggleUpgradeTreeNode(push);
    Assert.Contains("max level achieved", Game.Find<Text>("txt_UpgradeDescription").text);
    menu.OnUpgradePressed(upgrade);
    Assert.Equal(300, Game.Player.money);

    Toggle freeze = Game.Find<Toggle>("node_Freeze");
    // With 199 money, Freeze is refused, so its first level costs more than 199.
    Game.Player.SetMoney(199);
    freeze.isOn = true;
    menu.ToggleUpgradeTreeNode(freeze);
    menu.OnUpgradePressed(upgrade);
    Assert.Equal(199, Game.Player.money);
    Assert.Equal(0, Game.Player.GetPropByName("Freeze").level);

    // Switching weapon type clears the selected node and scrolls the tree to the middle. Back
    // scrolls to the start at once and closes the tree 0.5 s later, returning to the buttons.
    menu.ToggleWeaponType(1);
    Scenes.Run(0.5f);
    Assert.False(freeze.isOn);
    Assert.Equal(0.5f, Game.Find<ScrollRect>("uTree_Scroll View").horizontalNormalizedPosition);
    menu.OnBackPressed();
    Assert.Equal(0f, Game.Find<ScrollRect>("uTree_Scroll View").horizontalNormalizedPosition);
    Scenes.Run(0.5f);
    Assert.False(Game.IsOpen("wnd_UpgradeTree"));
    Assert.True(Game.IsOpen("wnd_Buttons"));
  }

  [Fact]
  public void NewMapSectionAnimatesThenOpensItsLevelAndTheShareProposal()
  {
    // Stage 21 with locationChanged set is a return from the battle that opened Crater Field.
    // Within 2.5 s the path animation has run, cleared the flag and left the path cut at 0.15, and
    // the caption shows the new section.
    MainMenu menu = Game.Start(() => { PlayerPrefs.SetInt("player_companyStage", 21); MainMenu.gameStarted = MainMenu.locationChanged = true; });
    Assert.False(Game.IsOpen("wnd_LevelDescription"));
    Scenes.Run(2.5f);
    Assert.False(MainMenu.locationChanged);
    Assert.Equal(0.15f, Game.Find<Renderer>("map_Path").sharedMaterial.GetFloat("_CutOut"), 3);
    Assert.Equal("Crater Field", Game.Find<Text>("lbl_Caption").text);
    menu.ShowShareProposal();
    Scenes.Run(0.5f);
    Assert.True(Game.IsOpen("wnd_SharePurposal"));
  }

  [Theory]
  [InlineData(false, false, "wnd_UpgradeTree")]
  [InlineData(false, true, "wnd_UpgradeTree")]
  [InlineData(true, false, "wnd_Buttons")]
  public void ComingBackShowsAnInterstitialAndTheTreeOrAfterTheCampaignTheButtons(bool campaignFinished, bool adsDisabled, string window)
  {
    // gameStarted set means a return from battle. An interstitial shows unless the campaign is
    // over or ads were bought off, and the upgrade tree opens, or the buttons after the campaign;
    // StartPlane is gone in every case.
    string output = Game.Output(() => Game.Start(() =>
    {
      MainMenu.gameStarted = true;
      MainMenu.companyFin = campaignFinished;
      if (adsDisabled) PlayerPrefs.SetString("AdsDisabled", "true");
    }));
    Scenes.Run(0.5f);
    Assert.Equal(!campaignFinished && !adsDisabled, output.Contains("Chartboost interstitial shown"));
    Assert.True(Game.IsOpen(window));
    Assert.Null(GameObject.Find("StartPlane"));
  }

  [Fact]
  public void RateOpensTheStorePageAndExitQuits()
  {
    MainMenu menu = Game.Start();
    bool quit = false;
    Action onQuit = () => quit = true;
    Application.quitting += onQuit;
    // Output captures the console, where the stub prints opened URLs. Exit raises
    // Application.quitting through the stub's Quit.
    string output = Game.Output(() => { menu.OnRateGamePressed(); menu.OnExitPressed(); });
    Application.quitting -= onQuit;
    Assert.Contains("open market://details?id=", output);
    Assert.True(quit);
  }
}
