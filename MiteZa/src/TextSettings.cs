/// <summary>
/// Holds one text setting as plain JSON-bound properties; every setter stores its value as given,
/// without checks. DataType is read and written under the JSON name "type". The other properties
/// use their own lowercase names unless the serializer options apply a naming policy.
/// </summary>
internal sealed class TextSettings
{
    private string dataType;

    private string currentValue;

    private string defaultValue;

    private string toolTip;

    private string showName;

    private bool isVisible;

    private bool isEnabled;

    [System.Text.Json.Serialization.JsonPropertyName("type")]
    public string DataType
    {
        get
        {
            return dataType;
        }

        set
        {
            dataType = value;
        }
    }

    /// <summary>
    /// The current and default values are kept as strings, so nothing here parses them or checks
    /// them against DataType.
    /// </summary>
    public string currentvalue
    {
        get
        {
            return currentValue;
        }

        set
        {
            currentValue = value;
        }
    }

    public string defaultvalue
    {
        get
        {
            return defaultValue;
        }

        set
        {
            defaultValue = value;
        }
    }

    public string tooltip
    {
        get
        {
            return toolTip;
        }

        set
        {
            toolTip = value;
        }
    }

    public string showname
    {
        get
        {
            return showName;
        }

        set
        {
            showName = value;
        }
    }

    /// <summary>
    /// visible and enable stay false when a JSON document omits them.
    /// </summary>
    public bool visible
    {
        get
        {
            return isVisible;
        }

        set
        {
            isVisible = value;
        }
    }

    public bool enable
    {
        get
        {
            return isEnabled;
        }

        set
        {
            isEnabled = value;
        }
    }
}
