/*
 * Computes supports for a model and keeps the result under the model's Id so the step can be
 * undone later. ApplyStep computes and stores the result, and UndoStep hands it back to the model
 * and drops it. Both do nothing when multiply is zero or negative.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MiteZa.objects;

internal sealed class ItemCache : TimedOperation
{
    private float multiply = 0;
    private bool binary = false;
    private float rCanvas;
    private float gCanvas;
    private float bCanvas;
    /// <summary>
    /// Holds one entry per model Id; Add throws if the same model is applied twice without an undo
    /// in between.
    /// </summary>
    private Dictionary<Guid, CachedItem> elements = new Dictionary<Guid, CachedItem>();

    public ItemCache(float multiply, bool binary, float rCanvas, float gCanvas, float bCanvas) : base(StringPool.GetString(313762184))
    {
        this.multiply = multiply;
        this.binary = binary;
        this.rCanvas = rCanvas;
        this.gCanvas = gCanvas;
        this.bCanvas = bCanvas;
    }

    public override void UndoStep(StlModel value)
    {
        if (multiply <= 0)
        {
            return;
        }
        Stopwatch sw = StartTiming();
        StlModel obj = value;
        // Undoing a model that has no stored entry changes nothing.
        if (elements.ContainsKey(obj.Id))
        {
            obj.RestoreSupports(elements[obj.Id]);
            elements.Remove(obj.Id);
        }
        sw.Stop();
    }

    public override void ApplyStep(StlModel value)
    {
        if (multiply <= 0)
        {
            return;
        }
        var sw = StartTiming();
        CachedItem shader = value.ComputeSupports(multiply, binary, rCanvas, gCanvas, bCanvas, null);
        elements.Add(value.Id, shader);
        sw.Stop();
    }
}
