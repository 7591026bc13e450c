using System;
using UnityEngine;

public class DestroyObjectCommand : MonoBehaviour
{
  public bool notUseObjectPool = false;
  public bool destroyParent = true;
  public DestroyObjectCommand()
  {
  }
  /// <summary>
  /// When there is no parent, destroyParent falls back to this object. Unless notUseObjectPool is
  /// set, the object goes back to ObjectPool instead of being destroyed.
  /// </summary>
  private void DestroyCommand()
  {
    if (this.notUseObjectPool)
    {
      if (this.destroyParent && (UnityEngine.Object) ((Component) this).transform.parent != (UnityEngine.Object) null)
        UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) ((Component) this).transform.parent).gameObject);
      else
        UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) this).gameObject);
    }
    else if (this.destroyParent && (UnityEngine.Object) ((Component) this).transform.parent != (UnityEngine.Object) null)
      ObjectPool.DestroyObjectInPool(((Component) ((Component) this).transform.parent).gameObject);
    else
      ObjectPool.DestroyObjectInPool(((Component) this).gameObject);
  }
}
