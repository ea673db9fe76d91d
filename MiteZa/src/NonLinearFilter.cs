/// <summary>
/// Holds one integer Input with a localized label. Both variable methods return a new empty list on
/// each call, so this provider contributes no config entries.
/// </summary>
[LocalizedText("NonLineairFilterVariables")]
internal sealed class NonLinearFilter : IVariableProvider {
    private int input;

    [LocalizedKey("Input")]
    public int Input {
        get {
            return input;
        }
        set {
            input = value;
        }
    }

    public System.Collections.Generic.List<ConfigEntry> GetVariables() {
        return new System.Collections.Generic.List<ConfigEntry>();
    }

    public static System.Collections.Generic.List<ConfigEntry> CreateDefaultVariables() {
        return new System.Collections.Generic.List<ConfigEntry>();
    }
}
