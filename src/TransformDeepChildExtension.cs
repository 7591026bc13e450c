using UnityEngine;

public static class TransformDeepChildExtension
{
  /// <summary>
  /// The child of that name at any depth, inactive ones too, depth first; null when there is none.
  /// </summary>
  public static Transform FindDeepChild(this Transform parent, string name)
  {
    for (int i = 0; i < parent.childCount; i++)
    {
      Transform child = parent.GetChild(i);
      if (child.name == name)
        return child;
      Transform found = child.FindDeepChild(name);
      if ((Object) found != (Object) null)
        return found;
    }
    return null;
  }
}
