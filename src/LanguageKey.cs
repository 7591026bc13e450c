using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the current language's text for key on the Text of its object.
/// </summary>
public class LanguageKey : MonoBehaviour
{
  public string key;

  private void OnEnable()
  {
    this.SetText();
  }

  public void SetText()
  {
    Text text = this.GetComponent<Text>();
    text.text = LanguageSet.instance.GetUIData(this.key, text.text);
  }
}
