/*
 * Every frame, including in edit mode, it fits the orthographic camera to an 18.5-unit width and
 * keeps its left edge at x = -9.25.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraSizeSetUP : MonoBehaviour
{
  private void Awake()
  {
    this.SetUpCamSizePos();
  }
  private void Update()
  {
    this.SetUpCamSizePos();
  }
  private void SetUpCamSizePos()
  {
    float visibleWidth = 18.5f;
    float aspect = Mathf.Clamp(Screen.width * 1f / (Screen.height * 1f), 1.4f, 1.65f);
    this.GetComponent<Camera>().orthographicSize = visibleWidth / (2f * aspect);
    // Example: at 16:9 the aspect clamps to 1.65 and the size is about 5.61, which puts x at about
    // 0.72.
    this.transform.position = new Vector3(-visibleWidth / 2f + this.GetComponent<Camera>().orthographicSize * (Screen.width * 1f) / (Screen.height * 1f), this.transform.position.y, this.transform.position.z);
  }
}
