/// <summary>
/// Holds eight on/off flags for a gumball's transform, scale, handle and axis-lock features, and
/// persists them as an IPersistable. The flags move in groups: SetTransforms sets Enabled,
/// TranslateEnabled and RotateEnabled together, and SetScales sets the three scale flags.
/// ApplyTransformMode and ApplyPlaneMode set whole presets for a link or node kind. IntersectWith
/// combines two sets by keeping a flag only when both have it. ReadProperties and WriteProperties
/// use the same field order, which differs from the declaration order.
/// </summary>
[FileType(MiteZa.io.FTypes.FGumballOptions)]
public struct GumballFlags : IPersistable
{
    public bool Enabled;

    public bool TranslateEnabled;

    public bool RotateEnabled;

    public bool ScaleFree;

    public bool ScaleUniform;

    public bool ScaleEnabled;

    public bool ShowHandles;

    public bool LockAxes;



    /// <summary>
    /// transforms drives the three transform flags and scales drives the three scale flags; e.g.
    /// (true, false, false, true) sets only Enabled, TranslateEnabled, RotateEnabled and LockAxes.
    /// </summary>
    public GumballFlags(bool transforms, bool scales, bool showHandles, bool lockAxes)
    {
        this.Enabled = transforms;
        this.TranslateEnabled = transforms;
        this.RotateEnabled = transforms;
        this.ScaleEnabled = scales;
        this.ScaleUniform = scales;
        this.ScaleFree = scales;
        this.ShowHandles = showHandles;
        this.LockAxes = lockAxes;
    }

    /// <summary>
    /// Reads eight bools after the depth header, in the order WriteProperties writes them;
    /// reordering either side would swap fields such as ScaleUniform and ScaleFree.
    /// </summary>
    public void ReadProperties(ISettingsReader a)
    {
        TypeRegistry.LoadDepth(a);
        this.Enabled = a.GetBool();
        this.TranslateEnabled = a.GetBool();
        this.RotateEnabled = a.GetBool();
        this.ScaleEnabled = a.GetBool();
        this.ScaleUniform = a.GetBool();
        this.ScaleFree = a.GetBool();
        this.ShowHandles = a.GetBool();
        this.LockAxes = a.GetBool();
        _ = TypeRegistry.NestingDepth;
    }

    public void WriteProperties(DataWriter a)
    {
        // The header carries PropertyCount, 8, which matches the eight writes below.
        TypeRegistry.ApplyDepth(a, this.PropertyCount);
        a.Write(this.Enabled);
        a.Write(this.TranslateEnabled);
        a.Write(this.RotateEnabled);
        a.Write(this.ScaleEnabled);
        a.Write(this.ScaleUniform);
        a.Write(this.ScaleFree);
        a.Write(this.ShowHandles);
        a.Write(this.LockAxes);
    }

    public short PropertyCount
    {
        get
        {
            return 8;
        }
    }

    public void ApplyVersion(short a)
    {
    }

    /// <summary>
    /// Translation counts only when both the master Enabled flag and TranslateEnabled are set.
    /// </summary>
    public bool IsTranslateEnabled()
    {
        bool result;
        if (this.Enabled)
        {
            bool translateEnabled = this.TranslateEnabled;
            result = translateEnabled;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public bool IsRotateEnabled()
    {
        bool result;
        if (this.Enabled)
        {
            bool rotateEnabled = this.RotateEnabled;
            result = rotateEnabled;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Checks TranslateEnabled, not Enabled: with Enabled false and both other flags true,
    /// IsRotateEnabled is false but this returns true.
    /// </summary>
    public bool IsRotateAvailable()
    {
        bool result;
        if (this.TranslateEnabled)
        {
            bool rotateEnabled = this.RotateEnabled;
            result = rotateEnabled;
        }
        else
        {
            result = false;
        }
        return result;
    }


    public void SetAll(bool a)
    {
        this.SetScales(a);
        this.SetTransforms(a);
        this.LockAxes = a;
        this.ShowHandles = a;
    }

    /// <summary>
    /// Only clears flags that the other set lacks and never turns one on; e.g. an all-on set
    /// intersected with the Translation preset keeps just Enabled and TranslateEnabled.
    /// </summary>
    public void IntersectWith(GumballFlags a)
    {
        if (!a.Enabled)
        {
            this.Enabled = false;
        }
        if (!a.TranslateEnabled)
        {
            this.TranslateEnabled = false;
        }
        if (!a.RotateEnabled)
        {
            this.RotateEnabled = false;
        }
        if (!a.ScaleEnabled)
        {
            this.ScaleEnabled = false;
        }
        if (!a.ScaleUniform)
        {
            this.ScaleUniform = false;
        }
        if (!a.ScaleFree)
        {
            this.ScaleFree = false;
        }
        if (!a.LockAxes)
        {
            this.LockAxes = false;
        }
        if (!a.ShowHandles)
        {
            this.ShowHandles = false;
        }
    }

    public void ApplyTransformMode(LinkKind a)
    {
        // Translation turns on only Enabled and TranslateEnabled; Locked clears all eight flags;
        // Free, Linked and Grouped turn on just the three transform flags; any other kind leaves
        // the flags unchanged.
        switch (a)
        {
            case LinkKind.Translation:
                this.SetTransforms(false);
                this.Enabled = true;
                this.TranslateEnabled = true;
                this.SetScales(false);
                this.LockAxes = false;
                this.ShowHandles = false;
                break;
            case LinkKind.Locked:
                this.SetTransforms(false);
                this.SetScales(false);
                this.LockAxes = false;
                this.ShowHandles = false;
                break;
            case LinkKind.Free:
            case LinkKind.Linked:
            case LinkKind.Grouped:
                this.SetTransforms(true);
                this.SetScales(false);
                this.LockAxes = false;
                this.ShowHandles = false;
                break;
            default:
                return;
        }
    }

    public void ApplyPlaneMode(NodeKind2 a)
    {
        // Plane allows translation without rotation; vertex and point kinds lock axes and show
        // handles with no transforms; axis, edge and face kinds allow transforms and show handles;
        // any other kind changes nothing.
        switch (a)
        {
            case NodeKind2.Plane:
                this.SetTransforms(true);
                this.RotateEnabled = false;
                this.SetScales(false);
                this.LockAxes = false;
                this.ShowHandles = false;
                break;
            default:
                if (a == NodeKind2.Vertex || a == NodeKind2.Point)
                {
                    this.SetTransforms(false);
                    this.SetScales(false);
                    this.LockAxes = true;
                    this.ShowHandles = true;
                    return;
                }
                if (a == NodeKind2.Axis || a == NodeKind2.Edge || a == NodeKind2.Face)
                {
                    this.SetTransforms(true);
                    this.SetScales(false);
                    this.LockAxes = false;
                    this.ShowHandles = true;
                }
                break;
        }
    }

    /// <summary>
    /// Shows or hides every handle of the gumball.
    /// </summary>
    public void SetVisible(bool a)
    {
        // Goes through SetAll, so all eight flags change, including the transform and scale flags.
        this.SetAll(a);
    }

    /// <summary>
    /// The uniform scale handle (ShowHandles).
    /// </summary>
    public void SetScalable(bool a)
    {
        this.ShowHandles = a;
    }

    /// <summary>
    /// Same flag as ShowHandles, so writing it equals calling SetScalable.
    /// </summary>
    public bool ShowScale
    {
        get
        {
            return this.ShowHandles;
        }
        set
        {
            this.ShowHandles = value;
        }
    }

    /// <summary>
    /// The three rotation discs (the flags SetScales sets).
    /// </summary>
    public void SetRotation(bool a)
    {
        this.SetScales(a);
    }

    /// <summary>
    /// Reads true when any of the three scale flags is set, e.g. only ScaleFree on; setting it
    /// writes all three.
    /// </summary>
    public bool ShowRotation
    {
        get
        {
            return this.ScaleEnabled || this.ScaleUniform || this.ScaleFree;
        }
        set
        {
            this.SetScales(value);
        }
    }

    public void SetTransforms(bool a)
    {
        this.TranslateEnabled = a;
        this.RotateEnabled = a;
        this.Enabled = a;
    }

    public void SetScales(bool a)
    {
        this.ScaleUniform = a;
        this.ScaleFree = a;
        this.ScaleEnabled = a;
    }
}
