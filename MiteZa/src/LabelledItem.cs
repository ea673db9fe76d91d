/*
 * Holds a name and label for a shader uniform, resolves its location through the device service,
 * and formats a one-line description.
 */
using System;

internal abstract class LabelledItem
{
  public string Name;
  protected string Label;
  /// <summary>
  /// Stays -1 until ResolveIndex runs.
  /// </summary>
  protected int Index = -1;

  public LabelledItem(string name, string description)
  {
    this.Label = description;
    this.Name = name;
  }

  public void ResolveIndex(int sizeObjectsToRead)
  {
    this.Index = AppBootstrap.GetDeviceService().GlGetUniformLocation(sizeObjectsToRead, this.Name);
  }

  public string Describe()
  {
    return StringPool.GetString(313626544) + this.Label + StringPool.GetString(313760837) + this.Name + StringPool.GetString(313754504) + Environment.NewLine;
  }
}
