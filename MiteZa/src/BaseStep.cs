/// <summary>
/// Abstract task with a label: the label goes to the TimedTask base, and each subclass must
/// implement ApplyFlip for a Layer.
/// </summary>
internal abstract class BaseStep : TimedTask
{
    public BaseStep(string label) : base(label)
    {
    }

    public abstract void ApplyFlip(Layer layer);
}
