/// <summary>
/// Plain holder for one numeric setting with range, alarm limits, step and display data; no field
/// is checked against another.
/// </summary>
internal sealed class NumericSetting
{
    private string omd;
    private double ome;
    private double omf;
    private double omg;
    private double omh;
    private double omi;
    private double omj;
    private double omk;
    private int oml;
    private string omm;
    private string omn;
    private string omo;
    private bool omp;
    private bool omq;
    public string Kind
    {
        get { return omd; }
        set { omd = value; }
    }
    /// <summary>
    /// Nothing keeps this value between minvalue and maxvalue; callers must clamp.
    /// </summary>
    public double currentvalue
    {
        get { return ome; }
        set { ome = value; }
    }
    public double defaultvalue
    {
        get { return omf; }
        set { omf = value; }
    }
    public double maxvalue
    {
        get { return omg; }
        set { omg = value; }
    }
    public double minvalue
    {
        get { return omh; }
        set { omh = value; }
    }
    public double maxalarmvalue
    {
        get { return omi; }
        set { omi = value; }
    }
    public double minalarmvalue
    {
        get { return omj; }
        set { omj = value; }
    }
    public double stepvalue
    {
        get { return omk; }
        set { omk = value; }
    }
    /// <summary>
    /// Named with @ because decimal is a C# keyword.
    /// </summary>
    public int @decimal
    {
        get { return oml; }
        set { oml = value; }
    }
    public string tooltip
    {
        get { return omm; }
        set { omm = value; }
    }
    public string showname
    {
        get { return omn; }
        set { omn = value; }
    }
    public string Unit
    {
        get { return omo; }
        set { omo = value; }
    }
    /// <summary>
    /// Visible and enable default to false, so a new setting is hidden and disabled until set.
    /// </summary>
    public bool visible
    {
        get { return omp; }
        set { omp = value; }
    }
    public bool enable
    {
        get { return omq; }
        set { omq = value; }
    }
}
