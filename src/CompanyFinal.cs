/*
 * Runs the campaign ending screen. It applies the player's sound setting, skips the final text
 * animation on input and, on Continue, sets the endless stage to 1 and loads the upgrade map.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CompanyFinal : MonoBehaviour
{
  public GameObject gui_LoadingScreen;
  public GUI_Animator gui_FinWindow;
  private int numOfClicks;
  private void Start()
  {
    AudioListener.volume = !Player.curPlayerInstance.muteSound ? 1f : 0.0f;
    this.gui_FinWindow.gameObject.SetActive(false);
  }
  private void Update()
  {
    // && binds tighter than ||, so Escape works at any moment, while a click counts only after 4
    // seconds.
    if (Time.timeSinceLevelLoad > 4f && Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
    {
      // The first input before 47% of the animation jumps to 47%. Any later input jumps to the
      // end, plays the sound and opens the window.
      if (this.numOfClicks == 0 && this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 0.47f)
      {
        this.GetComponent<Animator>().Play("FinalTextAnimation", 0, 0.47f);
        ++this.numOfClicks;
      }
      else
      {
        this.GetComponent<Animator>().Play("FinalTextAnimation", 0, 1f);
        this.GetComponent<AudioSource>().Play();
        this.gui_FinWindow.Show();
      }
    }
  }
  public void ShowFinWindow()
  {
    this.gui_FinWindow.Show();
  }
  public void OnContinuePressed()
  {
    // Audio is silenced before the loading screen and the scene load so nothing keeps playing
    // during the transition.
    AudioListener.volume = 0.0f;
    this.GetComponent<AudioSource>().mute = true;
    GameObject loadingScreen = (GameObject) UnityEngine.Object.Instantiate(this.gui_LoadingScreen);
    loadingScreen.transform.SetParent(this.transform.parent, false);
    Player.curPlayerInstance.SetEndlessStage(1);
    SceneManager.LoadScene("MapUpgradeTree");
  }
}
