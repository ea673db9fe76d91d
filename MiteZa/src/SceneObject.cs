using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// An object attached to a model (support structure, connector, base plate, drainage hole,
/// sprue line ...): a Part whose meshes belong to a parent StlModel and are built from attached
/// settings. The model keeps these objects in its second child list (StlModel.GetChildren2).
/// Several members carry two or more names, one per caller; each alias leads to one behaviour,
/// and the virtual ones chain so an override under any of the names is reached.
/// </summary>
public class SceneObject : Part, IPersistable
{
    private StlModel parent;

    private FAttachedObjectSettings settings;

    /// <summary>
    /// For the reader: children, settings and parent are set while loading.
    /// </summary>
    public SceneObject()
    {
    }

    public SceneObject(StlModel parent, FAttachedObjectSettings settings, string name) : base(name)
    {
        SetParent(parent);
        SetSettings(settings);
    }

    /// <summary>
    /// Settings the object is built from, written after the Part properties.
    /// </summary>
    public new short PropertyCount => 1;

    public FAttachedObjectSettings GetSettings()
    {
        return settings;
    }

    public void SetSettings(FAttachedObjectSettings value)
    {
        settings = value;
    }

    public FAttachedObjectSettings GetAttachedSettings()
    {
        return GetSettings();
    }

    public void SetAttachedSettings(FAttachedObjectSettings value)
    {
        SetSettings(value);
    }

    /// <summary>
    /// The model this object is attached to.
    /// </summary>
    public StlModel GetModel()
    {
        return parent;
    }

    public StlModel GetParentModel()
    {
        return GetModel();
    }

    /// <summary>
    /// The model the object belongs to, refreshed and focused after an undo step.
    /// </summary>
    public StlModel SelectedMesh()
    {
        return GetModel();
    }

    public void SetParent(StlModel value)
    {
        parent = value;
    }

    public List<FoldableMesh> GetMeshes()
    {
        return GetChildren();
    }

    /// <summary>
    /// Writes the Part properties, then the settings. ReadProperties reads them back in this
    /// order.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write<FAttachedObjectSettings>(GetSettings());
    }

    public void SaveState(DataWriter writer)
    {
        WriteProperties(writer);
    }

    /// <summary>
    /// Reads what WriteProperties wrote: the seven Part properties, then the settings.
    /// </summary>
    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        Id = reader.GetGuid();
        Name = reader.GetText();
        IsVisible = reader.GetBool();
        SetChildren(reader.GetObjectList<FoldableMesh>());
        SetPlacement(reader.GetPoint());
        PrintProfileId = reader.GetGuid();
        SetPrintTemplate(reader.GetText());
        TypeRegistry.LoadDepth(reader);
        SetSettings(reader.GetObject<FAttachedObjectSettings>());
    }

    public void LoadState(ISettingsReader reader)
    {
        ReadProperties(reader);
    }

    public void WriteHeader(ISettingsReader reader)
    {
        ReadProperties(reader);
    }

    /// <summary>
    /// Part.Clone enters here; each of the clone names hands on to the next, and the last one
    /// makes the Part copy (new id, cloned meshes). Parent and settings are shared with the
    /// source; subclasses that need their own settings clone them in their override.
    /// </summary>
    protected virtual Part CloneCore()
    {
        return CloneInternal();
    }

    protected virtual Part CloneInternal()
    {
        return CloneObject();
    }

    protected virtual Part CloneObject()
    {
        return CreateCopy();
    }

    protected virtual Part CreateCopy()
    {
        return CreateClone();
    }

    protected override Part CreateClone()
    {
        return base.CreateClone();
    }

    public SceneObject Duplicate()
    {
        return (SceneObject)Clone();
    }

    public long GetMemoryUsage()
    {
        return base.GetMemoryUsage();
    }

    /// <summary>
    /// Takes over new settings and rebuilds from them; subclasses rebuild their geometry.
    /// </summary>
    public virtual void ApplySettings(FAttachedObjectSettings value)
    {
        SetSettings(value);
    }

    /// <summary>
    /// Undo/redo of a settings change: the recorded settings are applied again.
    /// </summary>
    public void SetUpUndoRedo(FAttachedObjectSettings value)
    {
        ApplySettings(value);
    }

    public bool IsHidden()
    {
        return !IsVisible;
    }

    /// <summary>
    /// Hidden objects are left out of the model bounds.
    /// </summary>
    public bool IsExcluded()
    {
        return IsHidden();
    }

    /// <summary>
    /// True when every mesh of the object lies within the bounding box of its model.
    /// </summary>
    public bool IsInside()
    {
        if (GetModel() == null || GetChildren() == null || GetChildren().Count == 0)
        {
            return false;
        }
        BoundingBox3 outer = GetModel().GetBoundingBox();
        foreach (FoldableMesh mesh in GetChildren())
        {
            BoundingBox3 inner = mesh.ComputeTransformedBounds(null);
            Vector32 min = inner.GetMin();
            Vector32 max = inner.GetMax();
            if (min.VectorX < outer.GetMin().VectorX || min.VectorY < outer.GetMin().VectorY || min.Z < outer.GetMin().Z)
            {
                return false;
            }
            if (max.VectorX > outer.GetMax().VectorX || max.VectorY > outer.GetMax().VectorY || max.Z > outer.GetMax().Z)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Redraw of the children (Part.RelayoutChildren), reached under either name.
    /// </summary>
    public override void RelayoutChildren()
    {
        UpdateFocus();
    }

    public virtual void UpdateFocus()
    {
        base.RelayoutChildren();
    }

    /// <summary>
    /// Default gumball flags of the children (Part.ApplyDefaultBorder), reached under any of the
    /// four names.
    /// </summary>
    public override void ApplyDefaultBorder()
    {
        ClearNodeSelection();
    }

    public virtual void ClearNodeSelection()
    {
        ResetFlags();
    }

    public virtual void ResetFlags()
    {
        ApplyDefaultFlags();
    }

    public virtual void ApplyDefaultFlags()
    {
        base.ApplyDefaultBorder();
    }

    /// <summary>
    /// Moves the children by (x, y, z) (Part.ScaleChildren translates), reached under any of the
    /// three names.
    /// </summary>
    public override void ScaleChildren(float x, float y, float z)
    {
        TranslateNodes(x, y, z);
    }

    public virtual void TranslateNodes(float x, float y, float z)
    {
        Translate(x, y, z);
    }

    public virtual void Translate(float x, float y, float z)
    {
        base.ScaleChildren(x, y, z);
    }

    public void Translate(Vector32 offset)
    {
        ScaleChildren(offset.VectorX, offset.VectorY, offset.Z);
    }

    /// <summary>
    /// Rotates the children by the angles about the centre (Part.RotateChildren), reached under
    /// any of the names.
    /// </summary>
    public override void RotateChildren(float x, float y, float z, Vector32 center)
    {
        Rotate(x, y, z, center);
    }

    public virtual void Rotate(float x, float y, float z, Vector32 center)
    {
        RotateNodes(x, y, z, center);
    }

    public virtual void RotateNodes(float x, float y, float z, Vector32 center)
    {
        base.RotateChildren(x, y, z, center);
    }

    public void Rotate(Vector32 first, Vector32 second, Vector32 third)
    {
        RotateChildren(first, second, third);
    }
}
