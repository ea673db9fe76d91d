/*
 * Maps a color element whose r, g, b and a child elements deserialize as floats into Red, Green,
 * Blue and Alpha.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName="color")]
public sealed class Color
{
  [XmlElement(ElementName="r")]
  public float Red
  {
    set
    {
      red = value;
    }
    get
    {
      return red;
    }
  }
  [XmlElement(ElementName="g")]
  public float Green
  {
    set
    {
      green = value;
    }
    get
    {
      return green;
    }
  }
  [XmlElement(ElementName="b")]
  public float Blue
  {
    set
    {
      blue = value;
    }
    get
    {
      return blue;
    }
  }
  /// <summary>
  /// Alpha is read from the a element like the other channels; the class enforces no range, and an
  /// absent element leaves the float at 0.
  /// </summary>
  [XmlElement(ElementName="a")]
  public float Alpha
  {
    set
    {
      alpha = value;
    }
    get
    {
      return alpha;
    }
  }
  private float red;
  private float green;
  private float blue;
  private float alpha;
}
