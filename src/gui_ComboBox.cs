using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A drop-down list of items, each a text and a language key; the selected one is shown on its Text.
/// </summary>
public class gui_ComboBox : MonoBehaviour
{
  public int selectedIndex = -1;
  private readonly List<string> itemTexts = new List<string>();
  private readonly List<string> itemKeys = new List<string>();

  public string selectedItem
  {
    get { return this.selectedIndex < 0 ? null : this.itemTexts[this.selectedIndex]; }
  }

  public void AddItem(string text, string key)
  {
    this.itemTexts.Add(text);
    this.itemKeys.Add(key);
  }

  public void SetSelectedItem(string text)
  {
    this.SetSelectedItem(this.itemTexts.IndexOf(text));
  }

  public void SetSelectedItem(int index)
  {
    this.selectedIndex = index;
    this.GetComponent<Text>().text = this.selectedItem;
  }
}
