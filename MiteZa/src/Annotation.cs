/// <summary>
/// A volume-support tip: Lower is the lower end of the tip beam (below the surface), Upper the
/// upper end inside the model where the tip head sits.
/// </summary>
internal struct Annotation
{
    public Vector32 Lower;
    public Vector32 Upper;

    public Annotation(Vector32 lower, Vector32 upper)
    {
        Lower = lower;
        Upper = upper;
    }
}
