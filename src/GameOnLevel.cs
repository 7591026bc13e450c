using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The battle: the base at basePosition loses life to the bugs' attacks, the player earns money for
/// each kill, and the level ends won when every bug has died (a frozen one dies when it thaws) or lost
/// when the base has no life left.
/// </summary>
public class GameOnLevel : MonoBehaviour
{
  public Vector3[] ScreenPositions;
  public float basePosition = -7f;
  public float baseLife = 100f;
  public bool gamePaused;
  public AudioSource audioSourceBugHit;
  public AudioClip[] enemyHitSounds;
  public BaseHitGUI baseHitGUI;

  /// <summary>
  /// Works out the view's corners from the camera: bottom left, top left, top right, bottom right.
  /// Sound follows the player's muteSound setting, as in the other scenes.
  /// </summary>
  private void Awake()
  {
    AudioListener.volume = !Player.curPlayerInstance.muteSound ? 1f : 0.0f;
    Camera camera = Camera.main;
    float halfHeight = camera.orthographicSize;
    float halfWidth = halfHeight * Screen.width / Screen.height;
    Vector3 center = camera.transform.position;
    this.ScreenPositions = new Vector3[4]
    {
      new Vector3(center.x - halfWidth, center.y - halfHeight, 0.0f),
      new Vector3(center.x - halfWidth, center.y + halfHeight, 0.0f),
      new Vector3(center.x + halfWidth, center.y + halfHeight, 0.0f),
      new Vector3(center.x + halfWidth, center.y - halfHeight, 0.0f)
    };
  }

  public void HitBase(float damage)
  {
    if (this.gamePaused)
      return;
    this.baseLife -= damage;
    this.baseHitGUI.ShowHitGUI(damage);
    if (this.baseLife > 0f)
      return;
    // Lost: back to the map, the stage unchanged.
    this.gamePaused = true;
    SceneManager.LoadScene("MapUpgradeTree");
  }

  public void KilledEnemy(Enemy enemy)
  {
    if (this.gamePaused)
      return;
    Player player = Player.curPlayerInstance;
    player.SetMoney(player.money + enemy.moneyForKill);
    foreach (Enemy other in Object.FindObjectsOfType<Enemy>())
    {
      if ((Object) other != (Object) enemy && other.eState != Enemy.EnemyState.dying && other.eState != Enemy.EnemyState.nothing)
        return;
    }
    // Won: the next stage. A campaign stage past each ten opens a new map section; after stage 200
    // the campaign's final scene comes instead of the map.
    this.gamePaused = true;
    if (player.endlessMode)
    {
      player.SetEndlessStage(player.endlessStage + 1);
    }
    else
    {
      player.SetCompanyStage(player.companyStage + 1);
      if (player.endlessMode)
      {
        MainMenu.companyFin = true;
        SceneManager.LoadScene("CompanyFinal");
        return;
      }
      MainMenu.locationChanged = player.companyStage % 10 == 1;
    }
    SceneManager.LoadScene("MapUpgradeTree");
  }
}
