/*
 * Removes this object, or its parent when destroyParent is set and one exists, either with
 * Object.Destroy when notUseObjectPool is true or by returning it to ObjectPool.
 */
using System;
using UnityEngine;

public class DestroyObjectCommand : MonoBehaviour
{
  public bool notUseObjectPool = false;
  public bool destroyParent = true;
  private void DestroyCommand()
  {
    if (this.notUseObjectPool)
    {
      if (this.destroyParent && this.transform.parent != null)
        UnityEngine.Object.Destroy(this.transform.parent.gameObject);
      else
        UnityEngine.Object.Destroy(this.gameObject);
    }
    else if (this.destroyParent && this.transform.parent != null)
      ObjectPool.DestroyObjectInPool(this.transform.parent.gameObject);
    else
      ObjectPool.DestroyObjectInPool(this.gameObject);
  }
}
