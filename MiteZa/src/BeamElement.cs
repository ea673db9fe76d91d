/// <summary>
/// Models a member spanning two existing beams, with each end placed by a 0 to 1 ratio along one
/// beam (FirstEdge with FirstRatio, SecondEdge with SecondRatio). Its endpoints therefore follow
/// those beams' nodes whenever the nodes move. Point queries, vertical offsetting, drawing,
/// picking, volume and tessellation all start from GetStartPoint and GetEndPoint and switch on
/// Shape, using the shared Prism mesh for Beam and Spiral for Cylinder. Select, Hover, Deselect and
/// ClearHover keep IsSelected and IsHovered in step with the model's selected and derived
/// connection lists. WriteProperties and ReadProperties persist the same eight values in the same
/// order.
/// </summary>
[FileType(MiteZa.io.FTypes.FBrace)]
public sealed class BeamElement : IPersistable, BaseElement, IPickable
{
    public System.Guid Id;

    public ShapeKind Shape;

    public ConnectionRole EndRelease;

    public float SectionWidth;

    public float SectionHeight;

    public Beam FirstEdge;

    public Beam SecondEdge;

    /// <summary>
    /// Fraction along FirstEdge from its start node (0) to its end node (1); ApplyOffset clamps it
    /// to that range, but the constructor stores whatever it is given.
    /// </summary>
    public float FirstRatio;

    public float SecondRatio;

    public bool IsSelected;

    public bool IsHovered;

    private uint flags;

    private uint mask;

    private System.Collections.Generic.List<int> connectedIds;


    // Constructor
    public BeamElement(Beam firstEdge, float firstRatio, Beam secondEdge, float secondRatio, float width, float height, ConnectionRole endRelease = ConnectionRole.Center)
    {
        Id = System.Guid.NewGuid();
        FirstEdge = firstEdge;
        SecondEdge = secondEdge;
        FirstRatio = firstRatio;
        SecondRatio = secondRatio;
        SectionWidth = width;
        SectionHeight = height;
        Shape = ShapeKind.Beam;
        EndRelease = endRelease;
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

    public System.Collections.Generic.List<int> GetConnectedIds()
    {
        return connectedIds;
    }

    public void SetConnectedIds(System.Collections.Generic.List<int> ids)
    {
        connectedIds = ids;
    }

    public Vector32 GetStartPoint()
    {
        Vector32 start = FirstEdge.StartNode.Position;
        Vector32 end = FirstEdge.EndNode.Position;
        // Linear interpolation along the edge: with start (0,0,0), end (10,0,0) and FirstRatio 0.3
        // the point is (3,0,0).
        Vector32 point = start + (end - FirstEdge.StartNode.Position) * FirstRatio;
        return point;
    }

    public Vector32 GetEndPoint()
    {
        Vector32 start = SecondEdge.StartNode.Position;
        Vector32 end = SecondEdge.EndNode.Position;
        Vector32 point = start + (end - SecondEdge.StartNode.Position) * SecondRatio;
        return point;
    }

    public System.Guid GetId2()
    {
        return Id;
    }

    // Creates a clone of this object
    public BeamElement Clone()
    {
        // MemberwiseClone copies every field, including flags, mask and both section sizes; the
        // edges are then cleared, so GetStartPoint, GetEndPoint and everything built on them throw
        // until FirstEdge and SecondEdge are assigned again.
        BeamElement clone = (BeamElement)MemberwiseClone();
        clone.Id = System.Guid.NewGuid();
        clone.FirstEdge = null;
        clone.SecondEdge = null;
        // The clone receives the same list object this element holds, not a copy, so a change made
        // through either element shows in both.
        clone.SetConnectedIds(GetConnectedIds());
        clone.IsSelected = false;
        clone.IsHovered = false;
        return clone;
    }

    // Property that returns the number of serialized properties
    public short PropertyCount
    {
        // Must equal the number of values WriteProperties writes: Id, Shape, EndRelease, both
        // section sizes, both ratios and the id list make eight.
        get { return 8; }
    }

    public void WriteProperties(DataWriter writer)
    {
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(Id);
        writer.Write((int)Shape);
        writer.Write((int)EndRelease);
        writer.Write(SectionWidth);
        writer.Write(SectionHeight);
        writer.Write(FirstRatio);
        writer.Write(SecondRatio);
        writer.Write(GetConnectedIds());
    }

    public void ReadProperties(ISettingsReader reader)
    {
        // Values are read in exactly the order WriteProperties writes them, so reordering either
        // method alone misaligns every later field; the edges are not stored and must be
        // reattached after loading.
        TypeRegistry.LoadDepth(reader);
        Id = reader.GetGuid();
        Shape = (ShapeKind)reader.GetInt();
        EndRelease = (ConnectionRole)reader.GetInt();
        SectionWidth = reader.GetFloat();
        SectionHeight = reader.GetFloat();
        FirstRatio = reader.GetFloat();
        SecondRatio = reader.GetFloat();
        SetConnectedIds(reader.GetIntList());
    }

    public void Select(StructureModel model)
    {
        IsSelected = true;
        // AddIfMissing keeps repeated Select calls from adding duplicates, and Hover then puts the
        // element into the derived list as well.
        CoreExtensions.AddIfMissing<BeamElement>(model.GetSelectedConnections(), this);
        Hover(model);
    }

    public void Hover(StructureModel model)
    {
        IsHovered = true;
        CoreExtensions.AddIfMissing<BeamElement>(model.GetDerivedConnections(), this);
    }

    public void Deselect(StructureModel model)
    {
        IsSelected = false;
        model.GetSelectedConnections().Remove(this);
        ClearHover(model);
    }

    public void ClearHover(StructureModel model)
    {
        // The element stays hovered while either beam it connects is selected, so deselecting the
        // element alone does not remove it from the derived list.
        bool flag = !FirstEdge.GetIsSelected() && !SecondEdge.GetIsSelected();
        if (flag)
        {
            IsHovered = false;
            model.GetDerivedConnections().Remove(this);
        }
    }

    public int GetSectionArea()
    {
        // Returns the face count of the shared Spiral mesh for Cylinder, of the Prism mesh for
        // Beam, and 0 for any other shape; GetId and HasFlag use this as the size of the pick
        // range.
        bool flag = Shape == ShapeKind.Cylinder;
        int result;
        if (flag)
        {
            result = AppContext.Spiral.GetFaceCount();
        }
        else
        {
            bool flag2 = Shape == ShapeKind.Beam;
            if (flag2)
            {
                result = AppContext.Prism.GetFaceCount();
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    public int GetSectionModulus()
    {
        // Follows the same shape switch as GetSectionArea but returns each mesh's adjacency count.
        bool flag = Shape == ShapeKind.Cylinder;
        int result;
        if (flag)
        {
            result = AppContext.Spiral.GetAdjacencyCount();
        }
        else
        {
            bool flag2 = Shape == ShapeKind.Beam;
            if (flag2)
            {
                result = AppContext.Prism.GetAdjacencyCount();
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    public bool GetIsSelected()
    {
        return IsSelected;
    }

    public void ClearStates(ref GumballFlags gumball)
    {
        gumball.ScaleEnabled = false;
        gumball.ScaleUniform = false;
        gumball.ScaleFree = false;
        gumball.Enabled = false;
        gumball.TranslateEnabled = false;
        gumball.LockAxes = false;
        gumball.ShowHandles = false;
        // Every other gumball mode is switched off unconditionally; rotation is turned off only
        // for EndRelease None and otherwise left as the caller set it.
        bool flag = EndRelease == ConnectionRole.None;
        if (flag)
        {
            gumball.RotateEnabled = false;
        }
    }

    public float ApplyOffset(float offset)
    {
        float num = GetMaxOffset();
        float num2 = GetMinOffset();
        // A positive offset is capped at GetMaxOffset and any other at GetMinOffset: with room of
        // 2 above and 3 below, an offset of 5 becomes 2 and -4 becomes -3.
        bool flag = offset > 0f;
        if (flag)
        {
            bool flag2 = num < offset;
            if (flag2)
            {
                offset = num;
            }
        }
        else
        {
            bool flag3 = num2 > offset;
            if (flag3)
            {
                offset = num2;
            }
        }

        // When clamping leaves no movement, the ratios are untouched and 0 is returned; this
        // covers an offset of 0 and an end that already sits at its beam's top or bottom.
        bool flag4 = offset == 0f;
        float result;
        if (flag4)
        {
            result = 0f;
        }
        else
        {
            // The raised point's height is mapped back onto the beam's vertical span as a ratio;
            // with a beam rising 10 and a point 4 above its start, the ratio becomes 0.4. A beam
            // whose start and end nodes share a height divides by zero here.
            Vector32 p = GetStartPoint() + new Vector32(0f, 0f, offset);
            FirstRatio = MathUtil.Clamp((p.Z - FirstEdge.StartNode.Position.Z) / (FirstEdge.EndNode.Position.Z - FirstEdge.StartNode.Position.Z), 0f, 1f);
            Vector32 p2 = GetEndPoint() + new Vector32(0f, 0f, offset);
            SecondRatio = MathUtil.Clamp((p2.Z - SecondEdge.StartNode.Position.Z) / (SecondEdge.EndNode.Position.Z - SecondEdge.StartNode.Position.Z), 0f, 1f);
            // Returns the offset actually applied after clamping, which can be smaller than the
            // one requested.
            result = offset;
        }

        return result;
    }

    public float GetMaxOffset()
    {
        float firstTop = System.Math.Max(FirstEdge.StartNode.Position.Z, FirstEdge.EndNode.Position.Z);
        float secondTop = System.Math.Max(SecondEdge.StartNode.Position.Z, SecondEdge.EndNode.Position.Z);
        // Upward room is the smaller of the two gaps to each beam's highest node, so both ends
        // stay on their beams: first top 10 with point at 6 gives 4, second top 8 with point at 7
        // gives 1, and 1 is returned.
        return System.Math.Min(firstTop - GetStartPoint().Z, secondTop - GetEndPoint().Z);
    }

    public float GetMinOffset()
    {
        float firstBottom = System.Math.Min(FirstEdge.StartNode.Position.Z, FirstEdge.EndNode.Position.Z);
        float secondBottom = System.Math.Min(SecondEdge.StartNode.Position.Z, SecondEdge.EndNode.Position.Z);
        // Mirrors GetMaxOffset: each gap to the lowest node is zero or negative, and Max picks the
        // one closest to zero.
        return System.Math.Max(firstBottom - GetStartPoint().Z, secondBottom - GetEndPoint().Z);
    }

    public bool CanDraw()
    {
        bool result;
        // Drawing and pick rendering are skipped whenever lattice mode is anything other than 0.
        if (StructureModel.GetLatticeMode() != 0)
        {
            result = false;
        }
        else
        {
            result = true;
        }

        return result;
    }

    public void Draw(SkiaSharp.SKColor color)
    {
        bool flag = CanDraw();
        if (flag)
        {
            // Only the Beam shape is drawn here; a Cylinder element draws nothing.
            bool flag2 = Shape == ShapeKind.Beam;
            if (flag2)
            {
                AppContext.Prism.DrawSegment(GetStartPoint(), GetEndPoint(), SectionWidth, SectionHeight, color);
            }
        }
    }

    public void Reset()
    {
        bool flag = CanDraw();
        if (flag)
        {
            ((IPickable)this).SetPick();
            bool flag2 = Shape == ShapeKind.Beam;
            if (flag2)
            {
                // Draws the same prism in the selection colour and passes GetFlags(), the same
                // value HasFlag later uses as the start of its range.
                AppContext.Prism.DrawSegmentFlags(GetStartPoint(), GetEndPoint(), SectionWidth, SectionHeight, PrintSession.GetAppSettings().SelectionColor, GetFlags());
            }
        }
    }

    public int GetId()
    {
        int id = GetSectionArea();
        return id;
    }

    public bool HasFlag(uint value)
    {
        // Matches a value in the half-open range from flags to flags plus the face count, and only
        // when the mask equals DragLimits.Selected: with flags 100 and 12 faces, values 100
        // through 111 match.
        bool flag = value >= GetFlags();
        bool result;
        if (flag)
        {
            bool flag2 = value < GetFlags() + GetId();
            if (flag2)
            {
                result = (DragLimits.Selected == GetMask());
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    public static void ComputeSectionLimits(Beam beam, out float width, out float height)
    {
        // Width is 60% of the beam's narrower end and height is 2.5 times that width: end widths
        // 10 and 8 give width 4.8 and height 12.
        float num = System.Math.Min(beam.StartWidth, beam.EndWidth);
        width = 0.6f * num;
        height = 2.5f * width;
    }

    public float GetVolume()
    {
        bool flag = Shape == ShapeKind.Beam;
        float result;
        if (flag)
        {
            // Uses only the horizontal length between the ends, so any rise is ignored: ends
            // (0,0,0) and (3,4,9) give length 5, and a 2 by 3 section gives 30.
            result = (GetStartPoint() - GetEndPoint()).Xy().Length() * SectionHeight * SectionWidth;
        }
        else
        {
            result = 0f;
        }

        return result;
    }

    public void Tessellate(Triangle[] triangles, Vector32[] vertices, ref int triangleIndex, ref int vertexIndex)
    {
        // Appends this element's mesh to the shared arrays and advances both indices past what it
        // writes; shapes other than Cylinder and Beam add nothing, and the Spiral call takes width
        // before the end point and height after it, unlike the Prism call.
        Vector32 start = GetStartPoint();
        Vector32 end = GetEndPoint();
        bool flag = Shape == ShapeKind.Cylinder;
        if (flag)
        {
            AppContext.Spiral.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref start, SectionWidth, ref end, SectionHeight);
        }
        else
        {
            bool flag2 = Shape == ShapeKind.Beam;
            if (flag2)
            {
                AppContext.Prism.UpdateVertices(triangles, vertices, ref triangleIndex, ref vertexIndex, ref start, ref end, SectionWidth, SectionHeight);
            }
        }
    }
}
