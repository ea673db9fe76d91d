/// <summary>
/// Plain holder for one audit entry with four string fields. ExtraValues carries JsonExtensionData,
/// so System.Text.Json puts any JSON properties that match none of these fields into that
/// dictionary and writes them back out on serialization.
/// </summary>
internal sealed class AuditRecord
{
    /// <summary>
    /// Property names are lower-case, so they match JSON keys of the same spelling under default
    /// case-sensitive matching.
    /// </summary>
    private string _timestamp;

    public string timestamp
    {
        get { return _timestamp; }
        set { _timestamp = value; }
    }

    private string _operation;

    public string operation
    {
        get { return _operation; }
        set { _operation = value; }
    }

    private string _user;

    public string user
    {
        get { return _user; }
        set { _user = value; }
    }

    private string _model;

    public string model
    {
        get { return _model; }
        set { _model = value; }
    }

    private System.Collections.Generic.Dictionary<string, System.Text.Json.JsonElement> _extraValues;

    [System.Text.Json.Serialization.JsonExtensionData]
    public System.Collections.Generic.Dictionary<string, System.Text.Json.JsonElement> ExtraValues
    {
        get { return _extraValues; }
        set { _extraValues = value; }
    }
}
