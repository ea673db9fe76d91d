// MessageBus messages that carry a pick ray (ValueRange).

/// <summary>
/// Face ids collected by a box selection while a custom tool is active, with the pick ray of the
/// release point.
/// </summary>
internal sealed class FacesCollectedEvent : ConnectionBase
{
    private System.Collections.Generic.HashSet<uint> faceIds;

    private ValueRange range;

    public FacesCollectedEvent(System.Collections.Generic.HashSet<uint> faceIds, ValueRange range)
    {
        this.faceIds = faceIds;
        this.range = range;
    }

    public System.Collections.Generic.HashSet<uint> GetFaceIds()
    {
        return faceIds;
    }

    public System.Collections.Generic.HashSet<uint> GetFaces()
    {
        return faceIds;
    }

    public ValueRange GetRange()
    {
        return range;
    }
}

/// <summary>
/// The mouse button was released over the scene while a custom tool is active: button, position,
/// flipped y and the pick ray, as ScheduledEntry carries them for the press.
/// </summary>
internal sealed class PointerReleasedEvent : ConnectionBase
{
    public EntrySource Source;

    public int X;

    public int Y;

    public int FlippedY;

    public ValueRange Target;

    public PointerReleasedEvent(EntrySource source, int x, int y, int flippedY, ValueRange target)
    {
        Source = source;
        X = x;
        Y = y;
        FlippedY = flippedY;
        Target = target;
    }

    public ValueRange GetRange()
    {
        return Target;
    }
}
