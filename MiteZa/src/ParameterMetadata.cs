/*
 * Holds a parameter's type name, integer current and default values, tooltip, display name,
 * visible and enabled flags, and two string lists, showlist and valuelist. Every property is a
 * plain pass-through with no validation.
 */
using System.Collections.Generic;

internal sealed class ParameterMetadata {
    private string typeName;
    /// <summary>
    /// currentValue is not checked against either list or against any range.
    /// </summary>
    private int currentValue;
    private int defaultValue;
    private string toolTip;
    private string showName;
    private bool isVisible;
    private bool isEnabled;
    /// <summary>
    /// Both lists start out null and are never created here, so callers must handle null. Nothing
    /// keeps the two lists the same length.
    /// </summary>
    private List<string> showItems;
    private List<string> valueItems;

    public string Type {
        get { return this.typeName; }
        set { this.typeName = value; }
    }

    public int currentvalue {
        get { return this.currentValue; }
        set { this.currentValue = value; }
    }

    public int defaultvalue {
        get { return this.defaultValue; }
        set { this.defaultValue = value; }
    }

    public string tooltip {
        get { return this.toolTip; }
        set { this.toolTip = value; }
    }

    public string showname {
        get { return this.showName; }
        set { this.showName = value; }
    }

    public bool visible {
        get { return this.isVisible; }
        set { this.isVisible = value; }
    }

    public bool enable {
        get { return this.isEnabled; }
        set { this.isEnabled = value; }
    }

    public List<string> showlist {
        get { return this.showItems; }
        set { this.showItems = value; }
    }

    public List<string> valuelist {
        get { return this.valueItems; }
        set { this.valueItems = value; }
    }
}
