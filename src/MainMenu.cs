/*
 * Drives the main-menu scene: the start screen, an intro sequence, a campaign map, an upgrade
 * tree, settings, an in-app shop, rewarded-video and Facebook-share rewards. Start caches UI
 * references, applies saved audio and quality settings, builds the tree and map, and then picks a
 * panel from the static flags that survive scene loads (gameStarted, companyFin, locationChanged).
 * Two coroutines, ShowComics and ShowMap, animate the camera, path and points, and they raise
 * showingComics or showingMap so OnMapPointClick ignores clicks until they end. The upgrade
 * handlers share selectedTreeNode, and each purchase calls UpdateTreeNodes and then
 * ToggleUpgradeTreeNode again to redraw the tree.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across scene loads for the whole process. It is false only
	/// before the first Start press, and Start reads it to choose between the start screen and a
	/// return-from-battle panel.
	/// </summary>
	public static bool gameStarted = false;

	private GUI_ScrollRectSnapping uTreeScrollArea;
	private Text moneyTextBox;
	private Text upgradeDescrTextBox;
	private ScrollRect upgradeDescrScroll;
	private Text upgradePriceTextBox;
	private Text curLevelTextBox;
	private ToggleGroup uTreeToggleGroup;
	private Toggle PrimeWeaponToggle;
	private Player player;
	private LanguageSet language;
	/// <summary>
	/// Tree node whose toggle is on. OnUpgradePressed buys for it, and ToggleWeaponType and
	/// OnBackPressed reset it to null.
	/// </summary>
	private PlayerPropertyUI selectedTreeNode;
	private Text rewardVideoButtonText;

	/// <summary>
	/// Read and cleared in Start. When true on a return to the menu, ShowMap animates the next map
	/// segment.
	/// </summary>
	public static bool locationChanged;
	public static bool companyFin;
	/// <summary>
	/// Set by ShowMap at companyStage 21, 31 or 41. ShowShareProposal only opens the share panel
	/// when this is true.
	/// </summary>
	private bool showProposal;

	public Canvas canvas;
	public GUI_Animator gui_mainMenu;
	public GUI_Animator gui_buttons;
	public GUI_Animator gui_UpgradeTree;
	public GUI_Animator gui_Settings;
	public GUI_Animator gui_LevelDescription;
	public GameObject gui_LoadingScreenPrefab;
	public GameObject gui_StartPlane;
	public GameObject gui_OnLineShop;
	public GUI_Animator gui_SharePurposal;
	public Transform map_Path;
	/// <summary>
	/// Cut-out values for the map path shader, indexed by (stage - 1) / 10. Stage 35 uses entry 3,
	/// so the array needs one entry per ten stages.
	/// </summary>
	public float[] mapPathPercentage;
	/// <summary>
	/// Map points in path order. Index 0 is the first level, and the last entry is the final point,
	/// which in campaign mode becomes clickable only after stage 190.
	/// </summary>
	public GameObject[] map_Points;

	private float mapPathPercent;
	private bool showingMap;

	public TextMesh tapToSkip;
	public TextMesh startTextMesh;
	public Transform shipTraectory;
	public SpriteRenderer shipPoint;
	private bool showingComics;

	/// <summary>
	/// Texture-limit level chosen from screen size on first run, where 0 is full-size textures and
	/// higher values are reduced ones.
	/// </summary>
	private int MaxQuality;

	private Text facebookShareButtonText;
	private Text facebookShareButtonText2;

	/// <summary>
	/// Turns every child on so their Awake runs and so UpdateTreeNodes, whose
	/// GetComponentsInChildren call skips inactive objects, finds the tree nodes. Start switches
	/// them all off again afterwards.
	/// </summary>
	void Awake()
	{
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (true);
		}
	}

	void Start()
	{
		// Fixes the visible world width at 20 units and pins the bottom edge at y = -10. For
		// 1920x1080 the aspect is about 1.778, the size is 10 / 1.778 = 5.625, and the camera y is
		// -10 + 5.625 = -4.375.
		float aspectRatio = (1f * Screen.width) / (1f * Screen.height);
		Camera.main.orthographicSize = 10f / aspectRatio;
		Camera.main.transform.position = new Vector3 (0, - 10 + Camera.main.orthographicSize, -10);

		player = Player.curPlayerInstance;

		language = LanguageSet.instance;

		if (canvas.transform.FindDeepChild ("cb_Language") != null) {
			gui_ComboBox lComboBox = canvas.transform.FindDeepChild ("cb_Language").GetComponent<gui_ComboBox> ();
			if (lComboBox != null) {
				// Combo box items use an empty string as the key, so selection works by the
				// language name itself.
				foreach (string lang in language.AvailableLanguages) {
					lComboBox.AddItem (lang, string.Empty);
				}
				lComboBox.SetSelectedItem (language.currentLanguage);
			}
		}

		GetComponent<AudioSource>().ignoreListenerVolume = true;
		AudioSource audio = GetComponent<AudioSource> ();
		// The toggles hold the muted state: a toggle that is on means muted, which matches
		// OnMusicChanged and OnSoundChanged.
		bool mute = player.muteMusic;
		canvas.transform.FindDeepChild ("tgl_Music").GetComponent<Toggle> ().isOn = mute;
		audio.mute = mute;
		canvas.transform.FindDeepChild ("tgl_Sound").GetComponent<Toggle> ().isOn = player.muteSound;
		AudioListener.volume = player.muteSound ? 0 : 1;

		// A stored quality key means the player already has a setting. Otherwise one is picked
		// once from resolution: 1920x1080 gives 0, 800x480 gives 1 because 800 > 512, and 480x320
		// gives 2. SetQuality stores it.
		if (PlayerPrefs.HasKey (player.playerName + "_quality")) {
			QualitySettings.masterTextureLimit = player.quality;
		} else {
			if( Screen.height>=1024 || Screen.width>=1024)
			{
				MaxQuality = 0; 
			}
			else if(Screen.height>512 || Screen.width>512)
			{
				MaxQuality = 1;
			}
			else {MaxQuality = 2;}
			player.SetQuality (MaxQuality);
			QualitySettings.masterTextureLimit = player.quality;
		}
		if (canvas.transform.FindDeepChild ("cb_Quality") != null) {
			gui_ComboBox lComboBox = canvas.transform.FindDeepChild ("cb_Quality").GetComponent<gui_ComboBox> ();
			if (lComboBox != null) {
				// Items are added in high, medium, low order so their indexes 0, 1, 2 equal the
				// texture limit that OnQualityChanged applies from selectedIndex.
				lComboBox.AddItem (language.GetUIData ("quality_high", string.Empty), "quality_high");
				lComboBox.AddItem (language.GetUIData ("quality_medium", string.Empty), "quality_medium");
				lComboBox.AddItem (language.GetUIData ("quality_low", string.Empty), "quality_low");
				lComboBox.SetSelectedItem (player.quality);
			}
		}

		// Both setups must run while the children are still active, before the loop below hides
		// them.
		SetUpUpgradeTree ();
		SetUpMap ();

		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (false);
		}
		gui_StartPlane.SetActive (true);

		// The share and no-ads buttons disappear for good once their PlayerPrefs keys exist.
		gui_OnLineShop.transform.FindDeepChild ("btn_facebook").gameObject.SetActive(!PlayerPrefs.HasKey("SocialCompleted"));
		gui_OnLineShop.transform.FindDeepChild ("btn_noads").gameObject.SetActive(!PlayerPrefs.HasKey("AdsDisabled"));
		rewardVideoButtonText = gui_OnLineShop.transform.FindDeepChild ("btn_rewarvideo").GetComponentInChildren<Text> ();
		facebookShareButtonText = gui_OnLineShop.transform.FindDeepChild ("btn_facebook").GetComponentInChildren<Text> ();
		facebookShareButtonText2 = gui_SharePurposal.transform.FindDeepChild ("btn_facebook").GetComponentInChildren<Text> ();

		// First entry shows the start screen. On a return from battle there are three cases: a
		// finished campaign shows the main buttons, a new location plays the map animation, and
		// otherwise an interstitial ad (unless ads are disabled) is followed by the upgrade tree.
		if (!gameStarted) {
			gui_mainMenu.Show ();
		} else {
			if (companyFin) {
				Destroy (gui_StartPlane);
				gui_buttons.Show ();
			} else {
				if (locationChanged) {	//new map
					Destroy (gui_StartPlane);
					locationChanged = false;
					StartCoroutine (ShowMap ());
				} else {
					if (!PlayerPrefs.HasKey ("AdsDisabled")) {
						AdsManager.ShowInterstitial ();
					}
					Destroy (gui_StartPlane);
					gui_UpgradeTree.Show ();
				}
			}
		}
	}

	void Update()
	{
		// Money is redrawn every frame, so changes made by purchases or rewards elsewhere show
		// without an explicit refresh.
		moneyTextBox.text = "$" + player.money.ToString();

		if (rewardVideoButtonText.gameObject.activeInHierarchy) {
			DateTime curDate = DateTime.Now;
			// Rewarded videos have a 15-minute cooldown. With no stored date the default is far in
			// the past, so the button starts enabled. If the last video was 10 minutes ago, 15 min
			// is greater than the gap, so the button is disabled and shows 00:05:00.
			DateTime lastRewardVideoDate = DateTime.Parse(PlayerPrefs.GetString ("LastRewardVideoDate", "01/01/2000"));
			TimeSpan dif = curDate.Subtract (lastRewardVideoDate);
			TimeSpan t = new TimeSpan (0, 15, 0);
			if (t.CompareTo (dif) == 1) {
				rewardVideoButtonText.GetComponentInParent<Button> ().interactable = false;
				dif = t.Subtract (dif);
				rewardVideoButtonText.text = language.GetUIData("rewardedvideotime",string.Empty) + "\n<color=#FFDE37FF>" + dif.Hours.ToString ("00") + ":" + dif.Minutes.ToString ("00") + ":" + dif.Seconds.ToString ("00") + "</color>";
			} else {
				rewardVideoButtonText.GetComponentInParent<Button> ().interactable = true;
				rewardVideoButtonText.text = language.GetUIData (rewardVideoButtonText.gameObject.GetComponent<LanguageKey> ().key, string.Empty) +"\n"+ player.GetVideoRewardValue() + " "+language.GetUIData("credits",string.Empty);
			}
		}

		if (facebookShareButtonText.gameObject.activeInHierarchy) {
			// Share buttons advertise twice the video reward, which is the amount
			// HandleShareResult grants.
			facebookShareButtonText.text = language.GetUIData("sharefacebook",string.Empty)+" "+player.GetVideoRewardValue()*2 + " "+language.GetUIData("credits",string.Empty);
		}
		if (facebookShareButtonText2.gameObject.activeInHierarchy) {
			facebookShareButtonText2.text = language.GetUIData("sharefacebook",string.Empty)+" "+player.GetVideoRewardValue()*2 + " "+language.GetUIData("credits",string.Empty);
		}
	}

	/// <summary>
	/// Does nothing after a completed share or an opt-out. It also does nothing unless ShowMap
	/// raised showProposal in this scene.
	/// </summary>
	public void ShowShareProposal(){
		if (PlayerPrefs.HasKey ("SocialCompleted") || PlayerPrefs.HasKey ("DontShowProposal")) {
			return;
		}
		if (showProposal) {
			gui_SharePurposal.Show ();
		}
	}

	public void NeverShowProposalAgain(){
		PlayerPrefs.SetString ("DontShowProposal", "true");
	}

	/// <summary>
	/// Needs the Facebook SDK to be initialized, or it does nothing. A logged-out user logs in
	/// first, and HandleLoginResult then shares. A logged-in user shares at once, with
	/// HandleShareResult as the callback.
	/// </summary>
	public void OnShareFacebook(){
		if (!PlayerPrefs.HasKey ("SocialCompleted")) {
			if (FB.IsInitialized) {
				if(!FB.IsLoggedIn){
					var perms = new List<string>(){"public_profile","email","user_friends"};
					FB.LogInWithReadPermissions(perms, this.HandleLoginResult);
				}else{
					FB.ShareLink(new Uri("http://www.game-studio.example/alienbugsdefender/"), "Alien Bugs Defender", string.Empty, new Uri("http://www.game-studio.example/abd_promo.jpg"), this.HandleShareResult);
				}
			}
		}
	}

	public void OnShowRewardedVideo(){
		if (AdsManager.IsRewardedvideAvailable ()) {
			AdsManager.ShowReardedVideo ();
		} else {
			transform.FindChild ("wnd_RewardVidUnavWindow").GetComponent<GUI_Animator> ().Show ();
		}
	}

	/// <summary>
	/// Null and cancelled results are ignored. An error opens the message window with empty text. A
	/// non-empty raw result counts as a successful login and starts the share.
	/// </summary>
	void HandleLoginResult(IResult result){
		if (result == null) {
			return;
		}
		if (!string.IsNullOrEmpty (result.Error)) {
			MyIAPManager.instance.ShowIAPMessageWindow (string.Empty);
		} else if(result.Cancelled){
			return;
		}else if (!string.IsNullOrEmpty (result.RawResult)) {
			FB.ShareLink(new Uri("http://www.game-studio.example/alienbugsdefender/"), "Alien Bugs Defender", string.Empty, new Uri("http://www.game-studio.example/abd_promo.jpg"), this.HandleShareResult);
		}
	}

	void HandleShareResult(IResult result){
		if (result == null) {
			return;
		}
		if (!string.IsNullOrEmpty (result.Error)) {
			MyIAPManager.instance.ShowIAPMessageWindow (string.Empty);
		} else if(result.Cancelled){
			return;
		}else if (!string.IsNullOrEmpty (result.RawResult)) {
			// The reward is paid only here, after a successful share. The SocialCompleted key then
			// hides the share button and blocks later proposals. After that the SDK session is
			// logged out and its plugin object is removed.
			player.SetMoney (player.money + player.GetVideoRewardValue () * 2);
			PlayerPrefs.SetString ("SocialCompleted", "completed");
			gui_OnLineShop.transform.FindDeepChild ("btn_facebook").gameObject.SetActive (false);
			FB.LogOut ();
			GameObject FBSdkPlugin = GameObject.Find ("UnityFacebookSDKPlugin");
			if (FBSdkPlugin != null) {
				Destroy (FBSdkPlugin);
			}
		}
	}

	/// <summary>
	/// Caches the tree widgets that Update, the toggle handlers and OnUpgradePressed use. Update
	/// dereferences moneyTextBox every frame, so this must run in Start.
	/// </summary>
	void SetUpUpgradeTree(){
		uTreeScrollArea = gui_UpgradeTree.transform.FindDeepChild ("uTree_Scroll View").GetComponent<GUI_ScrollRectSnapping>();
		moneyTextBox = gui_UpgradeTree.transform.FindDeepChild ("txt_PlayerMoney").GetComponent<Text>();
		upgradeDescrTextBox = gui_UpgradeTree.transform.FindDeepChild ("txt_UpgradeDescription").GetComponent<Text>();
		upgradeDescrScroll = gui_UpgradeTree.transform.FindDeepChild ("Description_ScrollView").GetComponent<ScrollRect>();
		upgradePriceTextBox = gui_UpgradeTree.transform.FindDeepChild ("txt_UpgradePrice").GetComponent<Text>();
		curLevelTextBox = gui_UpgradeTree.transform.FindDeepChild ("txt_CurLevel").GetComponent<Text>();
		uTreeToggleGroup = gui_UpgradeTree.transform.FindDeepChild("Content").GetComponent<ToggleGroup>();
		uTreeToggleGroup.SetAllTogglesOff();
		PrimeWeaponToggle = gui_UpgradeTree.transform.FindDeepChild ("tgl_PrimeWeapons").GetComponent<Toggle> ();

		UpdateTreeNodes();
		upgradePriceTextBox.text = string.Empty;
		moneyTextBox.text = "$" + player.money.ToString();
		curLevelTextBox.text = player.stage.ToString ();
		// The endless-mode label is switched in both the button panel and the tree panel so the
		// two stay consistent.
		if (player.endlessMode) {
			gui_buttons.transform.FindDeepChild ("txt_endlessMode").gameObject.SetActive (true);
			gui_UpgradeTree.transform.FindDeepChild ("txt_endlessMode").gameObject.SetActive (true);
		} else {
			gui_buttons.transform.FindDeepChild ("txt_endlessMode").gameObject.SetActive (false);
			gui_UpgradeTree.transform.FindDeepChild ("txt_endlessMode").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sets the path shader cut-out and which points are visible. sharedMaterial is used, so the
	/// value applies to every renderer sharing that material.
	/// </summary>
	void SetUpMap(){
		if (player.endlessMode) {		//endless and others
			map_Path.GetComponent<Renderer> ().sharedMaterial.SetFloat ("_CutOut", 1f);
			// The loop starts at 1 and stops before the last two points. Index 0, the last campaign
			// point (kept in its own colour, as on the finished campaign map) and the final point are
			// switched on separately below.
			for (int i = 1; i < map_Points.Length - 2; i++) {
				map_Points [i].SetActive (true);
				map_Points [i].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
			}
			map_Points [0].SetActive (true);
			map_Points [map_Points.Length - 2].SetActive (true);
			map_Points [map_Points.Length - 1].SetActive (true);
		} else {		//campaign
			foreach (GameObject o in map_Points) {
				o.SetActive (false);
			}
			map_Points[0].SetActive (true);
			map_Points[map_Points.Length - 1].SetActive (true);
			// The final point stays visible but accepts clicks, and shows its small icon, only
			// past stage 190.
			if (player.stage > 190) {
				map_Points [map_Points.Length - 1].GetComponent<Collider2D> ().enabled = true;
				map_Points [map_Points.Length - 1].transform.Find ("map_path_icon_small").gameObject.SetActive (true);
			} else {
				map_Points [map_Points.Length - 1].GetComponent<Collider2D> ().enabled = false;
				map_Points [map_Points.Length - 1].transform.Find ("map_path_icon_small").gameObject.SetActive (false);
			}


			// Stage 35 gives index 3: the path is cut at mapPathPercentage[3], points 1 and 2 are
			// active but fully transparent, and point 3 keeps its normal colour.
			map_Path.GetComponent<Renderer> ().sharedMaterial.SetFloat ("_CutOut", mapPathPercentage [(player.stage - 1) / 10]);
			for (int i = 1; i < (player.stage - 1) / 10; i++) {
				map_Points [i].SetActive (true);
				map_Points [i].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
			}
			map_Points [((player.stage - 1) / 10)].gameObject.SetActive (true);
		}

		// Hides the intro elements and sets the trajectory cut-out below zero, so nothing of it is
		// drawn until ShowComics raises it.
		startTextMesh.gameObject.SetActive (false);
		tapToSkip.gameObject.SetActive (false);
		shipTraectory.GetComponent<Renderer> ().sharedMaterial.SetFloat ("_CutOut", -0.1f);
		shipPoint.gameObject.SetActive (false);
	}

	/// <summary>
	/// Intro sequence played on the first Start press. It zooms in, fades in the text, waits up to
	/// 8 seconds or a key, fades in the ship point, then smooth-damps the camera back while drawing
	/// the trajectory. Input.anyKeyDown skips the text fade and the wait only.
	/// </summary>
	IEnumerator ShowComics(){
		showingComics = true;
		Camera cam = Camera.main;
		startTextMesh.gameObject.SetActive (true);
		tapToSkip.gameObject.SetActive (true);
		// The current camera size and position, set by Start, are kept as the targets for zooming
		// back out.
		float targetCamSize = cam.orthographicSize;
		float camSizeChangeSpeed = 0;
		Vector3 targetCamPos = cam.transform.position;
		Vector3 camMoveSpeed = Vector3.zero;
		cam.orthographicSize = 5f;
		cam.transform.position = new Vector3 (0, 5f, -10f);
		float smooth = 1f;

		Color c = startTextMesh.color;
		c.a = 0;
		while (c.a < 1f) {
			// Adds 0.01 alpha per step, so a full fade takes 100 steps. Each step waits at least
			// 0.01 s and at least one frame, so the time depends on frame rate.
			c.a += 0.01f / smooth;
			startTextMesh.color = c;
			tapToSkip.color = c;
			if (Input.anyKeyDown) {
				c.a = 1;
				startTextMesh.color = c;
				tapToSkip.color = c;
				break;
			}
			yield return new WaitForSeconds (0.01f);
		}

		float t = Time.time;
		while (Time.time - t < 8f) {
			if (Input.anyKeyDown) {		//tap for skip
				break;
			}
			yield return null;
		}

		tapToSkip.gameObject.SetActive (false);
		c = shipPoint.color;
		c.a = 0;
		shipPoint.gameObject.SetActive (true);
		while (c.a < 1f) {
			// A step of 0.04 makes the ship point fade in over 25 steps.
			c.a += 1f/smooth * 0.04f;
			shipPoint.color = c;
			yield return new WaitForSeconds (0.01f);
		}

		c = startTextMesh.color;
		float traectoryPerc = 0f;
		// Runs until all three finish: the camera is within 0.1 of its target position and size,
		// and the trajectory cut-out reaches 1. At 0.45 per second the trajectory alone needs
		// about 2.2 seconds.
		while(cam.transform.position.y > targetCamPos.y+0.1f || cam.orthographicSize<targetCamSize-0.1f || traectoryPerc<1f){
			c.a -= 0.03f;
			startTextMesh.color = c;
			tapToSkip.color = c;
			cam.orthographicSize = Mathf.SmoothDamp (cam.orthographicSize, targetCamSize, ref camSizeChangeSpeed, smooth, Mathf.Infinity, Time.deltaTime);
			cam.transform.position = Vector3.SmoothDamp (cam.transform.position, targetCamPos, ref camMoveSpeed, smooth, Mathf.Infinity, Time.deltaTime);
			traectoryPerc += 1f / smooth * Time.deltaTime * 0.45f;
			shipTraectory.GetComponent<Renderer> ().material.SetFloat ("_CutOut", traectoryPerc);
			yield return null;
		}

		// Cleared before OnMapPointClick, which returns early while the flag is set.
		showingComics = false;
		// Only on the very first launch at company stage 1 does the first level's description
		// open; other cases show the main buttons. The FirstLaunch key keeps this from happening
		// twice.
		if (player.companyStage==1 && !PlayerPrefs.HasKey("FirstLaunch")) {
			OnMapPointClick (map_Points [0]);
			PlayerPrefs.SetString ("FirstLaunch", "true");
		} else {
			gui_buttons.Show ();
		}
		// The ship point takes the trajectory material's colour here, so both fade out together at
		// 0.05 alpha per step.
		c = shipTraectory.GetComponent<Renderer> ().material.color;
		while (c.a>0) {
			c.a -= 0.05f / smooth;
			shipTraectory.GetComponent<Renderer> ().material.color = c;
			shipPoint.color = c;
			yield return new WaitForSeconds (0.01f);
		}
	}

	/// <summary>
	/// Animates the map after a new location. It starts the path at the previous segment's cut-out
	/// and hides the new point, grows the path over roughly one second, and fades the point back to
	/// its own alpha. At companyStage 200 or above it ends without changing anything.
	/// </summary>
	IEnumerator ShowMap(){
		if (player.companyStage >= 200) {
			yield break;
		}
		showingMap = true;
		// For stage 21 the new point is index 2 and the path starts from mapPathPercentage[1].
		map_Path.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut",mapPathPercentage[(player.stage-1)/10-1]);
		SpriteRenderer sp1 = map_Points [(player.stage-1)/10].transform.Find ("Map_point").GetComponent<SpriteRenderer>();
		Color c1 = sp1.color;
		float initA1 = c1.a;
		// From stage 190 on, the point's main sprite stays visible and only the small icon fades
		// in.
		if (player.stage < 190) {
			c1.a = 0f;
			sp1.color = c1;
		}
		SpriteRenderer sp2 = map_Points [(player.stage-1)/10].transform.Find ("map_path_icon_small").GetComponent<SpriteRenderer>();
		Color c2 = sp2.color;
		float initA2 = c2.a;
		c2.a = 0f;
		sp2.color = c2;
		yield return new WaitForSeconds (1);
		bool play = true;
		float t = mapPathPercentage[(player.stage-1)/10-1];
		// Speed is the segment length per second, so t crosses any segment in about one second
		// whatever its length.
		float v = Mathf.Abs (mapPathPercentage [(player.stage - 1) / 10 - 1] - mapPathPercentage [(player.stage - 1) / 10]);
		// Loops once per frame while any of the three animations is still in progress. Each one
		// clamps or stops at its target.
		while(play){
			play = false;
			if (t < mapPathPercentage [(player.stage - 1) / 10]) {
				t += Time.deltaTime * v;
				map_Path.GetComponent<Renderer>().sharedMaterial.SetFloat("_CutOut",Mathf.Min(mapPathPercentage[(player.stage-1)/10], t));
				play = true;
			}
			if (c1.a < initA1) {
				c1.a += Time.deltaTime;
				sp1.color = c1;
				play = true;
			}
			if (c2.a < initA2) {
				c2.a += Time.deltaTime;
				sp2.color = c2;
				play = true;
			}
			yield return null;
		}
		if (player.companyStage == 21 || player.companyStage == 31 || player.companyStage == 41) {	//present goplay facebook 
			showProposal = true;
		}
		// Cleared before OnMapPointClick so the new level's description can open.
		showingMap = false;
		OnMapPointClick (map_Points[(player.stage-1)/10]);
	}

	/// <summary>
	/// With the purchasing service initialized, each button shows its product's localized price.
	/// Otherwise each shows the localized "offline" text.
	/// </summary>
	public void OnOnLineShopPressed(){
		if (MyIAPManager.instance.initialized) {
			gui_OnLineShop.transform.FindDeepChild ("btn_5000").Find ("txt_Price").GetComponent<Text> ().text = MyIAPManager.instance.controller.products.WithID("5000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild ("btn_10000").Find ("txt_Price").GetComponent<Text> ().text = MyIAPManager.instance.controller.products.WithID("10000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild ("btn_15000").Find ("txt_Price").GetComponent<Text> ().text = MyIAPManager.instance.controller.products.WithID("15000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild ("btn_20000").Find ("txt_Price").GetComponent<Text> ().text = MyIAPManager.instance.controller.products.WithID("20000_credits_pack").metadata.localizedPriceString;
			gui_OnLineShop.transform.FindDeepChild ("btn_noads").Find ("txt_Price").GetComponent<Text> ().text =  MyIAPManager.instance.controller.products.WithID("no_ads").metadata.localizedPriceString;
		} else {
			gui_OnLineShop.transform.FindDeepChild ("btn_5000").Find ("txt_Price").GetComponent<Text> ().text = "<color=#FFDE37FF>" + language.GetUIData("offline","offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild ("btn_10000").Find ("txt_Price").GetComponent<Text> ().text = "<color=#FFDE37FF>" + language.GetUIData("offline","offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild ("btn_15000").Find ("txt_Price").GetComponent<Text> ().text = "<color=#FFDE37FF>" + language.GetUIData("offline","offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild ("btn_20000").Find ("txt_Price").GetComponent<Text> ().text = "<color=#FFDE37FF>" + language.GetUIData("offline","offline") + "</color>";
			gui_OnLineShop.transform.FindDeepChild ("btn_noads").Find ("txt_Price").GetComponent<Text> ().text ="<color=#FFDE37FF>" + language.GetUIData("offline","offline") + "</color>";
		}
	}

	public void OnLanguageChanged( gui_ComboBox combobox )
	{
		// Calls SetLanguage only when the chosen item differs from the current language, so
		// reselecting the same item does nothing.
		if( combobox.selectedItem != language.currentLanguage )
		{
			language.SetLanguage( combobox.selectedItem );
		}
	}
	public void OnQualityChanged( gui_ComboBox cBox )
	{
		// The combo index is used directly as the texture limit, which relies on the high, medium,
		// low item order set in Start.
		player.SetQuality (cBox.selectedIndex);
		QualitySettings.masterTextureLimit = player.quality;
	}
	public void OnMusicChanged( Toggle toggle )
	{
		this.GetComponent<AudioSource>().mute = toggle.isOn;
		player.MuteMusic (toggle.isOn);
	}
	public void OnSoundChanged( Toggle toggle )
	{
		player.MuteSound (toggle.isOn);
		AudioListener.volume = toggle.isOn ? 0 : 1;
	}
	/// <summary>
	/// The first press plays the intro and marks the game started for the rest of the process.
	/// Later presses go straight to the main buttons. The start plane is destroyed in both cases.
	/// </summary>
	public void OnStartGamePressed()
	{
		gui_mainMenu.Hide ();
		if (!gameStarted) {
			StartCoroutine (ShowComics ());
			gameStarted = true;
		} else {
			gui_buttons.Show ();
		}
		Destroy (gui_StartPlane);
	}
	public void OnRateGamePressed()
	{
		Application.OpenURL ("market://details?id=YOUR_APP_PACKAGE_ID");
	}
	public void OnExitPressed()
	{
		Application.Quit ();
	}
	/// <summary>
	/// Clicks are ignored while either coroutine is running.
	/// </summary>
	public void OnMapPointClick(GameObject mapPoint){
		if (showingMap || showingComics) {
			return;
		}
		// Takes the number after the first 11 characters of the object's name, which must be a
		// plain integer there or int.Parse throws. A 7 there gives the keys "level7" and
		// "level7Description".
		int point_num = int.Parse (mapPoint.name.Substring( 11));
		gui_LevelDescription.transform.FindDeepChild ("lbl_Caption").GetComponent<Text> ().text = language.GetUIData ("level"+point_num.ToString(), "name of the level");
		gui_LevelDescription.transform.FindDeepChild ("txt_LevelDescription").GetComponent<Text> ().text = language.GetUIData ("level"+point_num.ToString()+"Description", "Level description");
		gui_LevelDescription.GetComponent<GUI_Animator> ().SetFromPoint (mapPoint.transform.Find ("map_path_icon_small").transform.position);
		gui_LevelDescription.GetComponent<GUI_Animator> ().Show ();
	}

	/// <summary>
	/// Links each active tree node and its property both ways; ToggleUpgradeTreeNode later reads
	/// the uiElement link to name lock requirements. Locked nodes are dimmed to 0.65 with the lock
	/// icon shown.
	/// </summary>
	private void UpdateTreeNodes()
	{
	    PlayerProperty curProp;
	    foreach (PlayerPropertyUI treeNode in GetComponentsInChildren<PlayerPropertyUI>())
	    {
	        curProp = player.GetPropByName(treeNode.propertyID);
	        treeNode.property = curProp;
	        if (curProp != null)
	        {
	            curProp.uiElement = treeNode;
	            if (player.isPropLocked(curProp))
	            {
	                treeNode.GetComponent<CanvasGroup>().alpha = 0.65f;
	                treeNode.levelTextBox.gameObject.SetActive(false);
	                treeNode.lockerImage.gameObject.SetActive(true);
	            }
	            else
	            {
	                treeNode.GetComponent<CanvasGroup>().alpha = 1f;
	                treeNode.levelTextBox.gameObject.SetActive(true);
	                treeNode.lockerImage.gameObject.SetActive(false);
	                // A maxLevel of 0 means no cap, so the number is always shown. Level 0 is
	                // yellow and any other level is green. At the cap the number is replaced by
	                // the max label.
	                if ((curProp.level != curProp.maxLevel) || (curProp.maxLevel == 0))
	                {
	                    if (curProp.level != 0)
	                        treeNode.levelTextBox.color = Color.green;
	                    else
	                        treeNode.levelTextBox.color = Color.yellow;

	                    treeNode.levelTextBox.text = curProp.level.ToString();
	                }
	                else
	                {
	                    treeNode.levelTextBox.gameObject.SetActive(false);
	                    treeNode.levelMaxTextBox.gameObject.SetActive(true);
	                }
	            }
	        }
	    }
	}

	/// <summary>
	/// Scrolls the tree to the given section and clears the selection and the texts.
	/// </summary>
	public void ToggleWeaponType( int weaponType )
	{
		uTreeScrollArea.MoveToItem (weaponType );
		uTreeToggleGroup.SetAllTogglesOff();
		selectedTreeNode = null;
		upgradeDescrTextBox.text = language.GetUIData("description",string.Empty);
		upgradePriceTextBox.text = string.Empty;
	}

	public void ToggleUpgradeTreeNode( Toggle toggle )
	{
		// A toggle group also fires for the toggle being switched off, and those events are
		// ignored.
		if (!toggle.isOn) {
			return;
		}
		if (toggle.GetComponent<PlayerPropertyUI> () != null) {
			selectedTreeNode = toggle.GetComponent<PlayerPropertyUI> ();
			PlayerProperty prop = toggle.GetComponent<PlayerPropertyUI> ().property;
			if (prop != null) {				//SET TEXT
				upgradePriceTextBox.text = string.Empty;
				// The localized description falls back to the property's own description text.
				string info = language.GetUIData (prop.name + "Description", prop.description) + "\n";
				if (!player.isPropLocked (prop)) {	//PROP UNLOCKED
					info += "<color=#99D9FFFF>";
					float[] curVals = prop.GetValues (false);
					float[] nextVals = prop.GetValues (true);
					string curStr = language.GetUIData ("current", "current:");
					string nextStr = language.GetUIData ("next", "next:");
					upgradePriceTextBox.text = "$" + prop.CurPrice;
					// Only the first value of each array is printed, with its measure unit.
					for (int i = 0; i < 1; i++) {
						curStr += curVals [i] + prop.Math [i].measure + "; ";
						nextStr += nextVals [i] + prop.Math [i].measure + "; ";
					}
					// At the cap the "next" line becomes a max-level message and the price is
					// cleared. With maxLevel 0 this never happens.
					if (prop.level == prop.maxLevel && prop.maxLevel!=0) {	//max lvl
						nextStr = "<color=#00ff00>" + language.GetUIData ("maxlevelachieved", "max level achieved") + "</color>";
						upgradePriceTextBox.text = string.Empty;
					}
					info += curStr + "\n" + nextStr;
					info += "</color>";
				} else {		//PROP LOCKED
					string reqStr = string.Empty;
					// Each required property is named by the text of its own tree node, so every
					// property in the lock map needs a uiElement set by UpdateTreeNodes.
					foreach (KeyValuePair<string, string> kvp in player.getLockPropsMap(prop)) {
						reqStr += player.GetPropByName (kvp.Key).uiElement.nameTextBox.text + "=" + kvp.Value + "; ";
					}
					info += "<color=#ff0000ff>" + language.GetUIData ("need", "need:") + " " + reqStr + "</color>";
				}
				// SET INFO
				upgradeDescrScroll.verticalNormalizedPosition = 1f;
				upgradeDescrTextBox.text = info;
			}
		}
	}

	/// <summary>
	/// Returns without any change if nothing is selected, the property is locked, the price exceeds
	/// the money, or a capped property is at its cap. Only after all four checks does it charge the
	/// current price and raise the level by one.
	/// </summary>
	public void OnUpgradePressed(Button button)
	{
		if (selectedTreeNode == null) {
			return;
		}
		if (player.isPropLocked (selectedTreeNode.property)) {
			return;
		}
		if (selectedTreeNode.property.CurPrice > player.money) {
			return;
		}
		if (selectedTreeNode.property.maxLevel > 0 && selectedTreeNode.property.level >= selectedTreeNode.property.maxLevel) {
			return;
		}
		player.SetMoney( player.money - selectedTreeNode.property.CurPrice );
		player.SetPropLevel (selectedTreeNode.property, selectedTreeNode.property.level + 1);
		moneyTextBox.text = "$" + player.money.ToString();
		// Redraws the node states and calls the toggle handler again, since the toggle is still
		// on, to refresh the price and value texts for the new level.
		UpdateTreeNodes();
		ToggleUpgradeTreeNode (selectedTreeNode.GetComponent<Toggle> ());
		button.GetComponent<AudioSource> ().Play ();
	}

	public void OnToBattlePressed()
	{
		// Silences all audio before the scene switch. The loading screen is parented to the canvas
		// with worldPositionStays false, so it keeps its own UI layout while LoadScene runs.
		AudioListener.volume = 0f;
		GetComponent<AudioSource> ().mute = true;
		GameObject go = (GameObject)Instantiate (gui_LoadingScreenPrefab);
		go.transform.SetParent (canvas.transform, false);

		SceneManager.LoadScene ("GameOnLevel");
	}

	/// <summary>
	/// Resets the tree to its first section with the prime-weapons tab on and nothing selected,
	/// then goes back to the main buttons.
	/// </summary>
	public void OnBackPressed()
	{
		uTreeScrollArea.MoveToItemInstantly(0);
		uTreeToggleGroup.SetAllTogglesOff();
		PrimeWeaponToggle.isOn = true;
		selectedTreeNode = null;
		upgradeDescrTextBox.text = language.GetUIData("description",string.Empty);
		upgradePriceTextBox.text = string.Empty;

		gui_UpgradeTree.Hide ();
		gui_buttons.Show ();
	}

	/// <summary>
	/// Passes the shop button's product id on to the purchase manager unchanged.
	/// </summary>
	public void PurchaseMyIAP(string productID){
		MyIAPManager.instance.PurchaseProduct(productID);
	}
}
