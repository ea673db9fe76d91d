/// <summary>
/// Step that ignores flips.
/// </summary>
internal sealed class EmptyHandler : BaseStep
{
    public EmptyHandler() : base(nameof(EmptyHandler))
    {
    }

    /// <summary>
    /// A flip leaves the layer unchanged.
    /// </summary>
    public override void ApplyFlip(Layer layer)
    {
    }
}
