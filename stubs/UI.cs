// Stand-in for Unity's UI components (UnityEngine.UI) that the game's scripts call: they keep the
// values set on them, and the host's taps set a toggle before its wired call.
using System.Linq;

namespace UnityEngine.UI
{
  public class Text : Behaviour
  {
    public string text = "";
    public Color color = Color.white;
  }

  public class Image : Behaviour
  {
  }

  public class Button : Behaviour
  {
    public bool interactable = true;
  }

  public class Toggle : Behaviour
  {
    public bool isOn;
    public ToggleGroup group;
  }

  public class ToggleGroup : Behaviour
  {
    public void SetAllTogglesOff()
    {
      foreach (Toggle toggle in Object.FindObjectsOfType<Toggle>().Where(t => t.group == this))
        toggle.isOn = false;
    }
  }

  public class ScrollRect : Behaviour
  {
    public float horizontalNormalizedPosition;
    public float verticalNormalizedPosition = 1f;
  }

  public class InputField : Behaviour
  {
    public string text = "";
  }
}
