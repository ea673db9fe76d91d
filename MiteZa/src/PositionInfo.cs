/// <summary>
/// Carries an x and y in millimetres for System.Text.Json, which keeps any JSON properties not
/// matched by x_mm or y_mm in ExtraValues.
/// </summary>
internal sealed class PositionInfo {
    private float x;
    private float y;
    private System.Collections.Generic.Dictionary<string, System.Text.Json.JsonElement> extraValues;

    public float x_mm {
        get {
            return x;
        }
        set {
            x = value;
        }
    }

    public float y_mm {
        get {
            return y;
        }
        set {
            y = value;
        }
    }

    /// <summary>
    /// Unmatched properties are written back out on serialization, so a round trip keeps them.
    /// </summary>
    [System.Text.Json.Serialization.JsonExtensionData]
    public System.Collections.Generic.Dictionary<string, System.Text.Json.JsonElement> ExtraValues {
        get {
            return extraValues;
        }
        set {
            extraValues = value;
        }
    }
}
