/// <summary>
/// Mutable holder for a slice view's state: a name, a visibility flag, the current slice and
/// support indices, and a list of PrintJobSettings. Each property reads or writes its backing field
/// directly, with no null checks and no check that either index lies within the list, so callers
/// must keep them consistent with each other.
/// </summary>
internal sealed class SliceState
{
    private string sliceName;

    private bool isVisible;

    private int currentSliceIndex;

    private int currentSupportIndex;

    private System.Collections.Generic.List<PrintJobSettings> sliceList;

    public string Name
    {
        get
        {
            return sliceName;
        }

        set
        {
            sliceName = value;
        }
    }

    public bool visible
    {
        get
        {
            return isVisible;
        }

        set
        {
            isVisible = value;
        }
    }

    public int current_slice
    {
        get
        {
            return currentSliceIndex;
        }

        set
        {
            currentSliceIndex = value;
        }
    }

    public int current_support
    {
        get
        {
            return currentSupportIndex;
        }

        set
        {
            currentSupportIndex = value;
        }
    }

    public System.Collections.Generic.List<PrintJobSettings> slice
    {
        get
        {
            return sliceList;
        }

        set
        {
            sliceList = value;
        }
    }
}
