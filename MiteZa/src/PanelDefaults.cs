/// <summary>
/// Holds private preset values, namely a title, distance 10, width and height 12 and size 24, with
/// no accessors.
/// </summary>
internal sealed class PanelDefaults
{
    private string _title = StringPool.GetString(313757701);

    private double _distance = 10d;

    private double _width = 12d;

    private double _height = 12d;

    private int _size = 24;
}
