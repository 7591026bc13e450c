/// <summary>
/// One upgrade of the tree. A maxLevel of 0 means no cap.
/// </summary>
public class PlayerProperty
{
  public string name;
  public string description;
  public int level;
  public int maxLevel;
  public int price;
  public int priceStep;
  public string needs;
  public PlayerProperty.PropMath[] Math;
  public PlayerPropertyUI uiElement;

  /// <param name="needs">Comma-separated name=level pairs that unlock this property.</param>
  public PlayerProperty(string name, string description, int maxLevel, int price, int priceStep, string needs, params PlayerProperty.PropMath[] math)
  {
    this.name = name;
    this.description = description;
    this.maxLevel = maxLevel;
    this.price = price;
    this.priceStep = priceStep;
    this.needs = needs;
    this.Math = math;
  }

  /// <summary>
  /// The price of the next level: each level bought raises it by priceStep.
  /// </summary>
  public int CurPrice
  {
    get { return this.price + this.priceStep * this.level; }
  }

  /// <summary>
  /// The values at this level, or at the next one.
  /// </summary>
  public float[] GetValues(bool next)
  {
    float[] values = new float[this.Math.Length];
    for (int i = 0; i < values.Length; i++)
      values[i] = this.Math[i].value + this.Math[i].step * (this.level + (next ? 1 : 0));
    return values;
  }

  /// <summary>
  /// One value of a property: at level 0, its growth a level, and its unit.
  /// </summary>
  public class PropMath
  {
    public float value;
    public float step;
    public string measure;

    public PropMath(float value, float step, string measure)
    {
      this.value = value;
      this.step = step;
      this.measure = measure;
    }
  }
}
