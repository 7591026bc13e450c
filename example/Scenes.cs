/*
 * Builds each scene's objects in code when a scene is loaded by name, and after every frame drives
 * each running Animator by hand: triggers and parameters pick the next state, and a clip that has
 * reached its end sends its event message once. Start registers Build and opens the menu scene,
 * and Run is the clock, stepping 60 frames a second and animating after each one. A scene's roots
 * are all created switched off and switched on together at the end of Build, so scripts wake only
 * once the whole tree and its references are in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part that scenes and animator controllers would play: builds each scene's objects as
/// the scene would hold them, and moves the animators through the states that their controllers
/// would reach, sending the animation events at a clip's end.
/// </summary>
public static class Scenes
{
  /// <summary>
  /// Property ids for the upgrade tree's nodes, each matching a name in Player's property list; the
  /// same string is also the node's language key.
  /// </summary>
  private static readonly string[] treeNodes = { "Damage", "FireRate", "Push", "Freeze", "FreezeDamage", "BaseArmor", "MoneyBonus" };
  /// <summary>
  /// Maps a state name to the message sent when that state's clip ends; Animate takes the first key
  /// that the current state matches.
  /// </summary>
  private static readonly Dictionary<string, string> clipEndEvents = new Dictionary<string, string>
  {
    { "Attack", "HitBase" }, { "Explosion", "DestroyCommand" }, { "FinalTextAnimation", "ShowFinWindow" }
  };
  /// <summary>
  /// Animators whose end event has already been sent. An animator leaves the set once its clip is
  /// running again, so each pass through a clip fires its event once and not on every frame while
  /// it stays finished.
  /// </summary>
  private static readonly HashSet<Animator> endedClips = new HashSet<Animator>();
  /// <summary>
  /// Roots of the scene being built, in creation order, which is also the order Build switches them
  /// on.
  /// </summary>
  private static List<GameObject> roots;

  /// <summary>Opens the menu scene, the first one.</summary>
  public static void Start()
  {
    // Must be set before LoadScene, which needs a builder for the scene name.
    Engine.sceneBuilder = Build;
    Engine.LoadScene("MapUpgradeTree");
  }

  /// <summary>Runs frames of 1/60 s for that long.</summary>
  public static void Run(float seconds)
  {
    // Seconds times 60, rounded, with at least one frame: 0.5 s gives 30 frames, and 0 s (the
    // frame Program runs after each command) still gives one.
    for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * 60f)); i++)
    {
      Engine.Frame();
      Animate();
    }
  }

  private static void Animate()
  {
    // An animator with speed 0 neither takes triggers nor sends end events.
    foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.speed > 0f))
    {
      AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
      // Read before any Play below, so it names the state the animator was in when this pass
      // began.
      string clipEnd = clipEndEvents.Keys.FirstOrDefault(state.IsName);
      // Die is checked before Attack, so a bug that gets both triggers in one frame goes to Dead.
      // Triggers are read with GetBool and cleared by hand, so each one is acted on once.
      if (animator.GetBool("Die")) { animator.ResetTrigger("Die"); animator.Play("Dead"); }
      else if (animator.GetBool("Attack")) { animator.ResetTrigger("Attack"); animator.Play("Attack"); }
      else if (state.IsName("Walk") && animator.GetInteger("state") > 0) animator.Play("Idle");
      else if (state.normalizedTime < 1f) endedClips.Remove(animator);
      else if (clipEnd != null && endedClips.Add(animator))
      {
        // SendMessage reaches every script on the object; for example, the end of an Attack clip
        // calls HitBase.
        animator.gameObject.SendMessage(clipEndEvents[clipEnd]);
        // Only Attack returns to Idle. Explosion and FinalTextAnimation stay ended, and endedClips
        // keeps them from firing again.
        if (clipEnd == "Attack") animator.Play("Idle");
      }
    }
  }

  private static void Build(string scene)
  {
    Console.WriteLine("scene " + scene);
    roots = new List<GameObject>();
    // The camera is always the first root, so it is switched on before any script that reads
    // Camera.main; at z -10 it sees the objects at z 0.
    Root("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
    if (scene == "MapUpgradeTree") BuildMenu();
    else if (scene == "GameOnLevel") BuildBattle();
    else BuildFinal();
    // Switched on once filled, camera first, so that Awake and OnEnable find what they look up.
    foreach (GameObject root in roots.Where(r => r.name != "Prefabs"))
      root.SetActive(true);
  }

  /// <summary>
  /// Starts switched off, so components added to it or its children do not wake until Build
  /// switches the root on.
  /// </summary>
  private static GameObject Root(string name)
  {
    GameObject root = new GameObject(name);
    root.SetActive(false);
    roots.Add(root);
    return root;
  }

  /// <summary>
  /// GetComponent comes first because every GameObject already has a Transform, so
  /// Add&lt;Transform&gt; makes an empty child and returns its Transform. SetParent with false
  /// keeps local values.
  /// </summary>
  private static T Add<T>(string name, Transform parent) where T : Component, new()
  {
    GameObject o = new GameObject(name);
    o.transform.SetParent(parent, false);
    return o.GetComponent<T>() ?? o.AddComponent<T>();
  }

  private static Text Label(string name, Transform parent, string key)
  {
    Text text = Add<Text>(name, parent);
    text.gameObject.AddComponent<LanguageKey>().key = key;
    return text;
  }

  /// <summary>
  /// Every window is a direct child of Canvas, the level Program's look lists. Some names repeat
  /// (btn_facebook, txt_Share, txt_endlessMode), and a lookup by name then takes an active one
  /// first.
  /// </summary>
  private static void BuildMenu()
  {
    GameObject canvasObject = Root("Canvas");
    Transform canvas = canvasObject.transform;
    GUI_Animator mainMenu = Add<GUI_Animator>("wnd_MainMenu", canvas);
    Label("txt_Title", mainMenu.transform, "title");
    GUI_Animator buttons = Add<GUI_Animator>("wnd_Buttons", canvas);
    Label("txt_endlessMode", buttons.transform, "endlessmode");

    GUI_Animator tree = Add<GUI_Animator>("wnd_UpgradeTree", canvas);
    ScrollRect treeScroll = Add<ScrollRect>("uTree_Scroll View", tree.transform);
    treeScroll.gameObject.AddComponent<GUI_ScrollRectSnapping>();
    ToggleGroup group = Add<ToggleGroup>("Content", treeScroll.transform);
    foreach (string id in treeNodes)
    {
      // Every node is in the same group, so a tap from Program switches a node on instead of
      // flipping it.
      Toggle node = Add<Toggle>("node_" + id, group.transform);
      node.group = group;
      node.gameObject.AddComponent<CanvasGroup>();
      PlayerPropertyUI ui = node.gameObject.AddComponent<PlayerPropertyUI>();
      ui.propertyID = id;
      ui.levelTextBox = Add<Text>("txt_Level", node.transform);
      ui.levelMaxTextBox = Add<Text>("txt_LevelMax", node.transform);
      ui.levelMaxTextBox.text = "MAX";
      ui.levelMaxTextBox.gameObject.SetActive(false);
      ui.nameTextBox = Label("txt_Name", node.transform, id);
      ui.lockerImage = Add<Image>("img_Locker", node.transform);
    }
    // Outside the group, so a tap flips it.
    Add<Toggle>("tgl_PrimeWeapons", tree.transform).isOn = true;
    Add<Text>("txt_PlayerMoney", tree.transform);
    Add<Text>("txt_UpgradeDescription", Add<ScrollRect>("Description_ScrollView", tree.transform).transform);
    Add<Text>("txt_UpgradePrice", tree.transform);
    Add<Text>("txt_CurLevel", tree.transform);
    Label("txt_endlessMode", tree.transform, "endlessmode");
    Add<Button>("btn_Upgrade", tree.transform).gameObject.AddComponent<AudioSource>();

    GUI_Animator settings = Add<GUI_Animator>("wnd_Settings", canvas);
    Add<Text>("cb_Language", settings.transform).gameObject.AddComponent<gui_ComboBox>();
    Add<Text>("cb_Quality", settings.transform).gameObject.AddComponent<gui_ComboBox>();
    Add<Toggle>("tgl_Music", settings.transform);
    Add<Toggle>("tgl_Sound", settings.transform);

    GUI_Animator levelDescription = Add<GUI_Animator>("wnd_LevelDescription", canvas);
    Add<Text>("lbl_Caption", levelDescription.transform);
    Add<Text>("txt_LevelDescription", levelDescription.transform);
    GameObject startPlane = Add<Transform>("StartPlane", canvas).gameObject;

    GUI_Animator shop = Add<GUI_Animator>("wnd_OnLineShop", canvas);
    foreach (string pack in new[] { "btn_5000", "btn_10000", "btn_15000", "btn_20000", "btn_noads" })
      Add<Text>("txt_Price", Add<Button>(pack, shop.transform).transform);
    Label("txt_Video", Add<Button>("btn_rewarvideo", shop.transform).transform, "rewardedvideo");
    Add<Text>("txt_Share", Add<Button>("btn_facebook", shop.transform).transform);
    GUI_Animator share = Add<GUI_Animator>("wnd_SharePurposal", canvas);
    Label("txt_Proposal", share.transform, "shareproposal");
    Add<Text>("txt_Share", Add<Button>("btn_facebook", share.transform).transform);
    Label("txt_Unavailable", Add<GUI_Animator>("wnd_RewardVidUnavWindow", canvas).transform, "rewardedvideounavailable");
    Add<Text>("txt_Message", Add<GUI_Animator>("wnd_Message", canvas).transform);

    Transform debug = Add<Transform>("wnd_Debug", canvas);
    InputField[] fields = { Add<InputField>("fld_CompanyStage", debug), Add<InputField>("fld_EndlessStage", debug), Add<InputField>("fld_Money", debug) };
    DebugSet debugSet = debug.gameObject.AddComponent<DebugSet>();
    debugSet.compLevel = fields[0];
    debugSet.endlessLevel = fields[1];
    debugSet.playerMoney = fields[2];

    Transform map = Root("Map").transform;
    // Points sit one unit apart from x -9.5 to 9.5, with y cycling -8, -7, -6, -5; for example, i
    // 5 is at (-4.5, -7).
    GameObject[] points = new GameObject[20];
    for (int i = 0; i < points.Length; i++)
    {
      points[i] = Add<SpriteRenderer>("level_point" + (i + 1), map).gameObject;
      points[i].transform.localPosition = new Vector3(i - 9.5f, (i % 4) - 8f);
      points[i].AddComponent<Collider2D>();
      Add<SpriteRenderer>("Map_point", points[i].transform);
      Add<SpriteRenderer>("map_path_icon_small", points[i].transform);
    }
    // MainMenu's references are all set before the canvas is switched on, so its Awake and
    // OnEnable find them filled.
    MainMenu menu = canvasObject.AddComponent<MainMenu>();
    menu.canvas = canvasObject.AddComponent<Canvas>();
    canvasObject.AddComponent<AudioSource>();
    menu.gui_mainMenu = mainMenu;
    menu.gui_buttons = buttons;
    menu.gui_UpgradeTree = tree;
    menu.gui_Settings = settings;
    menu.gui_LevelDescription = levelDescription;
    menu.gui_StartPlane = startPlane;
    menu.gui_OnLineShop = shop.gameObject;
    menu.gui_SharePurposal = share;
    menu.gui_LoadingScreenPrefab = Add<Transform>("LoadingScreen", Root("Prefabs").transform).gameObject;
    menu.map_Path = Add<Renderer>("map_Path", map).transform;
    // One path fraction per point, from 0.05 for point 1 up to 1 for point 20.
    menu.mapPathPercentage = Enumerable.Range(1, 20).Select(i => i / 20f).ToArray();
    menu.map_Points = points;
    menu.tapToSkip = Add<TextMesh>("txt_TapToSkip", map);
    menu.tapToSkip.text = "tap to skip";
    menu.startTextMesh = Add<TextMesh>("txt_Intro", map);
    menu.startTextMesh.text = "The bugs have landed. Hold the base.";
    menu.shipTraectory = Add<Renderer>("ShipTrajectory", map).transform;
    menu.shipPoint = Add<SpriteRenderer>("ShipPoint", map);
  }

  private static void BuildBattle()
  {
    roots[0].AddComponent<CameraSizeSetUP>();
    GameObject canvas = Root("Canvas");
    canvas.AddComponent<Canvas>();
    CanvasGroup hitOverlay = Add<CanvasGroup>("img_BaseHit", canvas.transform);
    hitOverlay.alpha = 0.6f;
    // The template sits under the Prefabs root, which is never switched on, and already plays
    // Explosion; when that clip ends, Animate sends DestroyCommand.
    GameObject explosion = Add<Animator>("Explosion", Root("Prefabs").transform).gameObject;
    explosion.GetComponent<Animator>().Play("Explosion");
    explosion.AddComponent<DestroyObjectCommand>();
    // Created before the bugs and after the camera, so its Awake can read Camera.main and runs
    // ahead of theirs.
    GameOnLevel game = Root("GameOnLevel").AddComponent<GameOnLevel>();
    game.baseHitGUI = hitOverlay.gameObject.AddComponent<BaseHitGUI>();
    game.audioSourceBugHit = game.gameObject.AddComponent<AudioSource>();
    game.enemyHitSounds = new[] { new AudioClip { name = "bug_hit" } };
    // Bugs start to the right, two units apart: bug1 at (10, -2), bug2 at (12, 0), bug3 at (14,
    // 2). Only bug3 gets a nonzero attack range (3).
    for (int i = 1; i <= 3; i++)
    {
      GameObject bug = Root("bug" + i);
      bug.transform.position = new Vector3(8f + 2f * i, 2f * i - 4f);
      bug.AddComponent<Animator>();
      bug.AddComponent<SpriteRenderer>();
      bug.AddComponent<Collider>();
      bug.AddComponent<AudioSource>();
      Enemy enemy = bug.AddComponent<Enemy>();
      enemy.moveSpeed = 1.5f;
      enemy.moneyForKill = 25;
      enemy.attackRange = i == 3 ? 3f : 0f;
      enemy.lifeBar = Add<SpriteRenderer>("lifeBar", bug.transform);
      enemy.lifeBarFrontPlane = Add<SpriteRenderer>("lifeBarFront", bug.transform);
      enemy.attackPoint = Add<Transform>("attackPoint", bug.transform);
      enemy.attackPoint.localPosition = new Vector3(-1f, 0f);
      enemy.explosionPrefab = enemy.freezeExplPrefab = explosion.transform;
    }
  }

  private static void BuildFinal()
  {
    Transform canvas = Root("Canvas").transform;
    canvas.gameObject.AddComponent<Canvas>();
    GameObject text = Add<Transform>("FinalText", canvas).gameObject;
    Animator animator = text.AddComponent<Animator>();
    // Runs at a twentieth of normal speed; when the clip ends, Animate sends ShowFinWindow.
    animator.Play("FinalTextAnimation");
    animator.speed = 0.05f;
    text.AddComponent<AudioSource>();
    CompanyFinal final = text.AddComponent<CompanyFinal>();
    final.gui_FinWindow = Add<GUI_Animator>("wnd_FinWindow", canvas);
    final.gui_LoadingScreen = Add<Transform>("LoadingScreen", Root("Prefabs").transform).gameObject;
  }
}
