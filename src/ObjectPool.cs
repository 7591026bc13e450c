using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps objects that were given back switched off, and hands them out again for the same prefab.
/// </summary>
public static class ObjectPool
{
  private static readonly Dictionary<GameObject, List<GameObject>> freeObjects = new Dictionary<GameObject, List<GameObject>>();
  private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

  public static GameObject InstantiateObjectInPool(GameObject prefab, Vector3 position, Quaternion rotation)
  {
    List<GameObject> free;
    if (!ObjectPool.freeObjects.TryGetValue(prefab, out free))
      ObjectPool.freeObjects[prefab] = free = new List<GameObject>();
    // Objects unloaded with their scene are gone.
    free.RemoveAll(o => (Object) o == (Object) null);
    if (free.Count > 0)
    {
      GameObject reused = free[0];
      free.RemoveAt(0);
      reused.transform.position = position;
      reused.SetActive(true);
      return reused;
    }
    GameObject created = (GameObject) Object.Instantiate(prefab, position, rotation);
    ObjectPool.prefabOf[created] = prefab;
    return created;
  }

  /// <summary>
  /// Switches the object off; one made by InstantiateObjectInPool is kept for reuse.
  /// </summary>
  public static void DestroyObjectInPool(GameObject obj)
  {
    obj.SetActive(false);
    GameObject prefab;
    if (ObjectPool.prefabOf.TryGetValue(obj, out prefab) && !ObjectPool.freeObjects[prefab].Contains(obj))
      ObjectPool.freeObjects[prefab].Add(obj);
  }
}
