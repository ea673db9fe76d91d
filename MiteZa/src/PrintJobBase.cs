using System;

/// <summary>
/// Base for layer exporters. The render hooks are empty, so subclasses override only the stages
/// they need: prepare, each layer, then finish.
/// </summary>
public class PrintJobBase : TimedTask
{
    protected int pixelsX;

    protected int pixelsY;

    public bool IsExporting;

    public bool IsAborted;

    /// <summary>
    /// Set by jobs that run all layers themselves through RenderAll instead of one RenderLayer per
    /// slice.
    /// </summary>
    public bool IsSequential;

    public PrintJobBase(MiteZa.fsettings.Machine machine, string name) : base(name)
    {
        pixelsX = machine.PixelsX;
        pixelsY = machine.PixelsY;
    }

    public virtual void RenderAll(SliceRendererBase renderer, Func<bool> isCancelled)
    {
    }

    public virtual void RenderLayer(SliceRendererBase renderer, SliceDataBase slice, int layerIndex)
    {
    }

    public virtual void FinishRender()
    {
    }
}
