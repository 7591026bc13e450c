using UnityEngine;

/// <summary>
/// Opens and closes a window over duration seconds: Show switches it on and grows it from the point
/// that SetFromPoint gave, or in place; Hide shrinks it and switches it off.
/// </summary>
public class GUI_Animator : MonoBehaviour
{
  public float duration = 0.25f;
  private Vector3 homePosition;
  private Vector3 fromPoint;
  private bool hasFromPoint;
  private float openness;
  private float direction;

  private void Awake()
  {
    this.homePosition = this.transform.position;
  }

  public void SetFromPoint(Vector3 point)
  {
    this.fromPoint = point;
    this.hasFromPoint = true;
  }

  public void Show()
  {
    this.gameObject.SetActive(true);
    this.direction = 1f;
  }

  public void Hide()
  {
    this.direction = -1f;
  }

  private void Update()
  {
    if (this.direction == 0f)
      return;
    this.openness = Mathf.Clamp(this.openness + this.direction * Time.deltaTime / this.duration, 0.0f, 1f);
    this.transform.localScale = new Vector3(this.openness, this.openness, 1f);
    Vector3 start = this.hasFromPoint ? this.fromPoint : this.homePosition;
    this.transform.position = start + (this.homePosition - start) * this.openness;
    if (this.openness == 1f)
      this.direction = 0.0f;
    if (this.openness != 0f)
      return;
    this.direction = 0.0f;
    this.hasFromPoint = false;
    this.gameObject.SetActive(false);
  }
}
