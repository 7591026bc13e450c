/*
 * Plays battles through the game's own menu and level code and checks what follows: bugs walking
 * to and hitting the base, pushes, kills and freezes, pooling of bugs and effects, winning or
 * losing a level, and the camera fit. Each test starts from Game.Start, which resets the engine
 * and sets every writable static field of the game's assembly back to its default. ToBattle then
 * saves the campaign stage before the menu loads and presses the battle button. While the loading
 * screen is up, AudioListener.volume is 0; it is back at 1 once GameOnLevel is the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
  private static GameOnLevel ToBattle(int companyStage = 1)
  {
    MainMenu menu = Game.Start(() => PlayerPrefs.SetInt("player_companyStage", companyStage));
    menu.OnToBattlePressed();
    Assert.NotNull(GameObject.Find("LoadingScreen(Clone)"));
    Assert.Equal(0f, AudioListener.volume);
    Scenes.Run(0.1f);
    Assert.Equal("GameOnLevel", SceneManager.GetActiveScene().name);
    Assert.Equal(1f, AudioListener.volume);
    return GameObject.Find("GameOnLevel").GetComponent<GameOnLevel>();
  }

  private static Enemy Bug(int i) { return GameObject.Find("bug" + i).GetComponent<Enemy>(); }

  [Fact]
  public void BugWalksToTheBaseStopsAtItsAttackPointAndHitsTheBase()
  {
    GameOnLevel game = ToBattle();
    // Only bug1 stays active, so the base takes its hits alone.
    Bug(2).gameObject.SetActive(false);
    Bug(3).gameObject.SetActive(false);
    Enemy bug = Bug(1);
    Scenes.Run(12f);
    Assert.Equal(Enemy.EnemyState.attacking, bug.eState);
    Assert.Equal(game.basePosition, bug.attackPoint.position.x, 3);
    // The base starts at 100 life (LevelLost needs 99 plus 1 to end the level), so 97 means one
    // hit of 3 landed within the 12 s. The HitBase message below lands a second hit, giving 94.
    Assert.Equal(97f, game.baseLife);

    CanvasGroup overlay = GameObject.Find("img_BaseHit").GetComponent<CanvasGroup>();
    Assert.Equal(0f, overlay.alpha);
    bug.gameObject.SendMessage("HitBase");
    Assert.Equal(94f, game.baseLife);
    Scenes.Run(0f);
    // The hit overlay flashes to about half alpha on the next frame and has faded out 0.2 s later.
    Assert.InRange(overlay.alpha, 0.5f, 0.6f);
    Scenes.Run(0.2f);
    Assert.Equal(0f, overlay.alpha);
  }

  [Fact]
  public void HitsPushTheBugBackAndKillItForMoney()
  {
    ToBattle();
    Enemy bug = Bug(1);
    bug.explosionPrefab = null;
    Scenes.Run(1f);
    float x = bug.transform.position.x;
    bug.Hit(4f, 0.5f);
    Scenes.Run(0.1f);
    // Bug life starts at 10, so Hit(4, 0.5) leaves 6. The expected x is 0.5 beyond the old one,
    // less 0.15 walked during the next 0.1 s.
    Assert.Equal(6f, bug.curLife);
    Assert.Equal(x + 0.5f - 0.15f, bug.transform.position.x, 1);

    bug.Hit(6f);
    Assert.Equal(Enemy.EnemyState.dying, bug.eState);
    // The kill adds 25 to the starting 300. The collider goes off at once, but the object stays
    // active through its dying time and is gone between 0.5 s and 1.5 s after the kill.
    Assert.Equal(325, Game.Player.money);
    Assert.False(bug.GetComponent<Collider>().enabled);
    Scenes.Run(0.5f);
    Assert.True(bug.gameObject.activeSelf);
    Scenes.Run(1f);
    Assert.False(bug.gameObject.activeSelf);
  }

  [Fact]
  public void FrozenBugTakesMultipliedDamageThawsOrShattersWithNoLifeLeft()
  {
    ToBattle();
    Enemy bug = Bug(1);
    // The expected 2 reads as life 10, less 2 from the freeze, less the hit of 3 doubled while
    // frozen. After the freeze's 1 s the bug walks again at normal animation speed.
    bug.Freeze(2f, 2f, 1f);
    bug.Hit(3f);
    Assert.Equal(2f, bug.curLife);
    Assert.Equal(Color.blue, bug.GetComponent<SpriteRenderer>().color);
    Assert.Equal(0f, bug.GetComponent<Animator>().speed);
    Scenes.Run(1.1f);
    Assert.Equal(Enemy.EnemyState.walking, bug.eState);
    Assert.Equal(1f, bug.GetComponent<Animator>().speed);

    // A freeze dealing 5 takes the last 2 of life, so the bug shatters instead of thawing. It
    // leaves between 0.5 s and 1.1 s and pays the same 25 as a kill.
    bug.Freeze(5f, 2f, 1f);
    Scenes.Run(0.5f);
    Assert.True(bug.gameObject.activeSelf);
    Scenes.Run(0.6f);
    Assert.False(bug.gameObject.activeSelf);
    Assert.Equal(325, Game.Player.money);

    // One shattered back into the pool comes out again with plain damage and its sound unpaused.
    GameObject prefab = Bug(2).gameObject;
    Enemy pooled = ObjectPool.InstantiateObjectInPool(prefab, Vector3.zero, Quaternion.identity).GetComponent<Enemy>();
    pooled.GetComponent<AudioSource>().Play();
    // Frozen for no time with all 10 life taken, the bug is back in the pool within 0.1 s, and the
    // pool hands out the same object again. A hit of 3 then takes exactly 3, so the damage
    // multiplier was cleared.
    pooled.Freeze(10f, 2f, 0f);
    Scenes.Run(0.1f);
    Assert.Same(pooled.gameObject, ObjectPool.InstantiateObjectInPool(prefab, Vector3.zero, Quaternion.identity));
    pooled.Hit(3f);
    Assert.Equal(7f, pooled.curLife);
    Assert.True(pooled.GetComponent<AudioSource>().isPlaying);
  }

  [Theory]
  [InlineData(10, "MapUpgradeTree", 11, true, false)]
  [InlineData(11, "MapUpgradeTree", 12, false, false)]
  [InlineData(200, "CompanyFinal", 201, false, true)]
  public void LevelWonWhenEveryBugDiedGoesToTheNextStage(int stage, string scene, int nextStage, bool locationChanged, bool campaignFinished)
  {
    // Stage 10 to 11 starts a new map section, and 200 to 201 ends the campaign and goes to
    // CompanyFinal. Three kills at 25 each take money from 300 to 375.
    ToBattle(stage);
    for (int i = 1; i <= 3; i++)
      Bug(i).Hit(100f);
    Scenes.Run(0.1f);
    Assert.Equal(scene, SceneManager.GetActiveScene().name);
    Assert.Equal(nextStage, Game.Player.companyStage);
    Assert.Equal(locationChanged, MainMenu.locationChanged);
    Assert.Equal(campaignFinished, MainMenu.companyFin);
    Assert.Equal(375, Game.Player.money);
  }

  [Fact]
  public void EndlessLevelWonRaisesTheEndlessStage()
  {
    // Past stage 200, a win raises endlessStage from 1 to 2 and leaves companyStage at 201.
    ToBattle(201);
    for (int i = 1; i <= 3; i++)
      Bug(i).Hit(100f);
    Scenes.Run(0.1f);
    Assert.Equal(2, Game.Player.endlessStage);
    Assert.Equal(201, Game.Player.companyStage);
  }

  [Fact]
  public void LevelLostWhenTheBaseHasNoLifeLeft()
  {
    GameOnLevel game = ToBattle(5);
    // Taking 99 of the base's 100 life keeps the level running. The last point loses it, which
    // returns to MapUpgradeTree without raising the stage.
    game.HitBase(99f);
    Scenes.Run(0.1f);
    Assert.Equal("GameOnLevel", SceneManager.GetActiveScene().name);
    game.HitBase(1f);
    Scenes.Run(0.1f);
    Assert.Equal("MapUpgradeTree", SceneManager.GetActiveScene().name);
    Assert.Equal(5, Game.Player.companyStage);
  }

  [Theory]
  [InlineData(1280, 720, 5.606f, 0.716f)]
  [InlineData(1200, 800, 6.167f, 0f)]
  public void CameraFitsTheVisibleWidthToTheScreen(int width, int height, float size, float x)
  {
    // The cases differ only in resolution, one 16:9 and one 3:2; the level scene is loaded
    // directly, without the menu.
    Game.Start(() => Screen.SetResolution(width, height, true));
    Engine.LoadScene("GameOnLevel");
    Assert.Equal(size, Camera.main.orthographicSize, 3);
    Assert.Equal(x, Camera.main.transform.position.x, 3);
  }

  [Fact]
  public void CampaignEndTextSkipsThenTheFinalWindowContinuesInEndlessMode()
  {
    Game.Start();
    Engine.LoadScene("CompanyFinal");
    Scenes.Run(1f);
    CompanyFinal final = GameObject.Find("FinalText").GetComponent<CompanyFinal>();
    // The first tap moves the ending text's animation on only slightly. The first Escape jumps it
    // further but leaves the final window shut, and a second Escape opens it.
    Input.PressMouseButton(0);
    Scenes.Run(0f);
    Assert.Equal(0.05f, final.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 2);
    Input.PressKey(KeyCode.Escape);
    Scenes.Run(0f);
    Assert.Equal(0.47f, final.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 2);
    Assert.False(final.gui_FinWindow.gameObject.activeSelf);
    Input.PressKey(KeyCode.Escape);
    Scenes.Run(0f);
    Assert.True(final.gui_FinWindow.gameObject.activeSelf);

    // Continuing from the final window opens the map in endless mode at endless stage 1.
    final.OnContinuePressed();
    Scenes.Run(0f);
    Assert.Equal("MapUpgradeTree", SceneManager.GetActiveScene().name);
    Assert.Equal(1, Game.Player.endlessStage);
  }

  [Fact]
  public void EffectGoesBackToThePoolOrIsDestroyedAtItsAnimationsEnd()
  {
    ToBattle();
    GameObject prefab = Bug(1).explosionPrefab.gameObject;
    GameObject effect = ObjectPool.InstantiateObjectInPool(prefab, new Vector3(1f, 2f), Quaternion.identity);
    // Every stub animation clip lasts one second, so after 1.1 s the effect has ended and returned
    // to the pool inactive. The pool then hands out that same object, active again.
    Scenes.Run(1.1f);
    Assert.False(effect.activeSelf);
    Assert.Same(effect, ObjectPool.InstantiateObjectInPool(prefab, Vector3.zero, Quaternion.identity));
    Assert.True(effect.activeSelf);

    DestroyObjectCommand command = effect.GetComponent<DestroyObjectCommand>();
    // With notUseObjectPool set, DestroyCommand destroys the effect instead of pooling it, and the
    // parent it sits under goes with it. Unity's == against null is true for destroyed objects.
    command.notUseObjectPool = true;
    GameObject parent = new GameObject("parent");
    effect.transform.SetParent(parent.transform);
    effect.SendMessage("DestroyCommand");
    Scenes.Run(0f);
    Assert.True(parent == null && effect == null);

    // An effect with no parent is destroyed on its own.
    GameObject alone = (GameObject)Object.Instantiate(prefab);
    alone.GetComponent<DestroyObjectCommand>().notUseObjectPool = true;
    alone.SendMessage("DestroyCommand");
    Scenes.Run(0f);
    Assert.True(alone == null);
  }
}
