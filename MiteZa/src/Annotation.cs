/// <summary>
/// A volume-support tip: aaxd is the lower end of the tip beam (below the surface), aaxe the
/// upper end inside the model where the tip head sits.
/// </summary>
internal struct Annotation
{
    public Vector32 aaxd;
    public Vector32 aaxe;

    public Annotation(Vector32 lower, Vector32 upper)
    {
        aaxd = lower;
        aaxe = upper;
    }
}
