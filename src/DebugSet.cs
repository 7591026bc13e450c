/*
 * A debug panel: OnEnable fills three fields from the current player, and SetDebugData writes back
 * each field that parses as an int, then reloads the upgrade map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugSet : MonoBehaviour
{
  public InputField compLevel;
  public InputField endlessLevel;
  public InputField playerMoney;
  public void SetDebugData()
  {
    int companyStage;
    // A field that fails to parse, including an empty one, leaves that player value unchanged.
    if (int.TryParse(this.compLevel.text, out companyStage))
    {
      Debug.Log("setting company stage to " + companyStage);
      Player.curPlayerInstance.SetCompanyStage(companyStage);
    }
    int endlessStage;
    if (int.TryParse(this.endlessLevel.text, out endlessStage))
      Player.curPlayerInstance.SetEndlessStage(endlessStage);
    int money;
    if (int.TryParse(this.playerMoney.text, out money))
      Player.curPlayerInstance.SetMoney(money);
    SceneManager.LoadScene("MapUpgradeTree");
  }
  public void ResetUpgrades()
  {
    // A reset reloads the map too, so its screens show the cleared progress.
    Player.ResetPlayerProgress();
    SceneManager.LoadScene("MapUpgradeTree");
  }
  private void OnEnable()
  {
    this.compLevel.text = Player.curPlayerInstance.companyStage.ToString();
    this.endlessLevel.text = Player.curPlayerInstance.endlessStage.ToString();
    this.playerMoney.text = Player.curPlayerInstance.money.ToString();
  }
}
