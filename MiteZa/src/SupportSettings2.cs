/*
 * Groups the settings for a support's bottom and touch tail: a visibility flag, bottom shape,
 * diameter and thickness, and tail shape, point, diameter and touch depth. Each property gets or
 * sets one backing field with no checks.
 */
#nullable disable
internal sealed class SupportSettings2
{
  private bool isVisible;
  private ChoiceParameter2 bottomShape;
  /// <summary>
  /// Bottom diameter and thickness share the SupportThickness type. Like every property here, they
  /// store whatever reference is assigned, and with nullable checks disabled null is accepted.
  /// </summary>
  private SupportThickness bottomDiameter;
  private SupportThickness bottomThickness;
  private SettingDescriptor4 touchTailShape;
  private NumericSetting touchTailPoint;
  private NumericSetting touchTailDiameter;
  private ParameterSettings4 tailTouchDepth;

  public bool visible
  {
    get => this.isVisible;
    set => this.isVisible = value;
  }

  public ChoiceParameter2 supportbottomshape
  {
    get => this.bottomShape;
    set => this.bottomShape = value;
  }

  public SupportThickness supportbottomdiameter
  {
    get => this.bottomDiameter;
    set => this.bottomDiameter = value;
  }

  public SupportThickness supportbottomthickness
  {
    get => this.bottomThickness;
    set => this.bottomThickness = value;
  }

  public SettingDescriptor4 supporttouchtailshape
  {
    get => this.touchTailShape;
    set => this.touchTailShape = value;
  }

  public NumericSetting supporttouchtailpoint
  {
    get => this.touchTailPoint;
    set => this.touchTailPoint = value;
  }

  public NumericSetting supporttouchtaildiameter
  {
    get => this.touchTailDiameter;
    set => this.touchTailDiameter = value;
  }

  public ParameterSettings4 supporttailtouchdepth
  {
    get => this.tailTouchDepth;
    set => this.tailTouchDepth = value;
  }
}
