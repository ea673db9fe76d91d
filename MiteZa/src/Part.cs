/*
 * Holds a named group of FoldableMesh children together with an Id, a visibility flag, a
 * placement, a print profile id and a print template, and passes most operations on to each child
 * in turn. WriteProperties and ReadProperties persist seven values in one fixed order.
 * ShowForLayer and HideForLayer select children by layer flag and keep the pinned and stale flags
 * in step with that selection. The layer queries read a face centroid or normal from the first
 * child that carries the layer, and GetVariables reports the first child's displayed transform and
 * whether the part uses the session's material print profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

/// <summary>
/// Part is persisted with the FObject file type and offers its transform and print-profile state as
/// variables through IVariableProvider.
/// </summary>
[FileType(MiteZa.io.FTypes.FObject)]
public class Part : IPersistable, IVariableProvider
{
    private Guid _id;
    private string _name;
    private List<FoldableMesh> _models;
    private Vector32 _placement;
    /// <summary>
    /// Set by ShowForLayer only for a non-zero layer, and cleared by HideForLayer and Clone.
    /// </summary>
    private bool _isPinned;
    /// <summary>
    /// ShowForLayer sets this for any layer, including zero, while HideForLayer and Clone clear it.
    /// </summary>
    private bool _isStale;
    private bool _visible = true;

    /// <summary>
    /// Guid.Empty means no profile is assigned, and GetVariables never treats an empty id as
    /// matching the active profile.
    /// </summary>
    private Guid _printProfileId = Guid.Empty;
    private string _printTemplate = string.Empty;

    /// <summary>
    /// Leaves Id, Name and the child list unset, so the list stays null until SetChildren or
    /// ReadProperties assigns it; only ToChildList, TotalNameLength and GetVariables check for
    /// null.
    /// </summary>
    public Part()
    {
        SetPlacement(Vector32.Zero);

        IsVisible = true;
    }

    /// <summary>
    /// Gets a fresh Id and an empty child list, so the part can be iterated at once.
    /// </summary>
    public Part(string name)
    {
        Id = Guid.NewGuid(); // neue ID bei Erstellung
        Name = name;

        IsVisible = true;
        SetIsStale(false);

        SetChildren(new List<FoldableMesh>());

        SetPlacement(Vector32.Zero);
    }

    [LocalizedKey("PartId")]
    public Guid Id { get => _id; set => _id = value; }

    [LocalizedKey("Name")]
    public string Name { get => _name; set => _name = value; }

    [LocalizedKey("Visible")]
    public bool IsVisible
    {
        get => _visible;
        // Every assignment publishes a ShapeChangedEvent, even when the value does not change and
        // even when ReadProperties sets it during loading.
        set
        {
            _visible = value;
            MessageBus.GetInstance().Publish(new ShapeChangedEvent());
        }
    }

    /// <summary>
    /// Returns the list itself rather than a copy, so callers that add or clear items change this
    /// part directly.
    /// </summary>
    public List<FoldableMesh> GetChildren()
    {
        return _models;
    }

    public void SetChildren(List<FoldableMesh> src)
    {
        _models = src;
    }

    public Vector32 GetPlacement()
    {
        return _placement;
    }

    public void SetPlacement(Vector32 src)
    {
        _placement = src;
    }

    [LocalizedKey("PartPrintProfileId")]
    public Guid PrintProfileId { get => _printProfileId; set => _printProfileId = value; }

    public string GetPrintTemplate()
    {
        return _printTemplate;
    }

    public void SetPrintTemplate(string src)
    {
        _printTemplate = src;
    }

    /// <summary>
    /// Must equal the number of values WriteProperties writes, which is seven here; subclasses that
    /// write more values override this count.
    /// </summary>
    public virtual short PropertyCount => 7;

    /// <summary>
    /// The write order must match ReadProperties exactly, because the reader takes the values back
    /// by position with no field names.
    /// </summary>
    public virtual void WriteProperties(DataWriter serializer)
    {
        TypeRegistry.ApplyDepth(serializer, this.PropertyCount);
        serializer.Write(this.Id);
        serializer.Write(this.Name);
        serializer.Write(this.IsVisible);
        serializer.Write<FoldableMesh>(this.GetChildren());
        serializer.Write(this.GetPlacement());
        serializer.Write(this.PrintProfileId);
        serializer.Write(this.GetPrintTemplate());
    }

    /// <summary>
    /// Reads the values in the same order WriteProperties wrote them: id, name, visibility,
    /// children, placement, profile id, template.
    /// </summary>
    public virtual void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        this.Id = reader.GetGuid();
        this.Name = reader.GetText();
        this.IsVisible = reader.GetBool();
        this.SetChildren(reader.GetObjectList<FoldableMesh>());
        this.SetPlacement(reader.GetPoint());
        this.PrintProfileId = reader.GetGuid();
        this.SetPrintTemplate(reader.GetText());
    }

    public bool GetIsPinned()
    {
        return _isPinned;
    }

    public void SetIsPinned(bool src)
    {
        _isPinned = src;
    }

    public bool GetIsStale()
    {
        return _isStale;
    }

    public void SetIsStale(bool src)
    {
        _isStale = src;
    }

    public Part Clone()
    {
        return CreateClone();
    }

    /// <summary>
    /// MemberwiseClone copies every field, so the new child list assigned next is what keeps the
    /// clone from sharing children with the original.
    /// </summary>
    protected virtual Part CreateClone()
    {
        var cloned = (Part)MemberwiseClone();
        cloned.SetChildren(new List<FoldableMesh>());
        cloned.SetIsPinned(false);
        cloned.SetIsStale(false);
        // The clone gets a fresh Id so that it is not mistaken for the original part.
        cloned.Id = Guid.NewGuid();

        // Each child is cloned on its own, so transforming the copy leaves the original's meshes
        // unchanged.
        foreach (var element in GetChildren())
        {
            cloned.GetChildren().Add(element.Clone());
        }

        return cloned;
    }

    public virtual long GetMemoryUsage()
    {
        long sumSize = 0L;
        foreach (var element in GetChildren())
        {
            sumSize += element.GetMemoryUsage();
        }
        return sumSize;
    }

    public virtual void ApplyDefaultBorder()
    {
        foreach (var element in GetChildren())
        {
            element.Gumball = new GumballFlags(true, true, false, false);
        }
    }

    /// <summary>
    /// Returns a new list built from the current children, or an empty list when none is set, so
    /// the caller can change it without touching this part.
    /// </summary>
    public virtual List<FoldableMesh> ToChildList()
    {
        if (GetChildren() == null)
        {
            return new List<FoldableMesh>();
        }
        return GetChildren().ToList();
    }

    /// <summary>
    /// Adds up the triangle array length of every child; children with 12 and 8 triangles give 20,
    /// and a null or empty list gives 0.
    /// </summary>
    public int TotalNameLength()
    {
        if (GetChildren() == null || GetChildren().Count == 0)
        {
            return 0;
        }
        return GetChildren().Sum(element => element.GetTriangles().Length);
    }

    /// <summary>
    /// Adds up the vertex array length of every child, with no null check on the child list.
    /// </summary>
    public int TotalAltNameLength()
    {
        return GetChildren().Sum(element => element.GetVertices().Length);
    }

    /// <summary>
    /// Layer 0 selects every child, and any other layer selects only children flagged with it. For
    /// example, ShowForLayer(0) selects all children and leaves pinned false but stale true.
    /// </summary>
    public virtual void ShowForLayer(uint layer)
    {
        SetIsPinned(layer != 0u);
        SetIsStale(true);
        foreach (var element in GetChildren())
        {
            if (layer == 0u)
            {
                element.Select();
            }
            else if (element.HasFlag(layer))
            {
                element.Select();
            }
        }
    }

    /// <summary>
    /// Layer 0 deselects everything and clears both flags at once. Any other layer deselects only
    /// the matching children and clears the flags only when no child is still selected.
    /// </summary>
    public virtual void HideForLayer(uint layer)
    {
        if (layer == 0u)
        {
            SetIsPinned(false);
            SetIsStale(false);
            foreach (var element in GetChildren())
            {
                element.Deselect();
            }
        }
        else
        {
            foreach (var element in GetChildren())
            {
                if (element.HasFlag(layer))
                {
                    element.Deselect();
                }
            }
            if (GetChildren().Count(element => element.IsSelected()) == 0)
            {
                SetIsPinned(false);
                SetIsStale(false);
            }
        }
    }

    /// <summary>
    /// Returns true at the first child that both carries the layer and is selected, and false for
    /// an empty list.
    /// </summary>
    public virtual bool IsAnySelected(uint layer)
    {
        foreach (var element in GetChildren())
        {
            if (element.HasFlag(layer))
            {
                if (element.IsSelected())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only checks whether some child carries the layer flag, whether or not it is selected.
    /// </summary>
    public virtual bool ContainsLayer(uint layer)
    {
        foreach (var element in GetChildren())
        {
            if (element.HasFlag(layer))
            {
                return true;
            }
        }
        return false;
    }

    public virtual Vector32 GetAggregateBounds()
    {
        // Selected children take precedence: the result is the mean of their bounds centers, e.g.
        // centers at x = 0 and x = 10 give x = 5. With no selection all children are averaged, and
        // with no children the result is Zero.
        if (GetChildren().Where(element => element.IsSelected()).Count() > 0)
        {
            // The selected filter runs again for each axis, so each average sees the same set only
            // if the selection does not change in between.
            float x = GetChildren().Where(element => element.IsSelected()).Average(element => element.GetBoundsCenter().VectorX);
            float y = GetChildren().Where(element => element.IsSelected()).Average(element => element.GetBoundsCenter().VectorY);
            float z = GetChildren().Where(element => element.IsSelected()).Average(element => element.GetBoundsCenter().Z);
            return new Vector32(x, y, z);
        }
        if (GetChildren().Count > 0)
        {
            float x = GetChildren().Average(element => element.GetBoundsCenter().VectorX);
            float y = GetChildren().Average(element => element.GetBoundsCenter().VectorY);
            float z = GetChildren().Average(element => element.GetBoundsCenter().Z);
            return new Vector32(x, y, z);
        }
        return Vector32.Zero;
    }

    public virtual void RotateChildren(float x, float y, float z, Vector32 pivot)
    {
        foreach (var element in GetChildren())
        {
            element.ApplyRotation(x, y, z, pivot, false);
        }
    }

    public virtual void RotateChildren(Vector32 first, Vector32 second, Vector32 third)
    {
        foreach (var element in GetChildren())
        {
            element.ApplyRotation(first, second, third, false);
        }
    }

    /// <summary>
    /// Scales each child about the pivot and returns the pivot unchanged.
    /// </summary>
    public virtual Vector32 TransformChildren(float x, float y, float z, Vector32 pivot)
    {
        foreach (var element in GetChildren())
        {
            element.ScaleBy(x, y, z, pivot);
        }
        return pivot;
    }

    /// <summary>
    /// Moves each child by the given offsets through TranslateBy, so passing zeros leaves the
    /// children where they are.
    /// </summary>
    public virtual void ScaleChildren(float x, float y, float z)
    {
        foreach (var element in GetChildren())
        {
            element.TranslateBy(x, y, z);
        }
    }

    public virtual void ScaleChildren(Vector32 src)
    {
        ScaleChildren(src.VectorX, src.VectorY, src.Z);
    }

    /// <summary>
    /// Does the same per-child TranslateBy call as the float overload of ScaleChildren.
    /// </summary>
    public virtual void ResizeChildren(float x, float y, float z)
    {
        foreach (var element in GetChildren())
        {
            element.TranslateBy(x, y, z);
        }
    }

    /// <summary>
    /// Does nothing here; derived parts can override it to run code after loading.
    /// </summary>
    public virtual void OnAfterLoad()
    {
    }

    public virtual void OnContextChanged(Matrix42 matrix, bool flag)
    {
    }

    public void RefreshChildren()
    {
        foreach (var element in GetChildren())
        {
            element.ResetTransforms();
        }
    }

    /// <summary>
    /// Returns true only when every child reports IsTransformed, so a part with no children counts
    /// as ready.
    /// </summary>
    public virtual bool AllChildrenReady()
    {
        foreach (var element in GetChildren())
        {
            if (!element.IsTransformed())
            {
                return false;
            }
        }
        return true;
    }

    public List<Triangle2> CollectPrimitives(int faceIndex, float tolerance, bool flag, List<List<IndexPair>> regions)
    {
        // The same regions list is passed to every child, so anything a child adds to it is
        // visible to the children after it.
        List<Triangle2> result = new List<Triangle2>();
        foreach (var element in GetChildren())
        {
            // Each child's region is appended to result, so all children's regions are returned;
            // every child's triangles are stamped with this part's Id.
            var region = element.CollectFaceRegion(faceIndex, SKColors.Gray, Id, tolerance, flag, regions);
            foreach (var triangle in region)
            {
                triangle.SetGroupId(Id);
            }
            result.AddRange(region);
        }
        return result;
    }

    /// <summary>
    /// Only the first child carrying the layer is used, and the layer value is turned into that
    /// child's own face index before the centroid is read.
    /// </summary>
    public virtual Vector32 FindLocation(uint layer, bool world)
    {
        foreach (var element in GetChildren())
        {
            if (!element.HasFlag(layer))
            {
                continue;
            }
            int index = element.ToLocalIndex(layer);
            if (world)
            {
                return element.TransformToWorld(element.GetFaceCentroid(index));
            }
            return element.GetFaceCentroid(index);
        }
        // With no matching child the result is the default vector, not Zero.
        return default(Vector32);
    }

    public virtual Vector32 FindAnchor(uint layer, bool world)
    {
        foreach (var element in GetChildren())
        {
            if (!element.HasFlag(layer))
            {
                continue;
            }
            int index = element.ToLocalIndex(layer);
            if (world)
            {
                // TransformNormal is used here instead of TransformToWorld because this value is a
                // direction, not a position.
                return element.TransformNormal(element.GetTriangleNormal(index));
            }
            return element.GetTriangleNormal(index);
        }
        return default(Vector32);
    }

    /// <summary>
    /// Builds a world-space point and normal from the first matching child's face, then hands them
    /// to GeometryMath.RayLineIntersection with the given range.
    /// </summary>
    public virtual Vector32 GetBoundsForLayer(uint layer, ValueRange range)
    {
        foreach (var element in GetChildren())
        {
            if (!element.HasFlag(layer))
            {
                continue;
            }
            int index = element.ToLocalIndex(layer);
            Vector32 location = element.TransformToWorld(element.GetFaceCentroid(index));
            Vector32 anchor = element.TransformNormal(element.GetTriangleNormal(index));
            return GeometryMath.RayLineIntersection(range, anchor, location);
        }
        return default(Vector32);
    }

    /// <summary>
    /// Calls Draw on each child with null for all three arguments.
    /// </summary>
    public virtual void RelayoutChildren()
    {
        foreach (var element in GetChildren())
        {
            element.Draw(null, null, null);
        }
    }

    public virtual void Reset()
    {
        foreach (var element in GetChildren())
        {
            element.Reset();
        }
    }

    /// <summary>
    /// Children are applied directly on the UI thread; on any other thread they are queued through
    /// GlHelper.Enqueue.
    /// </summary>
    public virtual void RemoveUnused()
    {
        foreach (var element in GetChildren())
        {
            if (AppBootstrap.IsOnUiThread())
            {
                element.Apply();
            }
            else
            {
                GlHelper.Enqueue(element);
            }
        }
    }

    /// <summary>
    /// Every child is queued before the list is cleared, because clearing first would leave nothing
    /// to queue.
    /// </summary>
    public virtual void ClearChildren()
    {
        foreach (var element in GetChildren())
        {
            GlHelper.Enqueue(element);
        }
        GetChildren().Clear();
    }

    /// <summary>
    /// Adds up child volumes; each child runs ComputeVolume before GetVolume so that the value it
    /// returns is current.
    /// </summary>
    public virtual float GetTotalWidth()
    {
        float SumVolume = 0f;
        foreach (var element in GetChildren())
        {
            element.ComputeVolume();
            SumVolume += element.GetVolume();
        }
        return SumVolume;
    }

    /// <summary>
    /// Adds up child surface areas, running ComputeSurfaceArea before each read in the same way as
    /// GetTotalWidth.
    /// </summary>
    public virtual float GetTotalHeight()
    {
        float SumArea = 0f;
        foreach (var element in GetChildren())
        {
            element.ComputeSurfaceArea();
            SumArea += element.GetSurfaceArea();
        }
        return SumArea;
    }

    /// <summary>
    /// Always returns ten entries in a fixed order: three translation values, three scale values,
    /// three Euler rotation values, then the profile flag. The transform comes from the first
    /// child, or Matrix42.Identity when the list is null or empty.
    /// </summary>
    public virtual List<ConfigEntry> GetVariables()
    {
        List<ConfigEntry> variables = new List<ConfigEntry>();
        Matrix42 transform = Matrix42.Identity;
        if (GetChildren() != null)
        {
            if (GetChildren().Count > 0)
            {
                transform = GetChildren().First().GetDisplayedTransform(false);
            }
        }

        Vector32 vector = transform.GetTranslation();
        variables.Add(new ScalarParameter2(StringPool.GetString(313620576), vector.VectorX));
        variables.Add(new ScalarParameter2(StringPool.GetString(313620555), vector.VectorY));
        variables.Add(new ScalarParameter2(StringPool.GetString(313620530), vector.Z));

        vector = transform.GetScale();
        variables.Add(new ScalarParameter2(StringPool.GetString(313620509), vector.VectorX));
        variables.Add(new ScalarParameter2(StringPool.GetString(313620490), vector.VectorY));
        variables.Add(new ScalarParameter2(StringPool.GetString(313620731), vector.Z));

        Vector32 rotation = transform.GetRotation(true).ToEulerAngles();
        variables.Add(new ScalarParameter2(StringPool.GetString(313620712), rotation.VectorX));
        variables.Add(new ScalarParameter2(StringPool.GetString(313620689), rotation.VectorY));
        variables.Add(new ScalarParameter2(StringPool.GetString(313620662), rotation.Z));

        // The flag is 1 only when a session material profile exists and this part's non-empty
        // PrintProfileId equals its PId; otherwise it stays 0.
        int isActiveProfile = 0;
        if (PrintSession.MaterialPrintProfile != null)
        {
            if (!PrintProfileId.Equals(Guid.Empty) && PrintProfileId.Equals(PrintSession.MaterialPrintProfile.PId))
            {
                isActiveProfile = 1;
            }
        }
        variables.Add(new QuantityItem(StringPool.GetString(313620639), isActiveProfile));
        return variables;
    }

    /// <summary>
    /// Returns a new empty list on each call, so callers may fill it freely.
    /// </summary>
    public static List<ConfigEntry> CreateEmptyMetadata()
    {
        return new List<ConfigEntry>();
    }
}
