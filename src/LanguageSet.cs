using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts, from the Languages.txt data file: a header line with the languages, then a key
/// and one text a language on each line, tab-separated. The chosen language is saved in PlayerPrefs.
/// </summary>
public class LanguageSet
{
  private static LanguageSet set;
  public List<string> AvailableLanguages = new List<string>();
  public string currentLanguage;
  private readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

  private LanguageSet()
  {
    using (StreamReader reader = new StreamReader(typeof(LanguageSet).Assembly.GetManifestResourceStream("Languages.txt")))
    {
      string[] header = reader.ReadLine().Split('\t');
      for (int i = 1; i < header.Length; i++)
        this.AvailableLanguages.Add(header[i]);
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        if (line != string.Empty)
          this.texts[line.Split('\t')[0]] = line.Split('\t');
      }
    }
    this.currentLanguage = PlayerPrefs.GetString("language", this.AvailableLanguages[0]);
  }

  public static LanguageSet instance
  {
    get
    {
      if (LanguageSet.set == null)
        LanguageSet.set = new LanguageSet();
      return LanguageSet.set;
    }
  }

  /// <summary>
  /// The current language's text for key, or defaultValue when it has none.
  /// </summary>
  public string GetUIData(string key, string defaultValue)
  {
    string[] line;
    int column = this.AvailableLanguages.IndexOf(this.currentLanguage) + 1;
    if (this.texts.TryGetValue(key, out line) && column < line.Length && line[column] != string.Empty)
      return line[column];
    return defaultValue;
  }

  /// <summary>
  /// Saves the choice and puts the new texts on the active LanguageKey texts; the others take theirs
  /// when enabled.
  /// </summary>
  public void SetLanguage(string language)
  {
    this.currentLanguage = language;
    PlayerPrefs.SetString("language", language);
    foreach (LanguageKey languageKey in Object.FindObjectsOfType<LanguageKey>())
      languageKey.SetText();
  }
}
