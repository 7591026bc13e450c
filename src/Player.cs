/*
 * Keeps a single profile, built on first access from PlayerPrefs keys prefixed with the player
 * name: money, both stages, settings and upgrade levels. Each setter changes the field and writes
 * it to PlayerPrefs at once, while stage and endlessMode are worked out from the campaign stage.
 * Whether an upgrade is locked comes from its needs string, parsed into name and level pairs and
 * checked against those properties' current levels.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's profile, loaded from PlayerPrefs when first used. Every Set... and Mute... call saves
/// its value under playerName + "_" + the value's name.
/// </summary>
public class Player
{
  /// <summary>
  /// Money for a new profile and after a reset.
  /// </summary>
  private const int startMoney = 300;
  private static Player instance;
  public string playerName = "player";
  public int money;
  public int companyStage;
  public int endlessStage;
  public int quality;
  public bool muteMusic;
  public bool muteSound;
  // Tab 0 holds the prime weapon, tab 1 the freeze gun, tab 2 the base. A property with needs stays
  // locked until each named property reaches the level given.
  private readonly List<PlayerProperty> properties = new List<PlayerProperty>()
  {
    new PlayerProperty("Damage", "Damage of a bullet.", 0, 100, 50, "", new PlayerProperty.PropMath(10f, 2f, "")),
    new PlayerProperty("FireRate", "Shots a second.", 10, 150, 75, "Damage=2", new PlayerProperty.PropMath(1f, 0.1f, "/s")),
    new PlayerProperty("Push", "How far a bullet pushes a bug back.", 5, 120, 60, "Damage=1", new PlayerProperty.PropMath(0.2f, 0.1f, "m")),
    new PlayerProperty("Freeze", "How long a bug stays frozen.", 5, 200, 100, "", new PlayerProperty.PropMath(2f, 0.5f, "s")),
    new PlayerProperty("FreezeDamage", "Extra damage to frozen bugs.", 5, 250, 125, "Freeze=1", new PlayerProperty.PropMath(50f, 10f, "%")),
    new PlayerProperty("BaseArmor", "Life of the base.", 10, 120, 60, "", new PlayerProperty.PropMath(100f, 20f, "")),
    new PlayerProperty("MoneyBonus", "Extra money for each bug.", 5, 300, 150, "BaseArmor=3", new PlayerProperty.PropMath(0f, 5f, "%")),
  };

  private Player()
  {
    // A value never saved falls back to its default: 300 money, stage 1 in both modes, quality 0,
    // music and sound not muted.
    this.money = PlayerPrefs.GetInt(this.playerName + "_money", Player.startMoney);
    this.companyStage = PlayerPrefs.GetInt(this.playerName + "_companyStage", 1);
    this.endlessStage = PlayerPrefs.GetInt(this.playerName + "_endlessStage", 1);
    this.quality = PlayerPrefs.GetInt(this.playerName + "_quality", 0);
    this.muteMusic = PlayerPrefs.GetInt(this.playerName + "_muteMusic", 0) == 1;
    this.muteSound = PlayerPrefs.GetInt(this.playerName + "_muteSound", 0) == 1;
    foreach (PlayerProperty property in this.properties)
      property.level = PlayerPrefs.GetInt(this.playerName + "_" + property.name, 0);
  }

  public static Player curPlayerInstance
  {
    get
    {
      // Made on first use, so PlayerPrefs is read at that point.
      if (Player.instance == null)
        Player.instance = new Player();
      return Player.instance;
    }
  }

  /// <summary>
  /// The campaign ends after stage 200; endless mode follows.
  /// </summary>
  public bool endlessMode
  {
    // Stage 200 is still the campaign; endless mode starts at stage 201.
    get { return this.companyStage > 200; }
  }

  public int stage
  {
    // For example, companyStage 201 and endlessStage 4 give 4.
    get { return this.endlessMode ? this.endlessStage : this.companyStage; }
  }

  /// <summary>
  /// Money, stages and upgrade levels go back to the start; the settings stay.
  /// </summary>
  public static void ResetPlayerProgress()
  {
    // Uses the setters, so each reset value is saved too.
    Player player = Player.curPlayerInstance;
    player.SetMoney(Player.startMoney);
    player.SetCompanyStage(1);
    player.SetEndlessStage(1);
    foreach (PlayerProperty property in player.properties)
      player.SetPropLevel(property, 0);
  }

  public void SetMoney(int value)
  {
    this.money = value;
    PlayerPrefs.SetInt(this.playerName + "_money", value);
  }

  public void SetCompanyStage(int value)
  {
    this.companyStage = value;
    PlayerPrefs.SetInt(this.playerName + "_companyStage", value);
  }

  public void SetEndlessStage(int value)
  {
    this.endlessStage = value;
    PlayerPrefs.SetInt(this.playerName + "_endlessStage", value);
  }

  public void SetQuality(int value)
  {
    this.quality = value;
    PlayerPrefs.SetInt(this.playerName + "_quality", value);
  }

  public void MuteMusic(bool mute)
  {
    this.muteMusic = mute;
    PlayerPrefs.SetInt(this.playerName + "_muteMusic", mute ? 1 : 0);
  }

  public void MuteSound(bool mute)
  {
    this.muteSound = mute;
    PlayerPrefs.SetInt(this.playerName + "_muteSound", mute ? 1 : 0);
  }

  public int GetVideoRewardValue()
  {
    // Grows with the current stage: stage 5 gives 100 + 50 = 150.
    return 100 + 10 * this.stage;
  }

  public PlayerProperty GetPropByName(string name)
  {
    return this.properties.Find(property => property.name == name);
  }

  /// <summary>
  /// The properties that prop needs, each with the level it needs.
  /// </summary>
  public Dictionary<string, string> getLockPropsMap(PlayerProperty prop)
  {
    Dictionary<string, string> map = new Dictionary<string, string>();
    // needs holds comma-separated name=level pairs: "Damage=2" maps Damage to "2", and an empty
    // string gives an empty map.
    foreach (string need in prop.needs.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
      map[need.Split('=')[0]] = need.Split('=')[1];
    return map;
  }

  public bool isPropLocked(PlayerProperty prop)
  {
    foreach (KeyValuePair<string, string> need in this.getLockPropsMap(prop))
    {
      // Locked while any needed property is below its level; for example, FireRate stays locked
      // until Damage reaches 2.
      if (this.GetPropByName(need.Key).level < int.Parse(need.Value))
        return true;
    }
    return false;
  }

  public void SetPropLevel(PlayerProperty prop, int level)
  {
    prop.level = level;
    // Saved under a key such as player_Damage, which the constructor reads back.
    PlayerPrefs.SetInt(this.playerName + "_" + prop.name, level);
  }
}
