/*
 * Holds one support tip on a model: a local origin and direction, a point type, enabled state,
 * identity and index, plus scratch geometry that Reset clears. UpdateWorldPosition maps the local
 * pair through a mesh into WorldPosition and WorldDirection, which ValidatePosition, drawing and
 * picking then read. WriteProperties and ReadProperties exchange ten values in one fixed order.
 * Tip and display colors come from the point type or the color code.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using System;
using System.Collections.Generic;

[FileType(MiteZa.io.FTypes.FSPoint)]
public sealed class SupportPoint : IPersistable, IPickable {
    public Vector32 Origin;
    public Vector32 Direction;
    private string _label;
    public LineStyle PointType;
    public bool IsEnabled;
    public Guid Id;
    public int Index;
    public int Revision;
    public ColorCode ColorCode;
    public List<int> Indices;
    public StlModel Document;
    public Vector32 WorldPosition;
    public Vector32 WorldDirection;
    public bool IsCollapsed;
    public bool HasChildren;
    public bool IsHighlighted;
    public bool IsLocked;
    public bool IsHidden;
    public bool IsMirrored;
    public SupportPoint Parent;
    public SupportPoint Neighbor;
    public List<BoundaryPointInfo> Segments;
    public List<BraceLink> Links;
    public List<Vector32> Samples;
    public Vector32 ReflectedTip;
    public Vector32 BasePosition;
    public Vector32 BendPoint;
    public Vector32 TouchPoint;
    public Vector32 TargetTip;
    public Beam BeamInfo;
    private uint _flags;
    private uint _mask;
    public List<SupportPoint> CloneChildren = new List<SupportPoint>();
    public List<SupportPoint> Ancestors = new List<SupportPoint>();
    public float Scale = 0.7f;
    /// <summary>
    /// ShaftEnd and StartPosition both alias ReflectedTip, and ShaftSource aliases BasePosition, so
    /// a write through any of them changes the backing field seen by the others.
    /// </summary>
    public ref Vector32 ShaftEnd => ref ReflectedTip;
    public ref Vector32 StartPosition => ref ReflectedTip;
    public ref Vector32 ShaftSource => ref BasePosition;
    public ref Vector32 ShaftBase => ref TouchPoint;
    public Vector32 Position => WorldPosition;
    public Beam MainBeam { get => BeamInfo; set => BeamInfo = value; }

    /// <summary>
    /// World position and direction start as Zero until UpdateWorldPosition runs; Scale is taken
    /// from the first entry of the support model's GetShapes list when one exists, otherwise it stays
    /// 0.7.
    /// </summary>
    public SupportPoint(StlModel a, Vector32 d, Vector32 o, LineStyle t, Guid w, int @as,
        List<int> by)
    {
        Document = a;
        Origin = d;
        Direction = o;
        WorldPosition = Vector32.Zero;
        WorldDirection = Vector32.Zero;
        PointType = t;
        Indices = by;
        IsCollapsed = false;
        BasePosition = default;
        IsEnabled = true;
        Id = w;
        Index = @as;
        Samples = new List<Vector32>();
        if (a.supportModel != null)
        {
            if (a.supportModel.GetShapes() != null && a.supportModel.GetShapes().Count > 0)
            {
                Scale = a.supportModel.GetShapes()[0].Scale;
            }
        }
    }

    /// <summary>
    /// Leaves fields at their defaults apart from Scale, CloneChildren and Ancestors, which have
    /// initializers; Samples and Indices stay null until assigned.
    /// </summary>
    public SupportPoint()
    {
    }

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string a)
    {
        _label = a;
    }

    public short PropertyCount => 10;

    public void WriteProperties(DataWriter a)
    {
        // The depth record goes first, then ten values whose order ReadProperties must match one
        // for one.
        TypeRegistry.ApplyDepth(a, PropertyCount);
        a.Write(Origin);
        a.Write(Direction);
        a.Write(GetLabel());
        a.Write((int)PointType);
        a.Write(IsEnabled);
        a.Write(Id);
        // A constant zero fills this slot; ReadProperties reads it back at the same position and
        // discards it.
        a.Write(0);
        a.Write(Index);
        a.Write(Revision);
        a.Write(Indices);
    }

    public void ReadProperties(ISettingsReader a)
    {
        TypeRegistry.LoadDepth(a);
        Origin = a.GetPoint();
        Direction = a.GetPoint();
        SetLabel(a.GetText());
        PointType = (LineStyle)a.GetInt();
        IsEnabled = a.GetBool();
        Id = a.GetGuid();
        a.GetInt();
        Index = a.GetInt();
        Revision = a.GetInt();
        // Indices are read only when TypeRegistry.NestingDepth is nonzero; otherwise the field
        // keeps whatever it held before.
        if (TypeRegistry.NestingDepth != 0)
        {
            Indices = a.GetIntList();
        }
    }

    /// <summary>
    /// Configures the support point for a specific diameter when needed
    /// </summary>
    public void Reset(float a, float d, SupportProfile o)
    {
        Scale = a;
        IsCollapsed = false;
        IsHighlighted = false;
        HasChildren = false;
        Parent = null;
        Neighbor = null;
        Segments = null;
        Links = null;
        Samples = new List<Vector32>();
        IsLocked = false;
        IsHidden = false;
        // Reflected and base positions are recomputed only when a profile is given; CloneFor
        // passes null, so a clone keeps the copied values. WorldDirection and WorldPosition are
        // passed by ref, so the call may also change them.
        if (o != null)
        {
            ReflectedTip = GeometryFilters.ReflectDirection(ref WorldDirection, ref WorldPosition, d, false, 0f);
            BasePosition = ReflectedTip;
        }

        CloneChildren = new List<SupportPoint>();
        IsMirrored = false;
        Ancestors = new List<SupportPoint>();
    }

    public SupportPoint CloneFor(StlModel a)
    {
        // MemberwiseClone is shallow, so Reset below gives the clone fresh Samples, CloneChildren
        // and Ancestors and clears Parent, Neighbor, Segments and Links; Indices and BeamInfo stay
        // shared with the source.
        SupportPoint clone = (SupportPoint)MemberwiseClone();
        clone.Document = a;
        // Passing the current Scale keeps it unchanged, and the 1f is unused because the profile
        // is null.
        clone.Reset(Scale, 1f, null);
        return clone;
    }

    public void ValidatePosition(Machine a)
    {
        // Each axis is checked against ten times the machine size on that axis; with SizeX 200, an
        // |X| above 2000 disables the point and logs the position. A point within the limits is
        // left as it was, not re-enabled.
        if (Math.Abs(WorldPosition.X) > 10f * a.SizeX || Math.Abs(WorldPosition.Y) > 10f * a.SizeY ||
            Math.Abs(WorldPosition.Z) > 10f * a.SizeZ)
        {
            IsEnabled = false;
            DebugDraw.LogDebugOutput(StringPool.GetString(313572096) + WorldPosition);
        }
    }

    public void SetColorCode(ColorCode a)
    {
        // Setting a code also disables the point, because GetDisplayColor consults ColorCode only
        // when IsEnabled is false.
        IsEnabled = false;
        ColorCode = a;
    }

    public bool IsFixedType()
    {
        if (PointType == (LineStyle)2)
        {
            return true;
        }

        return PointType == 0;
    }

    public void UpdateWorldPosition(FoldableMesh a)
    {
        // Origin is mapped as a point and Direction through the mesh's normal transform; the world
        // fields stay at their previous values until this runs.
        WorldPosition = a.TransformToWorld(Origin);
        WorldDirection = a.TransformNormal(Direction);
    }

    public void DrawTip()
    {
        AppContext.Current2.DrawFilled(
                this.WorldPosition, this.Scale, this.GetTipColor());
    }

    public SkiaSharp.SKColor GetTipColor()
    {
        SkiaSharp.SKColor Color = PrintSession.GetAppSettings().HelperTipColor;
        // Without per-type coloring every tip uses HelperTipColor. With it, types 0, 2 and 4, 1
        // and 5, 6, and 7 get their own colors, and any other type, such as 3, keeps the helper
        // color.
        if (PrintSession.GetAppSettings().SupportTipColorsByPointType)
        {
            if (PointType == 0)
            {
                Color = PrintSession.GetAppSettings().ZMinimaColor;
            }
            else if (PointType == (LineStyle)2 || PointType == (LineStyle)4)
            {
                Color = PrintSession.GetAppSettings().SupportedCreaseColor;
            }
            else if (PointType == (LineStyle)1 || PointType == (LineStyle)5)
            {
                Color = SkiaSharp.SKColors.Red;
            }
            else if (PointType == (LineStyle)6)
            {
                Color = SkiaSharp.SKColors.Orange;
            }
            else if (PointType == (LineStyle)7)
            {
                Color = SkiaSharp.SKColors.LightBlue;
            }
        }

        return Color;
    }

    public uint GetFlags()
    {
        return _flags;
    }

    public void SetFlags(uint flags)
    {
        _flags = flags;
    }

    public uint GetMask()
    {
        return _mask;
    }

    public void SetMask(uint mask)
    {
        _mask = mask;
    }

    public int GetId()
    {
        // Returns the current face count of AppContext.Current2, not a value stored in this point;
        // HasFlag uses it as the width of the flag range.
        return AppContext.Current2.GetFaceCount();
    }

    public bool HasFlag(uint segment)
    {
        // True only when segment lies in [flags, flags + face count) and the mask equals
        // DragLimits.Selected; with flags 100 and 8 faces, 100 to 107 match. uint plus int is
        // computed as long, so the upper bound cannot wrap.
        if (segment >= GetFlags() &&
            segment < GetFlags() + GetId())
        {
            return (GetMask() == DragLimits.Selected);
        }

        return false;
    }

    public void Reset()
    {
        // Draws the tip in gray, tagged with its flag value for picking, and skips points above
        // the slice range.
        if (!PrintSession.IsAboveSliceRange(WorldPosition))
        {
            ((IPickable)this).SetPick();
            AppContext.Current2.DrawFilledWithFlags(WorldPosition, Scale, SkiaSharp.SKColors.Gray,
                this.GetFlags());
        }
    }

    public SkiaSharp.SKColor GetDisplayColor()
    {
        // An enabled point is green whatever its code; a disabled point maps codes 0 to 15 to
        // fixed colors and any other code to black.
        if (IsEnabled)
        {
            return SkiaSharp.SKColors.Green;
        }

        if (ColorCode == 0)
        {
            return SkiaSharp.SKColors.Gray;
        }

        if (ColorCode == (ColorCode)1)
        {
            return SkiaSharp.SKColors.Red;
        }

        if (ColorCode == (ColorCode)2)
        {
            return SkiaSharp.SKColors.Magenta;
        }

        if (ColorCode == (ColorCode)3)
        {
            return SkiaSharp.SKColors.LightPink;
        }

        if (ColorCode == (ColorCode)4)
        {
            return SkiaSharp.SKColors.Purple;
        }

        if (ColorCode == (ColorCode)5)
        {
            return SkiaSharp.SKColors.Brown;
        }

        if (ColorCode == (ColorCode)6)
        {
            return SkiaSharp.SKColors.LightBlue;
        }

        if (ColorCode == (ColorCode)7)
        {
            return SkiaSharp.SKColors.DarkBlue;
        }

        if (ColorCode == (ColorCode)8)
        {
            return SkiaSharp.SKColors.DarkOliveGreen;
        }

        if (ColorCode == (ColorCode)9)
        {
            return SkiaSharp.SKColors.Yellow;
        }

        if (ColorCode == (ColorCode)10)
        {
            return SkiaSharp.SKColors.YellowGreen;
        }

        if (ColorCode == (ColorCode)11)
        {
            return SkiaSharp.SKColors.Orange;
        }

        if (ColorCode == (ColorCode)12)
        {
            return SkiaSharp.SKColors.Aqua;
        }

        if (ColorCode == (ColorCode)13)
        {
            return SkiaSharp.SKColors.GreenYellow;
        }

        if (ColorCode == (ColorCode)14)
        {
            return SkiaSharp.SKColors.White;
        }

        if (ColorCode == (ColorCode)15)
        {
            return SkiaSharp.SKColors.Indigo;
        }

        return SkiaSharp.SKColors.Black;
    }
}
