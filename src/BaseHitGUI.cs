/*
 * Flashes a hit overlay: ShowHitGUI restores the CanvasGroup's starting alpha, and Update fades it
 * to zero at fadeSpeed per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseHitGUI : MonoBehaviour
{
  public float fadeSpeed = 5f;
  private float initAlfa = 1f;
  private float alfa;
  private CanvasGroup canvasGroup;
  private void Start()
  {
    this.canvasGroup = this.GetComponent<CanvasGroup>();
    this.initAlfa = this.canvasGroup.alpha;
    this.canvasGroup.alpha = this.alfa;
  }
  private void Update()
  {
    if (this.alfa <= 0.0f)
      return;
    this.alfa = Mathf.Max(0.0f, this.alfa - this.fadeSpeed * Time.deltaTime);
    this.canvasGroup.alpha = this.alfa;
  }
  public void ShowHitGUI(float damage)
  {
    // The damage amount does not change the flash.
    this.alfa = this.initAlfa;
  }
}
