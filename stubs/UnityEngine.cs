// Stand-in for the Unity engine's values, statics and built-in components that the game's scripts
// call. Nothing is drawn or played: components keep the values set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  /// <summary>
  /// Each axis is damped on its own through Mathf.SmoothDamp, so maxSpeed limits the speed along
  /// each axis. Unity's Vector3.SmoothDamp instead clamps the length of the whole change.
  /// </summary>
  public struct Vector3
  {
    public float x, y, z;

    public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
      Vector3 toTarget = target - current;
      float distance = toTarget.magnitude;
      return distance <= maxDistanceDelta || distance == 0f ? target : current + toTarget * (maxDistanceDelta / distance);
    }

    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
      return new Vector3(
        Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime, maxSpeed, deltaTime),
        Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime, maxSpeed, deltaTime),
        Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime, maxSpeed, deltaTime));
    }

    public override string ToString() { return "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ", " + z.ToString("0.##") + ")"; }
  }

  public struct Quaternion
  {
    public static Quaternion identity { get { return new Quaternion(); } }
  }

  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color black { get { return new Color(0f, 0f, 0f); } }
    public static Color white { get { return new Color(1f, 1f, 1f); } }
    public static Color blue { get { return new Color(0f, 0f, 1f); } }
    public static Color green { get { return new Color(0f, 1f, 0f); } }
    public static Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }
  }

  public static class Mathf
  {
    public const float Infinity = float.PositiveInfinity;

    public static float Abs(float f) { return Math.Abs(f); }
    public static float Max(float a, float b) { return Math.Max(a, b); }
    public static float Min(float a, float b) { return Math.Min(a, b); }
    public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }

    /// <summary>A critically damped spring towards target that reaches it in about smoothTime.</summary>
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
      // smoothTime is used as given, so a smoothTime of zero divides by zero here; Unity first
      // raises it to at least 0.0001.
      float omega = 2f / smoothTime;
      float x = omega * deltaTime;
      float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
      float maxChange = maxSpeed * smoothTime;
      float change = Clamp(current - target, -maxChange, maxChange);
      float temp = (currentVelocity + omega * change) * deltaTime;
      currentVelocity = (currentVelocity - omega * temp) * decay;
      float output = current - change + (change + temp) * decay;
      if (target - current > 0f == output > target)
      {
        output = target;
        currentVelocity = 0f;
      }
      return output;
    }
  }

  public static class Random
  {
    private static System.Random random = new System.Random();

    public static void InitState(int seed) { random = new System.Random(seed); }
    /// <summary>
    /// NextDouble never reaches 1, so max is never returned, unlike Unity, whose float Range can
    /// return max.
    /// </summary>
    public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

    /// <summary>max is left out.</summary>
    public static int Range(int min, int max) { return random.Next(min, max); }
  }

  public static class Time
  {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float timeSinceLevelLoad { get; internal set; }
    public static int frameCount { get; internal set; }
  }

  public enum KeyCode { None, Return, Escape, Space }

  /// <summary>The host presses keys and mouse buttons for the next frame.</summary>
  public static class Input
  {
    private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    private static readonly HashSet<int> buttons = new HashSet<int>();

    public static void PressKey(KeyCode key) { keys.Add(key); }
    public static void PressMouseButton(int button) { buttons.Add(button); }

    public static bool anyKeyDown { get { return keys.Count + buttons.Count > 0; } }
    public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
    public static bool GetMouseButtonDown(int button) { return buttons.Contains(button); }

    internal static void Clear() { keys.Clear(); buttons.Clear(); }
  }

  /// <summary>Kept in memory.</summary>
  public static class PlayerPrefs
  {
    internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public static bool HasKey(string key) { return values.ContainsKey(key); }
    public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) ? (string)v : defaultValue; }
    public static void SetString(string key, string value) { values[key] = value; }
    public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) ? (int)v : defaultValue; }
    public static void SetInt(string key, int value) { values[key] = value; }
  }

  public static class Debug
  {
    public static void Log(object message) { Console.WriteLine(message); }
  }

  public static class Screen
  {
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 720;

    /// <summary>
    /// The new size applies at once and fullscreen is ignored, unlike Unity, which applies a
    /// resolution change only when the current frame ends.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
  }

  public static class Application
  {
    public static event Action quitting;

    public static void OpenURL(string url) { Console.WriteLine("open " + url); }
    public static void Quit() { Console.WriteLine("quit"); quitting?.Invoke(); }
  }

  public static class QualitySettings
  {
    public static int masterTextureLimit { get; set; }
  }

  public static class AudioListener
  {
    public static float volume { get; set; } = 1f;
  }

  /// <summary>
  /// Camera.main here ignores tags, unlike Unity, which gives the first enabled camera tagged
  /// MainCamera.
  /// </summary>
  public class Camera : Behaviour
  {
    public float orthographicSize = 5f;

    /// <summary>The first enabled camera of the scene.</summary>
    public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }
  }

  public class Material
  {
    private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    public Color color = Color.white;

    public void SetFloat(string name, float value) { floats[name] = value; }
    public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
  }

  /// <summary>
  /// Reading material gives the shared material itself, so changing it changes sharedMaterial too;
  /// in Unity, reading material gives the renderer its own copy.
  /// </summary>
  public class Renderer : Component
  {
    private Material shared;

    public Material sharedMaterial { get { return shared ?? (shared = new Material()); } set { shared = value; } }

    /// <summary>The same material as sharedMaterial.</summary>
    public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
  }

  public class SpriteRenderer : Renderer
  {
    public Color color = Color.white;
  }

  public class TextMesh : Component
  {
    public string text;
    public Color color = Color.white;
  }

  /// <summary>No controller: the current state is the one last played, and its normalizedTime grows
  /// by speed each second (every clip lasts one second). Re-enabling restarts the state.</summary>
  public class Animator : Behaviour
  {
    internal Dictionary<string, int> values = new Dictionary<string, int>();
    private string state = "";
    private float normalizedTime;
    public float speed = 1f;

    public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = stateName; this.normalizedTime = normalizedTime; }
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state, normalizedTime = normalizedTime }; }
    public void SetInteger(string name, int value) { values[name] = value; }
    public int GetInteger(string name) { return values.TryGetValue(name, out int v) ? v : 0; }
    public void SetTrigger(string name) { values[name] = 1; }
    public void ResetTrigger(string name) { values[name] = 0; }
    public bool GetBool(string name) { return GetInteger(name) != 0; }

    private void OnEnable() { normalizedTime = 0f; }
    private void Update() { normalizedTime += Time.deltaTime * speed; }
  }

  public struct AnimatorStateInfo
  {
    internal string state;
    public float normalizedTime;

    public bool IsName(string name) { return state == name; }
  }

  public class AudioClip : Object
  {
  }

  public class AudioSource : Behaviour
  {
    public AudioClip clip;
    public bool mute;
    public bool ignoreListenerVolume;
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
    public void Pause() { isPlaying = false; }
    public void UnPause() { isPlaying = true; }
    public void PlayOneShot(AudioClip clip) { }
  }

  public class Collider : Behaviour
  {
  }

  public class Collider2D : Behaviour
  {
  }

  public class Canvas : Behaviour
  {
  }

  public class CanvasGroup : Behaviour
  {
    public float alpha = 1f;
  }
}
