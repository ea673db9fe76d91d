/// <summary>
/// Marker sphere that can be drawn and picked. position and anchor start as Vector32.Zero.
/// </summary>
internal sealed class HelperTip : IPickable
{
    public Vector32 position = Vector32.Zero;

    public Vector32 anchor = Vector32.Zero;

    /// <summary>
    /// Set to 0.5 by default through the main constructor; the parameterless constructor leaves it
    /// at 0.
    /// </summary>
    private float size;

    private bool active;

    /// <summary>
    /// Null after the parameterless constructor and an empty string by default from the other one.
    /// </summary>
    private string label;

    private uint flags;

    private uint mask;

    public HelperTip(Vector32 tipPosition, float tipSize = 0.5f, string tipLabel = "")
    {
        position = tipPosition;
        SetSize(tipSize);
        SetLabel(tipLabel);
    }

    public HelperTip()
    {
    }

    public float GetSize()
    {
        return size;
    }

    public void SetSize(float value)
    {
        size = value;
    }

    public bool IsActive()
    {
        return active;
    }

    public void SetActive(bool value)
    {
        active = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public void DrawTip()
    {
        // Draws a filled marker at position, sized by GetSize and coloured with the HelperTipColor
        // from the app settings.
        AppContext.Current2.DrawFilled(position, GetSize(), PrintSession.GetAppSettings().HelperTipColor);
    }

    public uint GetFlags()
    {
        return flags;
    }

    public void SetFlags(uint value)
    {
        flags = value;
    }

    public uint GetMask()
    {
        return mask;
    }

    public void SetMask(uint value)
    {
        mask = value;
    }

    /// <summary>
    /// Returns the face count of AppContext.Current2, not a value stored on this tip.
    /// </summary>
    public int GetId()
    {
        return AppContext.Current2.GetFaceCount();
    }

    public bool HasFlag(uint value)
    {
        // Accepts values from flags up to, but not including, flags plus the face count; for
        // example, flags 100 with 5 faces gives 100..104. Since uint plus int widens to long, the
        // sum cannot wrap. A value in that range still matches only when the mask equals
        // DragLimits.Selected.
        if (value >= GetFlags() && value < GetFlags() + GetId())
        {
            return DragLimits.Selected == GetMask();
        }

        return false;
    }

    public void Reset()
    {
        ((IPickable)this).SetPick();
        // Runs after SetPick and draws the tip in gray, tagged with its flags value.
        AppContext.Current2.DrawFilledWithFlags(position, GetSize(), SkiaSharp.SKColors.Gray, GetFlags());
    }
}
