/*
 * A background-mode model object whose bounds come from its first child, and whose own persisted
 * property block has a count of zero. UpdateBounds copies that child's min/max, moves them by the
 * child's displayed transform, and stores the result as both the bounding box and the clip box.
 * ApplyTransform then transforms the two boxes together.
 */
using System.Linq;

[FileType(MiteZa.io.FTypes.FSvgFileDisplay)]
internal sealed class SvgFileDisplay : StlModel, IPersistable
{
    public SvgFileDisplay(string filePath) : base(filePath)
    {
        SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
        SetMode(ObjectKind.Background);
    }

    #region IProperties

    public short PropertyCount => 0;

    #endregion

    public void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        // Runs whether or not validation is on, so ReadProperties must call LoadDepth in the same
        // position.
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }

    public override Vector32 GetAggregateBounds()
    {
        // Returns the center point of the bounding box, not the box itself.
        return GetBoundingBox().Center();
    }

    public override void UpdateBounds()
    {
        // First throws InvalidOperationException when the object has no children.
        BoundingBox3 bounds = new BoundingBox3(GetChildren().First().GetBounds().GetMin(), GetChildren().First().GetBounds().GetMax());
        bounds.Transform(GetChildren().First().GetDisplayedTransform(false));
        SetBoundingBox(bounds);
        SetClipBox(bounds.Clone());
    }

    public override void ApplyTransform(Matrix42 matrix)
    {
        GetBoundingBox().Transform(matrix);
        GetClipBox().Transform(matrix);
    }

    public override void RelayoutChildren()
    {
        if (IsVisible)
        {
            // foreach casts every child to FoldableMesh, so a child of any other type throws
            // InvalidCastException.
            foreach (FoldableMesh mesh in GetChildren())
            {
                mesh.Draw(null, null, null);
            }
        }
    }
}
