using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A node of the upgrade tree, on its Toggle. MainMenu links it to the property named propertyID.
/// </summary>
public class PlayerPropertyUI : MonoBehaviour
{
  public string propertyID;
  public PlayerProperty property;
  public Text levelTextBox;
  public Text levelMaxTextBox;
  public Text nameTextBox;
  public Image lockerImage;
}
