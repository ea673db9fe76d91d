/// <summary>
/// Background job that keeps its completion callback in Style and passes null to its base.
/// </summary>
internal abstract class StyledControl : BackgroundJobBase
{
    public CompletionCallback Style;

    public StyledControl(CompletionCallback style, ProgressCallback progress) : base(null, progress)
    {
        Style = style;
    }
}
