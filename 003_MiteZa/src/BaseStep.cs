/// <summary>
/// Timed task that applies a flip to a layer.
/// </summary>
internal abstract class BaseStep : TimedTask
{
    public abstract void ApplyFlip(Layer layer);
}
