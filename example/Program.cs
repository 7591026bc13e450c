using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's start: opens the menu scene, then reads a player's commands, one a line, until the input
/// ends or the game quits, and runs a frame after each:
///   object method [args]  calls that method of the named object or of one of its components, as a
///                         wired button, a toggle (switched by the tap first), an animation event or a
///                         bullet would; args are numbers, true/false, text or scene objects' names
///   object field [text]   types text into a field, such as an InputField's text
///   wait seconds          runs frames for that long
///   key KeyCode, click    press for the next frame
///   look                  prints the money, the stage, the open windows with their texts, and the bugs
/// </summary>
public static class Program
{
  public static void Main()
  {
    bool quit = false;
    Application.quitting += () => quit = true;
    Scenes.Start();
    Scenes.Run(0.5f);
    Look();
    string line;
    while (!quit && (line = Console.ReadLine()) != null)
    {
      string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0 || words[0].StartsWith("#")) continue;
      Console.WriteLine("> " + line);
      try { Execute(words); }
      catch (Exception e) { Console.WriteLine("error: " + e.GetBaseException().Message); }
    }
  }

  private static void Execute(string[] words)
  {
    if (words[0] == "look") { Look(); return; }
    if (words[0] == "wait") { Scenes.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return; }
    if (words[0] == "key") Input.PressKey(Enum.Parse<KeyCode>(words[1]));
    else if (words[0] == "click") Input.PressMouseButton(0);
    else Call(Find(words[0]) ?? throw new ArgumentException("no object " + words[0]), words[1], words.Skip(2).ToArray());
    Scenes.Run(0f);
  }

  private static void Call(GameObject target, string member, string[] args)
  {
    object[] receivers = new object[] { target }.Concat(target.GetComponents<Component>()).ToArray();
    foreach (object receiver in receivers)
      foreach (MethodInfo method in receiver.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == member).OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))))
      {
        ParameterInfo[] parameters = method.GetParameters();
        if (args.Length > parameters.Length || args.Length < parameters.Count(p => !p.IsOptional)) continue;
        object[] values;
        try { values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray(); }
        catch (FormatException) { continue; }
        method.Invoke(receiver, values);
        return;
      }
    foreach (object receiver in receivers)
      if (receiver.GetType().GetField(member) is FieldInfo field)
      {
        field.SetValue(receiver, string.Join(" ", args));
        return;
      }
    throw new ArgumentException("no " + member + " with " + args.Length + " arguments on " + target.name);
  }

  private static object Convert(string text, Type type)
  {
    if (type == typeof(int)) return int.Parse(text);
    if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
    if (type == typeof(bool)) return bool.Parse(text);
    if (type == typeof(string)) return text;
    GameObject target = Find(text) ?? throw new FormatException("no object " + text);
    if (type == typeof(GameObject)) return target;
    Component component = target.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? throw new FormatException("no " + type.Name + " on " + text);
    if (component is Toggle toggle) toggle.isOn = toggle.group != null || !toggle.isOn;
    return component;
  }

  /// <summary>An object of that name, active ones first.</summary>
  private static GameObject Find(string name)
  {
    return UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault();
  }

  private static void Look()
  {
    Player player = Player.curPlayerInstance;
    Console.WriteLine("[" + SceneManager.GetActiveScene().name + "] money $" + player.money + ", stage " + player.stage + (player.endlessMode ? " (endless)" : ""));
    foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(m => m.color.a > 0f))
      Console.WriteLine("  " + mesh.text);
    Transform canvas = GameObject.Find("Canvas").transform;
    for (int i = 0; i < canvas.childCount; i++)
    {
      Transform window = canvas.GetChild(i);
      if (!window.gameObject.activeSelf) continue;
      string texts = string.Join(" | ", window.GetComponentsInChildren<Text>().Select(t => t.text).Concat(window.GetComponentsInChildren<InputField>().Select(f => f.text)).Where(t => t != ""));
      Console.WriteLine("  " + window.name + (texts == "" ? "" : ": " + texts));
    }
    foreach (GameOnLevel game in UnityEngine.Object.FindObjectsOfType<GameOnLevel>())
      Console.WriteLine("  base life " + game.baseLife);
    foreach (Enemy enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
      Console.WriteLine("  " + enemy.name + " at x " + enemy.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture) + ", life " + enemy.curLife + ", " + enemy.eState);
  }
}
