/*
 * Holds a visibility flag and four setting objects. Each one is exposed through a lower-case
 * property that reads or writes its field without checks, and the fields stay null until they are
 * set.
 */
#pragma warning disable CS8618


internal sealed class GCodeSettings
{
    private bool _visible;
    private BoolSetting2 _bgCode;
    private ControlSetting _startGCode;
    private SettingDefinition _layerGCode;
    private SettingDefinition _endGCode;


    public bool visible
    {
        get => _visible;
        set => _visible = value;
    }

    public BoolSetting2 bgcode
    {
        get => _bgCode;
        set => _bgCode = value;
    }

    public ControlSetting startgcode
    {
        get => _startGCode;
        set => _startGCode = value;
    }

    public SettingDefinition layergcode
    {
        get => _layerGCode;
        set => _layerGCode = value;
    }

    public SettingDefinition endgcode
    {
        get => _endGCode;
        set => _endGCode = value;
    }
}
