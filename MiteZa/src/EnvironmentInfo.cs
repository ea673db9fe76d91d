/*
 * Gathers a mark text, an OpenGL string, the OS description and the app version into one object.
 * The object serializes to JSON under fixed keys and prints as four label-value lines.
 */
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

internal sealed class EnvironmentInfo {
    public EnvironmentInfo() {
        Mark = UiTheme.GetPreviewText();
        AppVersion = PrintSession.CurrentVersion.ToString();
        Platform = RuntimeInformation.OSDescription;
    }

    [JsonPropertyName("mark")]
    public string Mark { get; set; } = UiTheme.GetPreviewText();

    [JsonPropertyName("opengl")]
    public string OpenGl { get; set; } = StringPool.GetString(313736253);

    [JsonPropertyName("os")]
    public string Platform { get; set; } = RuntimeInformation.OSDescription;

    [JsonPropertyName("Version")]
    public string AppVersion { get; set; } = PrintSession.CurrentVersion.ToString();

    /// <summary>
    /// Each line is a pooled label, then the pooled separator, then the value. Only the last line,
    /// AppVersion, has no line break after it.
    /// </summary>
    public override string ToString() {
        string separator = StringPool.GetString(313760777);
        string lineBreak = StringPool.GetString(313757252);
        return $"{StringPool.GetString(313736231)}{separator}{Mark}{lineBreak}"
            + $"{StringPool.GetString(313736218)}{separator}{OpenGl}{lineBreak}"
            + $"{StringPool.GetString(313736207)}{separator}{Platform}{lineBreak}"
            + $"{StringPool.GetString(313729644)}{separator}{AppVersion}";
    }
}
