/*
 * Plain holder of an id, six float values, a list of Vector2 entries and a label, reached through
 * get/set pairs with no validation or range checks. A new instance has an empty Guid, zero floats,
 * and null entries and label until they are set.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemSettings
{
    private Guid id;

    private float gain;

    private float offset;

    private float scale;

    private float ratio;

    private float bias;

    private float factor;

    /// <summary>
    /// Stored by reference: GetEntries returns this same list, so callers that add or remove
    /// entries change the settings directly.
    /// </summary>
    private List<Vector2> entries;

    private string label;

    public Guid GetId()
    {
        return id;
    }

    public void SetId(Guid value)
    {
        id = value;
    }

    public float GetGain()
    {
        return gain;
    }

    public void SetGain(float value)
    {
        gain = value;
    }

    public float GetOffset()
    {
        return offset;
    }

    public void SetOffset(float value)
    {
        offset = value;
    }

    public float GetScale()
    {
        return scale;
    }

    public void SetScale(float value)
    {
        scale = value;
    }

    public float GetRatio()
    {
        return ratio;
    }

    public void SetRatio(float value)
    {
        ratio = value;
    }

    public float GetBias()
    {
        return bias;
    }

    public void SetBias(float value)
    {
        bias = value;
    }

    public float GetFactor()
    {
        return factor;
    }

    public void SetFactor(float value)
    {
        factor = value;
    }

    public List<Vector2> GetEntries()
    {
        return entries;
    }

    /// <summary>
    /// Replaces the list reference without copying; passing null is accepted and later returned as
    /// null by GetEntries.
    /// </summary>
    public void SetEntries(List<Vector2> value)
    {
        entries = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }
}
