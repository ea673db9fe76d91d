/*
 * A model that shows object names. It keeps a list of display names and a mode, and takes its
 * bounds from its first child. It starts with an empty name list, the name-visibility flag from
 * the app settings and mode NameDisplay.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FCliFileDisplay)]
internal sealed class NamedObjectDisplay : StlModel, IPersistable
{
    private List<string> displayNames;
    private int mode;

    public NamedObjectDisplay(string name)
    : base(name)
    {
        SetDisplayNames(new List<string>());
        SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
        SetMode(ObjectKind.NameDisplay);
    }

    public List<string> GetDisplayNames()
    {
        return displayNames;
    }

    public void SetDisplayNames(List<string> names)
    {
        displayNames = names;
    }

    public int GetMode2()
    {
        return mode;
    }

    public void SetMode(int value)
    {
        mode = value;
    }

    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Base properties are skipped while TypeRegistry is validating, but the depth step runs in
    /// both cases. This class adds no properties of its own, so PropertyCount is 0.
    /// </summary>
    public void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    /// <summary>
    /// Mirrors WriteProperties: base properties are read only outside validation, and the depth
    /// step is always read.
    /// </summary>
    public void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }

    /// <summary>
    /// Returns the centre of the current bounding box, not a box.
    /// </summary>
    public override Vector32 GetAggregateBounds()
    {
        return GetBoundingBox().Center();
    }

    /// <summary>
    /// Requires at least one child, because First throws on an empty sequence. The first child's
    /// local box is moved by its displayed transform and stored as both the bounding box and the
    /// clip box.
    /// </summary>
    public override void UpdateBounds()
    {
        BoundingBox3 bounds = new BoundingBox3(GetChildren().First().GetBounds().GetMin(), GetChildren().First().GetBounds().GetMax());
        GetChildren().First().GetDisplayedTransform(false);
        bounds.Transform(GetChildren().First().GetDisplayedTransform(false));

        SetBoundingBox(bounds);
        SetClipBox(bounds.Clone());
    }

    public override void ApplyTransform(Matrix42 transform)
    {
        // Both boxes are transformed in place one after the other, so they must be separate
        // objects or the shared box would be moved twice.
        GetBoundingBox().Transform(transform);
        GetClipBox().Transform(transform);
    }

    /// <summary>
    /// Draws every child only while the display is visible. Each child is cast to FoldableMesh by
    /// the foreach loop.
    /// </summary>
    public override void RelayoutChildren()
    {
        if (IsVisible)
        {
            foreach (FoldableMesh mesh in GetChildren())
            {
                mesh.Draw(null, default, null);
            }
        }
    }
}
