using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, from a new engine with the game's statics at their defaults.
/// </summary>
static class Game
{
  public static MainMenu Start(Action beforeStart = null)
  {
    Engine.Reset();
    foreach (FieldInfo field in typeof(MainMenu).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
      if (!field.IsLiteral && !field.IsInitOnly)
        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
    beforeStart?.Invoke();
    Scenes.Start();
    Scenes.Run(0.1f);
    return GameObject.Find("Canvas").GetComponent<MainMenu>();
  }

  /// <summary>An object of the scene by name, inactive ones too.</summary>
  public static GameObject Find(string name)
  {
    return UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).First(o => o.name == name);
  }

  public static T Find<T>(string name) { return Find(name).GetComponent<T>(); }

  public static bool IsOpen(string window) { return Find(window).activeSelf; }

  public static Player Player { get { return Player.curPlayerInstance; } }

  public static string Output(Action action)
  {
    TextWriter console = Console.Out;
    StringWriter output = new StringWriter();
    Console.SetOut(output);
    try { action(); }
    finally { Console.SetOut(console); }
    return output.ToString();
  }
}
