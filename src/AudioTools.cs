using UnityEngine;

public static class AudioTools
{
  /// <summary>
  /// Plays one of the clips, picked at random, on the source; a one-shot overlaps what the source
  /// already plays. No clips, no sound.
  /// </summary>
  public static void PlayRandomSound(AudioSource source, AudioClip[] clips, bool oneShot)
  {
    if (clips == null || clips.Length == 0)
      return;
    AudioClip clip = clips[Random.Range(0, clips.Length)];
    if (oneShot)
    {
      source.PlayOneShot(clip);
    }
    else
    {
      source.clip = clip;
      source.Play();
    }
  }
}
