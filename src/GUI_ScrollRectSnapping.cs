/*
 * Moves a ScrollRect's horizontal position toward the chosen tab at a fixed rate each frame, or
 * jumps there at once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls its ScrollRect sideways to one of itemsCount tabs, evenly spaced.
/// </summary>
public class GUI_ScrollRectSnapping : MonoBehaviour
{
  public int itemsCount = 3;
  public float speed = 4f;
  private float target;

  public void MoveToItem(int item)
  {
    // With 3 tabs, item 1 maps to 0.5 and item 2 to 1; one tab gives 0, which avoids dividing by
    // zero.
    this.target = this.itemsCount > 1 ? (float) item / (this.itemsCount - 1) : 0.0f;
  }

  public void MoveToItemInstantly(int item)
  {
    this.MoveToItem(item);
    this.GetComponent<ScrollRect>().horizontalNormalizedPosition = this.target;
  }

  private void Update()
  {
    ScrollRect scrollRect = this.GetComponent<ScrollRect>();
    float step = this.speed * Time.deltaTime;
    float position = scrollRect.horizontalNormalizedPosition;
    // Moves at most speed per second and stops exactly on the target.
    scrollRect.horizontalNormalizedPosition = position < this.target ? Mathf.Min(this.target, position + step) : Mathf.Max(this.target, position - step);
  }
}
