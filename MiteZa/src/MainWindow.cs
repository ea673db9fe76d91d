/// <summary>
/// Builds a SetupPage from pooled strings: the Catalog ValueWriter and the base constructor
/// argument, then one vertex shader with a two-string array and one fragment shader. ProcessItem
/// hands its item to Load by reference and ignores its flag.
/// </summary>
internal sealed class MainWindow : SetupPage
{
    public ValueWriter Catalog = new ValueWriter(StringPool.GetString(313684077));

    public MainWindow()
        : base(StringPool.GetString(313625765))
    {
        string finishButtonName = StringPool.GetString(313625738);
        AddVertexShader(StringPool.GetString(313626060), new[] { StringPool.GetString(313657015), StringPool.GetString(313656997) });
        AddFragmentShader(finishButtonName);
    }

    public void ProcessItem(ref Matrix42 item, bool flag)
    {
        Load(ref item);
    }

    public override void ResetProgram()
    {
        base.ResetProgram();
    }
}
